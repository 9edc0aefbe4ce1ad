/*
 * Shows a small progress window during the download that follows login: the bar starts at 65 of
 * 100 when the window loads, and LoginForm's worker thread fills it to 100 when its download step
 * ends.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TorneBex.DJTool.forms
{
    public class LoginProgress : Form
    {
        private LoginForm m_loginFrm = null;

        private IContainer components;
        private PictureBox pictureBox2;
        private ProgressBar progressBar1;

        public LoginProgress(LoginForm loginFrm)
        {
            this.m_loginFrm = loginFrm;
            InitializeComponent();
        }
        //设置进度条值
        public void SetProgreBarValue(int percentage = 100)
        {
            // Called from LoginForm's worker thread rather than the UI thread.
            this.progressBar1.Value = 100;
        }
        private void LoginProgress_Load(object sender, EventArgs e)
        {
            //允许在非UI线程中使用进度条
            Control.CheckForIllegalCrossThreadCalls = false;
            //设置进度条最大值为100

            this.progressBar1.Maximum = 100;
            //设置进度条初始值
            this.progressBar1.Value = 65;
            //确定每次调用PerformStep方式时，按照Step值增加，Step可以为负数

            this.progressBar1.Step = 1;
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
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox2
            // 
            this.pictureBox2.BackgroundImage = global::TorneBex.DJTool.Properties.Resources.loginbk3;
            this.pictureBox2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pictureBox2.Location = new System.Drawing.Point(-1, -1);
            this.pictureBox2.Margin = new System.Windows.Forms.Padding(2);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(388, 90);
            this.pictureBox2.TabIndex = 15;
            this.pictureBox2.TabStop = false;
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(40, 122);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(305, 23);
            this.progressBar1.TabIndex = 0;
            // 
            // LoginProgress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(387, 187);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.progressBar1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LoginProgress";
            this.ShowInTaskbar = false;
            this.Text = " 正在登录中..";
            this.Load += new System.EventHandler(this.LoginProgress_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
