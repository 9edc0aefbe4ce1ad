/*
 * Turns typed text into an mp3 with a chosen NeoSpeech voice and reports the result through the
 * static MainForm.fileName. The constructor clears fileName, lists the voices from
 * NeoSpeech.NeoSpeechVoices and proposes a time-stamped file name. Create queues the text on
 * SpeechProcessor.Instance and polls its status on the UI thread until the task is Done. It sets
 * fileName to the mp3 path and closes with OK only if that file exists; after Cancel or a failed
 * run, fileName stays empty.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using TorneBex.DJTool.code.tool;

namespace TorneBex.DJTool.forms
{
    /// <summary>
    /// 文字转音频：把输入的文字录成mp3，完成后MainForm.fileName为mp3的完整路径。
    /// </summary>
    public class TxtToMp3 : Form
    {
        private IContainer components = null;
        private Label labelText;
        private TextBox textBoxText;
        private Label labelFileName;
        private TextBox textBoxFileName;
        private Label labelVoice;
        private ComboBox comboBoxVoice;
        private Button buttonCreate;
        private Button buttonCancel;

        public TxtToMp3()
        {
            InitializeComponent();
            MainForm.fileName = string.Empty;
            foreach (NeoSpeechVoiceType voice in NeoSpeech.NeoSpeechVoices.Keys)
            {
                this.comboBoxVoice.Items.Add(voice);
            }
            if (this.comboBoxVoice.Items.Count > 0)
            {
                this.comboBoxVoice.SelectedIndex = 0;
            }
            this.textBoxFileName.Text = DefaultFileName();
        }

        private static string DefaultFileName()
        {
            // The name is "audio" plus 14 digits in yyyyMMddHHmmss form, so two names differ only
            // when they are made in different seconds.
            return "audio" + DateTime.Now.ToString("yyyyMMddHHmmss");
        }

        private void buttonCreate_Click(object sender, EventArgs e)
        {
            if (this.textBoxText.Text.Trim() == "")
            {
                MessageBox.Show("请输入要转换为音频的文字！", "提示");
                return;
            }
            TTSConfig config = new TTSConfig();
            // The save folder comes from TTSConfig and is taken relative to the startup folder.
            // CreateDirectory does nothing when the folder already exists.
            string folder = Path.Combine(Application.StartupPath, config.GetSavePath());
            Directory.CreateDirectory(folder);
            // file is a path without an extension; the check further down appends ".mp3" to it.
            string file = Path.Combine(folder, this.textBoxFileName.Text.Trim() == "" ? DefaultFileName() : this.textBoxFileName.Text.Trim());
            // Anna is used when nothing is selected, which happens when the voice list is empty.
            NeoSpeechVoiceType voice = this.comboBoxVoice.SelectedItem == null ? NeoSpeechVoiceType.Anna : (NeoSpeechVoiceType)this.comboBoxVoice.SelectedItem;
            this.Cursor = Cursors.WaitCursor;
            int task = SpeechProcessor.Instance.EnqueueSpeech(this.textBoxText.Text.Trim(), voice, config.GetRate(), file);
            // The wait has no time limit. DoEvents keeps the window responsive between polls,
            // which are 100 ms apart.
            while (SpeechProcessor.Instance.GetStatus(task) != SpeechStatus.Done)
            {
                Application.DoEvents();
                Thread.Sleep(100);
            }
            this.Cursor = Cursors.Default;
            // Reaching Done does not by itself mean success: only the existence of the mp3 file
            // decides that.
            if (!File.Exists(file + ".mp3"))
            {
                MessageBox.Show("音频生成失败，请重试！", "提示");
                return;
            }
            MainForm.fileName = file + ".mp3";
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            MainForm.fileName = string.Empty;
            this.Close();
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
            this.labelText = new System.Windows.Forms.Label();
            this.textBoxText = new System.Windows.Forms.TextBox();
            this.labelFileName = new System.Windows.Forms.Label();
            this.textBoxFileName = new System.Windows.Forms.TextBox();
            this.labelVoice = new System.Windows.Forms.Label();
            this.comboBoxVoice = new System.Windows.Forms.ComboBox();
            this.buttonCreate = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelText
            // 
            this.labelText.Location = new System.Drawing.Point(20, 18);
            this.labelText.Name = "labelText";
            this.labelText.Size = new System.Drawing.Size(80, 21);
            this.labelText.Text = "文字内容:";
            // 
            // textBoxText
            // 
            this.textBoxText.Location = new System.Drawing.Point(100, 15);
            this.textBoxText.Multiline = true;
            this.textBoxText.Name = "textBoxText";
            this.textBoxText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxText.Size = new System.Drawing.Size(300, 110);
            this.textBoxText.TabIndex = 0;
            // 
            // labelFileName
            // 
            this.labelFileName.Location = new System.Drawing.Point(20, 140);
            this.labelFileName.Name = "labelFileName";
            this.labelFileName.Size = new System.Drawing.Size(80, 21);
            this.labelFileName.Text = "文件名:";
            // 
            // textBoxFileName
            // 
            this.textBoxFileName.Location = new System.Drawing.Point(100, 137);
            this.textBoxFileName.Name = "textBoxFileName";
            this.textBoxFileName.Size = new System.Drawing.Size(300, 21);
            this.textBoxFileName.TabIndex = 1;
            // 
            // labelVoice
            // 
            this.labelVoice.Location = new System.Drawing.Point(20, 172);
            this.labelVoice.Name = "labelVoice";
            this.labelVoice.Size = new System.Drawing.Size(80, 21);
            this.labelVoice.Text = "语音:";
            // 
            // comboBoxVoice
            // 
            this.comboBoxVoice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxVoice.Location = new System.Drawing.Point(100, 169);
            this.comboBoxVoice.Name = "comboBoxVoice";
            this.comboBoxVoice.Size = new System.Drawing.Size(150, 20);
            this.comboBoxVoice.TabIndex = 2;
            // 
            // buttonCreate
            // 
            this.buttonCreate.Location = new System.Drawing.Point(120, 210);
            this.buttonCreate.Name = "buttonCreate";
            this.buttonCreate.Size = new System.Drawing.Size(90, 27);
            this.buttonCreate.TabIndex = 3;
            this.buttonCreate.Text = "生成音频";
            this.buttonCreate.UseVisualStyleBackColor = true;
            this.buttonCreate.Click += new System.EventHandler(this.buttonCreate_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(230, 210);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 27);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = "取消";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // TxtToMp3
            // 
            this.AcceptButton = this.buttonCreate;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(424, 255);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonCreate);
            this.Controls.Add(this.comboBoxVoice);
            this.Controls.Add(this.labelVoice);
            this.Controls.Add(this.textBoxFileName);
            this.Controls.Add(this.labelFileName);
            this.Controls.Add(this.textBoxText);
            this.Controls.Add(this.labelText);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TxtToMp3";
            this.ShowInTaskbar = false;
            this.Text = "插入音频";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
