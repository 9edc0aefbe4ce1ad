/*
 * Lists the questions whose check fails and lets the user jump to one of them in Word. ShowMsg
 * walks the subject tree three levels deep: big question, question, then sub-question. It asks
 * SubjectTool.CheckSubjectType about each node and adds a coloured row for each one that reports
 * something; the row's Tag holds that Subject. Double-clicking a row passes the subject's Id and
 * ParentId to MainForm.SubjectSelect. ShowMsg's return value tells the caller whether there is
 * anything to show.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TorneBex.DJTool.code.mode;
using TorneBex.DJTool.code.tool;

namespace TorneBex.DJTool.forms
{
    /// <summary>
    /// 分析报告：列出识别有误的试题，双击一行在word中选中该题。
    /// </summary>
    public class Report : Form
    {
        private MainForm mainForm;
        private IContainer components = null;
        private Label labelTitle;
        private ListView listViewError;
        private ColumnHeader columnHeaderNo;
        private ColumnHeader columnHeaderMsg;

        public Report(MainForm mainForm)
        {
            this.mainForm = mainForm;
            InitializeComponent();
        }

        /// <summary>
        /// Lists every failing subject at every level and returns true; with none it says that the
        /// paper passed and returns false.
        /// </summary>
        public bool ShowMsg(List<Subject> subjects, bool isUpload)
        {
            this.listViewError.Items.Clear();
            foreach (Subject subject in subjects)
            {
                // Big questions and questions are labelled with their own 套卷序号.
                AddError(subject, "第" + subject.套卷序号 + "大题", subjects);
                foreach (Subject question in subject.ListChild)
                {
                    AddError(question, "第" + question.套卷序号 + "题", subjects);
                    foreach (Subject child in question.ListChild)
                    {
                        // A sub-question's label starts with its parent's number, so child 2 of
                        // question 3 reads 第3题(2).
                        AddError(child, "第" + question.套卷序号 + "题(" + child.套卷序号 + ")", subjects);
                    }
                }
            }
            if (this.listViewError.Items.Count == 0)
            {
                MessageBox.Show("试卷检查通过，没有发现错误。", "分析报告");
                return false;
            }
            // The heading differs only by whether an upload was running when the check was made.
            this.labelTitle.Text = isUpload ? "以下试题有误，试卷上传已停止，请修改后再上传：" : "以下试题有误，请核对修改：";
            return true;
        }

        /// <summary>
        /// A node is skipped only when Item1 is false and the message is empty, so a row appears
        /// for any non-empty message. The full subject list is passed along to the check. Item3
        /// sets the colour: 3 gives light coral, 2 gives khaki, and any other value gives light
        /// green.
        /// </summary>
        private void AddError(Subject subject, string number, List<Subject> subjects)
        {
            Tuple<bool, string, int> result = SubjectTool.CheckSubjectType(subject, subjects);
            if (!result.Item1 && result.Item2 == "")
            {
                return;
            }
            ListViewItem item = new ListViewItem(new string[] { number, result.Item2 });
            item.BackColor = result.Item3 == 3 ? Color.LightCoral : (result.Item3 == 2 ? Color.Khaki : Color.LightGreen);
            item.Tag = subject;
            this.listViewError.Items.Add(item);
        }

        private void listViewError_DoubleClick(object sender, EventArgs e)
        {
            // With MultiSelect off there is at most one selected row; a double-click on empty
            // space selects none.
            if (this.listViewError.SelectedItems.Count == 0)
            {
                return;
            }
            Subject subject = (Subject)this.listViewError.SelectedItems[0].Tag;
            this.mainForm.SubjectSelect(subject.Id, subject.ParentId);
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
            this.labelTitle = new System.Windows.Forms.Label();
            this.listViewError = new System.Windows.Forms.ListView();
            this.columnHeaderNo = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderMsg = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // labelTitle
            // 
            this.labelTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelTitle.Location = new System.Drawing.Point(0, 0);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(434, 28);
            this.labelTitle.TabIndex = 0;
            this.labelTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // listViewError
            // 
            this.listViewError.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderNo,
            this.columnHeaderMsg});
            this.listViewError.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewError.FullRowSelect = true;
            this.listViewError.Location = new System.Drawing.Point(0, 28);
            this.listViewError.MultiSelect = false;
            this.listViewError.Name = "listViewError";
            this.listViewError.Size = new System.Drawing.Size(434, 233);
            this.listViewError.TabIndex = 1;
            this.listViewError.UseCompatibleStateImageBehavior = false;
            this.listViewError.View = System.Windows.Forms.View.Details;
            this.listViewError.DoubleClick += new System.EventHandler(this.listViewError_DoubleClick);
            // 
            // columnHeaderNo
            // 
            this.columnHeaderNo.Text = "题号";
            this.columnHeaderNo.Width = 120;
            // 
            // columnHeaderMsg
            // 
            this.columnHeaderMsg.Text = "错误信息";
            this.columnHeaderMsg.Width = 300;
            // 
            // Report
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(434, 261);
            this.Controls.Add(this.listViewError);
            this.Controls.Add(this.labelTitle);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Report";
            this.ShowInTaskbar = false;
            this.Text = "分析报告";
            this.ResumeLayout(false);
        }
    }
}
