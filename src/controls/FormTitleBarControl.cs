/*
 * A title bar control that paints its background colour, then stretches the background image over
 * the whole client area, then draws the title text left-aligned and vertically centred. Each
 * property setter invalidates the control, so a change shows on the next paint.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TitleBarControl
{
    /// <summary>
    /// 标题栏：在背景图上绘制标题文字。
    /// </summary>
    public class FormTitleBarControl : UserControl
    {
        private string title = string.Empty;
        private Color titleBackColor = Color.FromArgb(64, 64, 64);
        private Font titleFont = SystemFonts.DefaultFont;
        private Color titleForeColor = Color.White;

        public FormTitleBarControl()
        {
            // ResizeRedraw repaints all of the control on resize, since the image is stretched to
            // the client size. Double buffering with all painting in WM_PAINT draws each frame
            // off-screen first.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        public string Title
        {
            get { return title; }
            set { title = value; this.Invalidate(); }
        }

        public Color TitleBackColor
        {
            get { return titleBackColor; }
            set { titleBackColor = value; this.Invalidate(); }
        }

        public Font TitleFont
        {
            get { return titleFont; }
            set { titleFont = value; this.Invalidate(); }
        }

        public Color TitleForeColor
        {
            get { return titleForeColor; }
            set { titleForeColor = value; this.Invalidate(); }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // The colour fills the area first, so it shows wherever there is no image or the image
            // is transparent.
            using (SolidBrush back = new SolidBrush(titleBackColor))
            {
                e.Graphics.FillRectangle(back, this.ClientRectangle);
            }
            if (this.BackgroundImage != null)
            {
                e.Graphics.DrawImage(this.BackgroundImage, this.ClientRectangle);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The text is drawn over whatever OnPaintBackground painted.
            TextRenderer.DrawText(e.Graphics, title, titleFont, this.ClientRectangle, titleForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
        }
    }
}
