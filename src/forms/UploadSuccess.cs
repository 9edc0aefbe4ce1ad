/*
 * Shows a fixed-size dialog, set to centre on its parent, reporting a successful upload with the
 * ExamId the caller set. InitializeComponent, run from the constructor, lays out the label and OK
 * button and hooks UploadSuccess_Load, which writes the label text when the form loads.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace TorneBex.DJTool.forms
{
    /// <summary>
    /// 上传成功：显示新试卷的编号。
    /// </summary>
    public class UploadSuccess : Form
    {
        /// <summary>
        /// 登录成功后保存的账号和密码
        /// </summary>
        public static string UserName = string.Empty;
        public static string UserPwd = string.Empty;

        private IContainer components = null;
        private Label labelMsg;
        private Button buttonOK;

        public UploadSuccess()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 新试卷的编号
        /// </summary>
        public string ExamId { get; set; }

        private void UploadSuccess_Load(object sender, EventArgs e)
        {
            // ExamId must be set before the form is shown; a null ExamId leaves the number blank.
            this.labelMsg.Text = "试卷上传成功！\r\n试卷编号：" + this.ExamId;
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
            this.labelMsg = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelMsg
            // 
            this.labelMsg.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelMsg.Location = new System.Drawing.Point(24, 24);
            this.labelMsg.Name = "labelMsg";
            this.labelMsg.Size = new System.Drawing.Size(290, 60);
            this.labelMsg.TabIndex = 0;
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(130, 100);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 27);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "确定";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // UploadSuccess
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(338, 145);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.labelMsg);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UploadSuccess";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "上传成功";
            this.Load += new System.EventHandler(this.UploadSuccess_Load);
            this.ResumeLayout(false);
        }
    }
}
