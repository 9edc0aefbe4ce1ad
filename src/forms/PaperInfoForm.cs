/*
 * Edits a copy of a paper's stage, subject, name, tag and paper clip in a modal dialog; the fields
 * of the copy are written only when OK is clicked. The constructor copies the incoming paper and
 * makes sure a clip list exists, showing LoginForm when the static string is empty. It then fills
 * the three combo boxes: stage and subject come from XML files under the startup folder, and clips
 * come from the JSON held in static_postpaperrequest. Every combo item is a KeyValuePair of id and
 * name: comboBox_Format displays the name, and SelectedId reads the id back. isShow tells the
 * caller whether the lists were filled at all.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using TorneBex.DJTool.code.mode;
using TorneBex.DJTool.code.tool;

namespace TorneBex.DJTool.forms
{
    /// <summary>
    /// 试卷信息：学段、学科、试卷名称、标签和试卷夹，编辑的是试卷的副本。
    /// </summary>
    public class PaperInfoForm : Form
    {
        /// <summary>
        /// 登录时下载的试卷夹列表（LoginForm写入）
        /// </summary>
        public static string static_postpaperrequest = string.Empty;
        /// <summary>
        /// 登录的账号（LoginForm写入）
        /// </summary>
        public static string static_userid = string.Empty;

        /// <summary>
        /// One paper clip of the list that login downloads.
        /// </summary>
        public class PaperClip
        {
            public string examclipid { get; set; }
            public string examclipname { get; set; }
        }

        /// <summary>
        /// False when no paper clip list was downloaded, even after the login dialog.
        /// </summary>
        public bool isShow;
        /// <summary>
        /// The copy made in the constructor. The paper passed in is never changed, so the caller
        /// reads the edited values from here after OK.
        /// </summary>
        public TestPaper testPaper;

        private IContainer components = null;
        private Label labelXueDuan;
        private Label labelXueKe;
        private Label labelPaperName;
        private Label labelTag;
        private Label labelClip;
        private ComboBox comboBoxXueDuan;
        private ComboBox comboBoxXueKe;
        private TextBox textBoxPaperName;
        private TextBox textBoxTag;
        private ComboBox comboBoxClip;
        private Button buttonOK;
        private Button buttonCancel;

        public PaperInfoForm(TestPaper paper, string okButtonText = "确认")
        {
            InitializeComponent();
            this.buttonOK.Text = okButtonText;
            // Working on a copy means Cancel leaves the caller's paper exactly as it was.
            this.testPaper = new TestPaper
            {
                Path = paper.Path,
                ExamClipId = paper.ExamClipId,
                PaperName = paper.PaperName,
                XueKe = paper.XueKe,
                XuekDuan = paper.XuekDuan,
                Tag = paper.Tag
            };
            // Whether login worked is judged afterwards only by the static string, not by the
            // login dialog's result.
            if (string.IsNullOrEmpty(static_postpaperrequest))
            {
                using (LoginForm loginForm = new LoginForm())
                {
                    loginForm.ShowDialog();
                }
            }
            this.isShow = !string.IsNullOrEmpty(static_postpaperrequest);
            if (!this.isShow)
            {
                return;
            }
            LoadItems(this.comboBoxXueDuan, MainForm.XueDuanFileName, "xueduan", this.testPaper.XuekDuan);
            LoadItems(this.comboBoxXueKe, MainForm.XuekeFileName, "class", this.testPaper.XueKe);
            // When the JSON carries no data, an empty list is used, so the clip box just stays
            // empty.
            ResultEntity<List<PaperClip>> clips = JsonHelper.JsonDeserialize<ResultEntity<List<PaperClip>>>(static_postpaperrequest);
            foreach (PaperClip clip in clips.data ?? new List<PaperClip>())
            {
                AddItem(this.comboBoxClip, clip.examclipid, clip.examclipname, this.testPaper.ExamClipId);
            }
            this.textBoxPaperName.Text = this.testPaper.PaperName;
            this.textBoxTag.Text = this.testPaper.Tag;
        }

        /// <summary>
        /// The file path is StartupPath joined to fileName by plain concatenation, so fileName has
        /// to start with a path separator. Each element named node, at any depth, becomes one item
        /// built from its id and name attributes; a missing attribute gives an empty string.
        /// </summary>
        private static void LoadItems(ComboBox comboBox, string fileName, string node, string selected)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Application.StartupPath + fileName);
            foreach (XmlElement item in doc.SelectNodes("//" + node))
            {
                AddItem(comboBox, item.GetAttribute("id"), item.GetAttribute("name"), selected);
            }
        }

        /// <summary>
        /// The item whose id equals selected becomes the selection. If several match, the last one
        /// added wins. If none match, or selected is null, nothing is selected.
        /// </summary>
        private static void AddItem(ComboBox comboBox, string id, string name, string selected)
        {
            int index = comboBox.Items.Add(new KeyValuePair<string, string>(id, name));
            if (id == selected)
            {
                comboBox.SelectedIndex = index;
            }
        }

        /// <summary>
        /// Returns null when nothing is selected, and buttonOK_Click then stores that null in the
        /// copy.
        /// </summary>
        private static string SelectedId(ComboBox comboBox)
        {
            return comboBox.SelectedItem == null ? null : ((KeyValuePair<string, string>)comboBox.SelectedItem).Key;
        }

        /// <summary>
        /// buttonOK carries DialogResult.OK, so the form closes after this handler has copied the
        /// trimmed values into testPaper.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            this.testPaper.XuekDuan = SelectedId(this.comboBoxXueDuan);
            this.testPaper.XueKe = SelectedId(this.comboBoxXueKe);
            this.testPaper.ExamClipId = SelectedId(this.comboBoxClip);
            this.testPaper.PaperName = this.textBoxPaperName.Text.Trim();
            this.testPaper.Tag = this.textBoxTag.Text.Trim();
        }

        /// <summary>
        /// Supplies the displayed text of each item, its name, while the id stays inside the item
        /// for SelectedId.
        /// </summary>
        private void comboBox_Format(object sender, ListControlConvertEventArgs e)
        {
            e.Value = ((KeyValuePair<string, string>)e.ListItem).Value;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labelXueDuan = new System.Windows.Forms.Label();
            this.labelXueKe = new System.Windows.Forms.Label();
            this.labelPaperName = new System.Windows.Forms.Label();
            this.labelTag = new System.Windows.Forms.Label();
            this.labelClip = new System.Windows.Forms.Label();
            this.comboBoxXueDuan = new System.Windows.Forms.ComboBox();
            this.comboBoxXueKe = new System.Windows.Forms.ComboBox();
            this.textBoxPaperName = new System.Windows.Forms.TextBox();
            this.textBoxTag = new System.Windows.Forms.TextBox();
            this.comboBoxClip = new System.Windows.Forms.ComboBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelXueDuan
            // 
            this.labelXueDuan.Location = new System.Drawing.Point(30, 24);
            this.labelXueDuan.Name = "labelXueDuan";
            this.labelXueDuan.Size = new System.Drawing.Size(70, 21);
            this.labelXueDuan.Text = "学段:";
            // 
            // labelXueKe
            // 
            this.labelXueKe.Location = new System.Drawing.Point(30, 58);
            this.labelXueKe.Name = "labelXueKe";
            this.labelXueKe.Size = new System.Drawing.Size(70, 21);
            this.labelXueKe.Text = "学科:";
            // 
            // labelPaperName
            // 
            this.labelPaperName.Location = new System.Drawing.Point(30, 92);
            this.labelPaperName.Name = "labelPaperName";
            this.labelPaperName.Size = new System.Drawing.Size(70, 21);
            this.labelPaperName.Text = "试卷名称:";
            // 
            // labelTag
            // 
            this.labelTag.Location = new System.Drawing.Point(30, 126);
            this.labelTag.Name = "labelTag";
            this.labelTag.Size = new System.Drawing.Size(70, 21);
            this.labelTag.Text = "标签:";
            // 
            // labelClip
            // 
            this.labelClip.Location = new System.Drawing.Point(30, 160);
            this.labelClip.Name = "labelClip";
            this.labelClip.Size = new System.Drawing.Size(70, 21);
            this.labelClip.Text = "试卷夹:";
            // 
            // comboBoxXueDuan
            // 
            this.comboBoxXueDuan.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxXueDuan.FormattingEnabled = true;
            this.comboBoxXueDuan.Location = new System.Drawing.Point(106, 21);
            this.comboBoxXueDuan.Name = "comboBoxXueDuan";
            this.comboBoxXueDuan.Size = new System.Drawing.Size(200, 20);
            this.comboBoxXueDuan.TabIndex = 0;
            this.comboBoxXueDuan.Format += new System.Windows.Forms.ListControlConvertEventHandler(this.comboBox_Format);
            // 
            // comboBoxXueKe
            // 
            this.comboBoxXueKe.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxXueKe.FormattingEnabled = true;
            this.comboBoxXueKe.Location = new System.Drawing.Point(106, 55);
            this.comboBoxXueKe.Name = "comboBoxXueKe";
            this.comboBoxXueKe.Size = new System.Drawing.Size(200, 20);
            this.comboBoxXueKe.TabIndex = 1;
            this.comboBoxXueKe.Format += new System.Windows.Forms.ListControlConvertEventHandler(this.comboBox_Format);
            // 
            // textBoxPaperName
            // 
            this.textBoxPaperName.Location = new System.Drawing.Point(106, 89);
            this.textBoxPaperName.Name = "textBoxPaperName";
            this.textBoxPaperName.Size = new System.Drawing.Size(200, 21);
            this.textBoxPaperName.TabIndex = 2;
            // 
            // textBoxTag
            // 
            this.textBoxTag.Location = new System.Drawing.Point(106, 123);
            this.textBoxTag.Name = "textBoxTag";
            this.textBoxTag.Size = new System.Drawing.Size(200, 21);
            this.textBoxTag.TabIndex = 3;
            // 
            // comboBoxClip
            // 
            this.comboBoxClip.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxClip.FormattingEnabled = true;
            this.comboBoxClip.Location = new System.Drawing.Point(106, 157);
            this.comboBoxClip.Name = "comboBoxClip";
            this.comboBoxClip.Size = new System.Drawing.Size(200, 20);
            this.comboBoxClip.TabIndex = 4;
            this.comboBoxClip.Format += new System.Windows.Forms.ListControlConvertEventHandler(this.comboBox_Format);
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(96, 200);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(90, 27);
            this.buttonOK.TabIndex = 5;
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(200, 200);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 27);
            this.buttonCancel.TabIndex = 6;
            this.buttonCancel.Text = "取消";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // PaperInfoForm
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(340, 245);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.comboBoxClip);
            this.Controls.Add(this.textBoxTag);
            this.Controls.Add(this.textBoxPaperName);
            this.Controls.Add(this.comboBoxXueKe);
            this.Controls.Add(this.comboBoxXueDuan);
            this.Controls.Add(this.labelClip);
            this.Controls.Add(this.labelTag);
            this.Controls.Add(this.labelPaperName);
            this.Controls.Add(this.labelXueKe);
            this.Controls.Add(this.labelXueDuan);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PaperInfoForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "试卷信息";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
