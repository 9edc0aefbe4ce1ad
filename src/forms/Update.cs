/*
 * Checks for a newer release of the program and installs it. On load it downloads a version string
 * from the server and compares it with AppHelper.AppVersion as System.Version values; the update
 * button is enabled only when the server's version is greater. Clicking update downloads the setup
 * program into the temp folder asynchronously while showing progress. It then starts the setup,
 * closes the dialog and ends the application shortly after. A download or start error is logged
 * and shown, and the button is enabled again for another try.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows.Forms;
using log4net;
using TorneBex.DJTool.code.tool;

namespace TorneBex.DJTool.forms
{
    /// <summary>
    /// 更新软件：比较本机与服务器的版本，服务器较新时下载安装程序并运行。
    /// </summary>
    public class Update : Form
    {
        /// <summary>
        /// The folder on the server that holds DJToolSetup.txt and DJToolSetup.exe, the same that
        /// AppHelper.IsUpdateSoft reads.
        /// </summary>
        private const string UpdateAddress = "http://updates.example/examination/tool/";
        private ILog log = LogManager.GetLogger("Daily.Logging");
        private IContainer components = null;
        private Label labelVersion;
        private Label labelServerVersion;
        private Label labelMsg;
        private ProgressBar progressBarDownload;
        private Button buttonUpdate;
        private Button buttonCancel;

        public Update(MainForm mainForm)
        {
            InitializeComponent();
        }

        /// <summary>
        /// True when the server's version is newer than this one.
        /// </summary>
        public bool IsNewer { get; private set; }

        private void Update_Load(object sender, EventArgs e)
        {
            this.labelVersion.Text = "当前版本：" + AppHelper.AppVersion;
            try
            {
                using (WebClient client = new WebClient())
                {
                    // Version compares component by component as numbers, so 1.10.0 counts as
                    // newer than 1.9.0. Text that does not parse as a version throws and is
                    // handled by the catch below.
                    Version server = new Version(client.DownloadString(UpdateAddress + "DJToolSetup.txt").Trim());
                    this.labelServerVersion.Text = "最新版本：" + server;
                    this.IsNewer = server > new Version(AppHelper.AppVersion);
                }
                this.labelMsg.Text = this.IsNewer ? "有新版本，点击【更新】下载安装。" : "当前已是最新版本。";
            }
            catch (Exception exp)
            {
                this.log.Error("-------------------------------检查更新-------------------------------");
                this.log.Error("方法名：Update_Load，时间：" + DateTime.Now.ToString());
                this.log.Error(exp.Message);
                // After any failure IsNewer is still false, so the update button stays disabled.
                this.labelMsg.Text = "无法获取服务器版本，请检查网络。";
            }
            this.buttonUpdate.Enabled = this.IsNewer;
        }

        private void buttonUpdate_Click(object sender, EventArgs e)
        {
            // Disabling the button first stops a second click from starting another download into
            // the same file.
            this.buttonUpdate.Enabled = false;
            string setup = Path.Combine(Path.GetTempPath(), "DJToolSetup.exe");
            // The client is not in a using block because it must stay alive until the asynchronous
            // download completes; the completion handler disposes it.
            WebClient client = new WebClient();
            // WebClient raises these events through the caller's synchronization context, so when
            // the download is started from this click they run on the UI thread and can set
            // control values directly.
            client.DownloadProgressChanged += (s, args) => this.progressBarDownload.Value = args.ProgressPercentage;
            client.DownloadFileCompleted += (s, args) =>
            {
                client.Dispose();
                try
                {
                    if (args.Error != null)
                    {
                        // Rethrowing sends download errors into the same catch that handles a
                        // failing Process.Start.
                        throw args.Error;
                    }
                    this.progressBarDownload.Value = 100;
                    Process.Start(setup);
                    this.Close();
                    // This dialog's own loop is still running here: the program then exits once
                    // that loop has ended.
                    Timer exit = new Timer { Interval = 100 };
                    exit.Tick += (t, a) => { exit.Stop(); Application.Exit(); };
                    exit.Start();
                }
                catch (Exception exp)
                {
                    this.log.Error("-------------------------------下载更新-------------------------------");
                    this.log.Error("方法名：buttonUpdate_Click，时间：" + DateTime.Now.ToString());
                    this.log.Error(exp.Message);
                    this.labelMsg.Text = "更新失败：" + exp.Message;
                    this.buttonUpdate.Enabled = true;
                }
            };
            this.labelMsg.Text = "正在下载更新。。";
            // Every attempt writes to the same temp path, so a later download overwrites the
            // earlier file.
            client.DownloadFileAsync(new Uri(UpdateAddress + "DJToolSetup.exe"), setup);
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
            this.labelVersion = new System.Windows.Forms.Label();
            this.labelServerVersion = new System.Windows.Forms.Label();
            this.labelMsg = new System.Windows.Forms.Label();
            this.progressBarDownload = new System.Windows.Forms.ProgressBar();
            this.buttonUpdate = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelVersion
            // 
            this.labelVersion.Location = new System.Drawing.Point(24, 20);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new System.Drawing.Size(300, 21);
            // 
            // labelServerVersion
            // 
            this.labelServerVersion.Location = new System.Drawing.Point(24, 46);
            this.labelServerVersion.Name = "labelServerVersion";
            this.labelServerVersion.Size = new System.Drawing.Size(300, 21);
            // 
            // labelMsg
            // 
            this.labelMsg.Location = new System.Drawing.Point(24, 72);
            this.labelMsg.Name = "labelMsg";
            this.labelMsg.Size = new System.Drawing.Size(300, 21);
            // 
            // progressBarDownload
            // 
            this.progressBarDownload.Location = new System.Drawing.Point(24, 100);
            this.progressBarDownload.Name = "progressBarDownload";
            this.progressBarDownload.Size = new System.Drawing.Size(300, 20);
            // 
            // buttonUpdate
            // 
            this.buttonUpdate.Location = new System.Drawing.Point(90, 136);
            this.buttonUpdate.Name = "buttonUpdate";
            this.buttonUpdate.Size = new System.Drawing.Size(75, 27);
            this.buttonUpdate.TabIndex = 0;
            this.buttonUpdate.Text = "更新";
            this.buttonUpdate.UseVisualStyleBackColor = true;
            this.buttonUpdate.Click += new System.EventHandler(this.buttonUpdate_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(180, 136);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 27);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "关闭";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // Update
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(348, 180);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonUpdate);
            this.Controls.Add(this.progressBarDownload);
            this.Controls.Add(this.labelMsg);
            this.Controls.Add(this.labelServerVersion);
            this.Controls.Add(this.labelVersion);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Update";
            this.ShowInTaskbar = false;
            this.Text = "更新软件";
            this.Load += new System.EventHandler(this.Update_Load);
            this.ResumeLayout(false);
        }
    }
}
