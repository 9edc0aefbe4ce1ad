/*
 * Imports an exam paper from a Word document, turns it into a tree of subjects, lets the user
 * check and edit them in an embedded web page, and uploads the result. OpenWord loads the file,
 * and InitTreeRootNode copies the whole document to the clipboard as HTML and cleans it.
 * SubjectTool.SubjectInit then builds listSubject, up to three levels deep, which is also
 * flattened into allListSubject in document order. LoadDocument reloads html/index.html; on
 * DocumentCompleted the list is written into the page as JSON and timer1 starts polling a hidden
 * field, through which edits from the page are merged back. Uploading runs CheckPaper, then
 * UploadImages (which fills uploadimgsdic), then zipFileAndUpload and PostPaper; the image step
 * must come first because the later steps rewrite image and audio sources through that dictionary.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Permissions;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using TorneBex.DJTool.code.core;
using TorneBex.DJTool.code.mode;
using TorneBex.DJTool.code.tool;
using TorneBex.DJTool.code.util;
using TorneBex.DJTool.forms;
using log4net;
using Microsoft.Office.Interop.Word;
using mshtml;
using SHDocVw;
using Application = System.Windows.Forms.Application;
using Rectangle = System.Drawing.Rectangle;
using WebBrowser = System.Windows.Forms.WebBrowser;
using Font = System.Drawing.Font;

namespace TorneBex.DJTool
{
	[ComVisible(true), PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
	public partial class MainForm : Form
	{
		/// <summary>
		/// InsertMP3_Click reads this after the audio dialog closes; a non-empty value is inserted
		/// into the document as a file name and a hyperlink.
		/// </summary>
		public static string fileName = string.Empty;
		public static string AppPath = Application.StartupPath;
		public const string StageFileName = "/stage.xml";
		public const string SourceFileName = "/source.xml";
		public const string XuekeFileName = "/class.xml";
		public const string XueDuanFileName = "/xueduan.xml";
		/// <summary>
		/// JSON shape of the reply to PostPaper; the code reads ret, msg and data.examId from it.
		/// </summary>
		[DataContract]
		private class UploadImgResp
		{
			[DataMember(Name = "url")]
			public string url;
			[DataMember(Name = "title")]
			public string title;
			[DataMember(Name = "ret")]
			public string ret;
			[DataMember(Name = "original")]
			public string original;
			[DataMember(Name = "errcode")]
			public string errcode;
			[DataMember(Name = "msg")]
			public string msg;
			[DataMember(Name = "state")]
			public string state;
			[DataMember(Name = "data")]
			public MainForm.Exam data;
		}
		/// <summary>
		/// JSON shape of the reply to each file post in UploadImages; a file counts as uploaded
		/// when msg equals SUCCESS, and then info.url is kept.
		/// </summary>
		[DataContract]
		private class UploadResult
		{
			[DataMember(Name = "result")]
			public string result;
			[DataMember(Name = "errorCode")]
			public string errorCode;
			[DataMember(Name = "msg")]
			public string msg;
			[DataMember(Name = "info")]
			public MainForm.UploadResultInfo info;
		}
		/// <summary>
		/// Of these fields, only url is read, as the server address stored for the uploaded file.
		/// </summary>
		[DataContract]
		private class UploadResultInfo
		{
			[DataMember(Name = "url")]
			public string url;
			[DataMember(Name = "md5filename")]
			public string md5filename;
			[DataMember(Name = "suffix")]
			public string suffix;
			[DataMember(Name = "filesize")]
			public string filesize;
		}
		/// <summary>
		/// Carries the id of the created exam, which is handed to the UploadSuccess form.
		/// </summary>
		[DataContract]
		public class Exam
		{
			[DataMember(Name = "examId")]
			public string examId;
		}
		/// <summary>
		/// Set by PaperSerializerXml to the backup path paperbak\&lt;papername&gt;.xml under the
		/// startup folder.
		/// </summary>
		public static string gXmlPath = string.Empty;
		/// <summary>
		/// Holds the serialized XML of the last paper that PaperSerializerXml wrote.
		/// </summary>
		public static string gXmlStr = string.Empty;

		/// <summary>
		/// Paper metadata. OpenWord fills Tag, PaperName and Path from the chosen file, and
		/// SetPaperInfo replaces the instance with the one the info form returns.
		/// </summary>
		public TestPaper testpaper = new TestPaper();
		/// <summary>
		/// Tree of top-level subjects whose ListChild lists go at most two levels deeper.
		/// InitTreeRootNode rebuilds it; timer1_Tick, SetSubject and btnOneIdentify_Click change it
		/// in place.
		/// </summary>
		private List<Subject> listSubject = new List<Subject>();
        /// <summary>
        /// Flat copy of the tree in depth-first order, numbered through OrderNo. SubjectSelect and
        /// btnOneIdentify_Click use it to find the subject that follows a given one in the
        /// document.
        /// </summary>
        List<Subject> allListSubject = new List<Subject>();
		public bool isPrev;
		public bool formatOK;
		private ILog log = LogManager.GetLogger("Daily.Logging");
		/// <summary>
		/// Document position returned by SubjectInit. AnswerTableToParagraph converts a table only
		/// if it starts after this position, so a value of 0 turns conversion off.
		/// </summary>
		public int publicAnswerStart;
		/// <summary>
		/// Last Paper built by zipFileAndUpload.
		/// </summary>
		private Paper gPaper;
		/// <summary>
		/// The single analysis report window; showReport closes an open one before creating the
		/// next.
		/// </summary>
		private Report report;
        /// <summary>
        /// Maps a local file name in the upload folder to the URL the server returned for it.
        /// UploadImages fills it, and createSubjectItem uses it to rewrite image and audio sources.
        /// </summary>
        private Dictionary<string, string> uploadimgsdic = new Dictionary<string, string>();

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.SplitContainer splitContainerMain;
		private System.Windows.Forms.MenuStrip menuStripMain;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemFile;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemSet;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemHelp;
		private MainContent.MainContent mainContent;
		private TitleBarControl.FormTitleBarControl formTitleBarControlWeb;
		private System.Windows.Forms.WebBrowser webBrowser;
		private SHDocVw.InternetExplorer IEClient;
		private System.Windows.Forms.Button buttonIdentify;
		private System.Windows.Forms.Label labelIdentify;
		private System.Windows.Forms.Button buttonCanvert;
		private System.Windows.Forms.Label labelConvert;
		private System.Windows.Forms.Button buttonRepair;
		private System.Windows.Forms.Label labelRepair;
		private System.Windows.Forms.Label labelUpload;
		private System.Windows.Forms.Button buttonUpload;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemOpenWord;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label labelOpen;
		private System.Windows.Forms.Button buttonOpen;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemLogin;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemPaperInfo;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemRefferce;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemUpdate;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.Button btnOpen;
		private System.Windows.Forms.Label labelOpenFile;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label lblMsg;
		private System.Windows.Forms.Button btnOneIdentify;
		private System.Windows.Forms.Label labelOneIdentify;
		private System.Windows.Forms.Button buttonInstMP3;
		private System.Windows.Forms.Label labelInsertMP3;
		private System.Windows.Forms.Button PreviewBtn;
		private System.Windows.Forms.Label labelPreview;

		public MainForm()
		{
			InitializeComponent();
		}

        /// <summary>
        /// Overwrites, rather than appends to, the named file under c:\log as UTF-8. The folder has
        /// to exist already, because StreamWriter does not create it.
        /// </summary>
        public static void WriteLog(string filename, string text)
        {
            StreamWriter sw = new StreamWriter(@"c:\log\" + filename, false, Encoding.GetEncoding("UTF-8"));
            sw.Write(text);
            sw.Close();
        }
        /// <summary>
        /// Adds the version to the title, starts the update check on a background worker, and lets
        /// the hosted page call back into the form. It then loads SpotTemplate.xml and, if a
        /// Template element with the given text exists, constructs a MatchArray from that element's
        /// id. The instance is not kept, so any effect comes from the constructor itself.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
		{
            NeoSpeech.InitNeoSpeechVoices();

            this.Text = this.Text +"-"+ AppHelper.AppVersion;
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += AutoUpateOnLoad;
            worker.RunWorkerAsync();
			webBrowser.ScriptErrorsSuppressed = true;
			// Lets script in the hosted page reach this form's public members through
			// window.external; this is why the class carries the ComVisible attribute.
			webBrowser.ObjectForScripting =this;

            XmlDocument template = new XmlDocument();
            // A missing SpotTemplate.xml makes Load throw here, and the rest of this handler does
            // not run.
            template.Load(Application.StartupPath + "/SpotTemplate.xml");
            XmlElement el = (XmlElement)template.SelectSingleNode("//Template[@text='通用规则']");
            if (el != null)
            {
                string id = el.GetAttribute("id");
                new MatchArray(id);
            }

        }

        /// <summary>
        /// Runs on a worker thread. If the version check says an update exists and the user clicks
        /// OK, the update menu handler is run through Invoke so that the Update form is created on
        /// the UI thread.
        /// </summary>
        private void AutoUpateOnLoad(object sender, DoWorkEventArgs e)
        {
            if (AppHelper.IsUpdateSoft)
            {
                DialogResult result = MessageBox.Show("当前导卷工具并不是最新版本，是否更新为最新版本", "自动更新", MessageBoxButtons.OKCancel);
                if (result == DialogResult.OK)
                {
                    this.Invoke(new EventHandler(toolStripMenuItemUpdate_Click), null, null);
                }
            }

        }
		/// <summary>
		/// Runs a full identification again, for example after the user has edited the Word
		/// content.
		/// </summary>
		private void buttonIdentify_Click(object sender, EventArgs e)
		{
			if (this.mainContent.WordBrowers.document==null)
			{
                MessageBox.Show("请先在程序中打开word文件。", "提示");
				return;
			}
                InitTreeRootNode(true);
		}

		private void ProgressViewShow()
		{
			this.panel1.Visible = true;
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.buttonOpen.Visible = false;
			this.labelOpen.Visible = false;
			this.groupBox1.Visible = true;
		}

		/// <summary>
		/// Resolves a subject from a dotted parent path. Empty parentId searches the top level; "3"
		/// searches the children of top-level "3"; "3.2" takes top-level "3", then the child whose
		/// Id is the whole string "3.2", then searches that child's children. Paths with three or
		/// more parts return null. An unknown parent makes a Find return null, and the next lookup
		/// then throws.
		/// </summary>
		public Subject GetSubject(string id, string parentId)
		{
			Subject subject = null;
			if (string.IsNullOrEmpty(parentId))
			{
				subject = this.listSubject.Find((Subject x) => x.Id == id);
			}
			else
			{
				string[] parents = parentId.Split(new char[]
				{
					'.'
				});
				Subject parent = this.listSubject.Find((Subject x) => x.Id == parents[0]);
				if (parents.Length == 1)
				{
					subject = parent.ListChild.Find((Subject x) => x.Id == id);
				}
				else
				{
					if (parents.Length == 2)
					{
						parent = parent.ListChild.Find((Subject x) => x.Id == parentId);
						subject = parent.ListChild.Find((Subject x) => x.Id == id);
					}
				}
			}
			return subject;
		}

		/// <summary>
		/// Selects a subject's text in Word, from its rangestart up to the rangestart of the
		/// subject with the next OrderNo, or up to the end of the last paragraph if none follows.
		/// For example, starts of 120 and 310 select 120..310.
		/// </summary>
		public void SubjectSelect(string id, string parentId)
		{
            object missing = Missing.Value;
            Subject sel = this.GetSubject(id, parentId);
            // allListSubject is numbered depth-first, so for a subject that has children the next
            // entry is its first child, and only the lead text before that child is selected.
            Subject next = (from x in this.allListSubject
                            where x.OrderNo > sel.OrderNo
                            orderby x.OrderNo
                            select x).FirstOrDefault<Subject>();
            int start = sel.rangestart;
            int end = this.mainContent.WordBrowers.document.Paragraphs[this.mainContent.WordBrowers.document.Paragraphs.Count].Range.End;
            if (next != null)
            {
                end = next.rangestart;
            }
           
            this.mainContent.WordBrowers.document.Application.Selection.SetRange(start, end);
            // GoTo moves the selection to a line, which scrolls Word to it; the range is then set
            // again because GoTo has moved the selection.
            object goToLine = WdGoToItem.wdGoToLine;
            this.mainContent.WordBrowers.document.Application.Selection.GoTo(ref goToLine, ref missing, ref missing, ref missing);
            this.mainContent.WordBrowers.document.Application.Selection.SetRange(start, end);
            this.mainContent.WordBrowers.document.Application.Activate();
		}

        private void buttonOpen_Click(object sender, EventArgs e)
        {
            OpenWord();
        }

        /// <summary>
        /// Lets the user pick a Word file and identify it. A first-run marker file isOne.txt
        /// containing "1" decides whether the dialog starts in resources\file. A COMException is
        /// taken to mean that Word is not installed, and is logged and reported.
        /// </summary>
        private void OpenWord()
        {
            try
            {
                bool isFirstOpen = true;
                if (File.Exists(Application.StartupPath + "\\isOne.txt") && File.ReadAllText(Application.StartupPath + "\\isOne.txt") == "1")
                {
                    isFirstOpen = false;
                }
                if (isFirstOpen)
                {
                    // The marker is written before the dialog opens, so the sample folder is
                    // offered only once, even if that first dialog is cancelled.
                    File.WriteAllText(Application.StartupPath + "\\isOne.txt", "1");
                    openFileDialog1.InitialDirectory = Application.StartupPath + "\\resources\\file";
                }
                if (openFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    // Tag and PaperName become the file name without its last extension, so
                    // "unit1.final.docx" gives "unit1.final". The dialog filter lists only .doc
                    // and .docx files, so a dot is expected.
                    testpaper.Tag = openFileDialog1.SafeFileName.Substring(0, openFileDialog1.SafeFileName.LastIndexOf("."));
                    testpaper.PaperName = openFileDialog1.SafeFileName.Substring(0, openFileDialog1.SafeFileName.LastIndexOf("."));
                    this.mainContent.WordBrowers.LoadDocument(openFileDialog1.FileName);
                    // GetReplaceHTML passes this folder to HtmlUtil.HtmlMp3Move when resolving
                    // audio.
                    testpaper.Path = Path.GetDirectoryName(openFileDialog1.FileName);
                    this.panel1.Visible = false;
                    this.InitTreeRootNode(true);
                }

            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                this.log.Error("-------------------------------未安装Office Word 2007或以上版本-------------------------------");
                this.log.Error(ex.Message);
                MessageBox.Show("请先安装Office Word 2007或以上版本再程序运行此程序。", "错误");

            }

        }

        /// <summary>
        /// Table conversion needs both an open document and an identified subject list, which
        /// ChkDocExist checks.
        /// </summary>
        private void buttonConvert_Click(object sender, EventArgs e)
		{
			if (ChkDocExist())
			{
				AnswerTableToParagraph();
			}
		}

		private void toolStripMenuItemLogin_Click(object sender, EventArgs e)
		{
			LoginForm loginForm = new LoginForm();
			loginForm.ShowDialog();
			loginForm.Dispose();
		}

		private void toolStripMenuItemPaperInfo_Click(object sender, EventArgs e)
		{
            SetPaperInfo("确认");
		}

		/// <summary>
		/// Shows the paper info form with the given OK button text. It returns false if the form
		/// reports isShow false, if the user cancels, or if XueKe, PaperName or Tag is still empty
		/// afterwards. testpaper takes the form's copy even when the form was cancelled.
		/// </summary>
		private bool SetPaperInfo(string okbtnstr="确认")
		{
			using (PaperInfoForm paperInfoForm = new PaperInfoForm(this.testpaper, okbtnstr))
			{
                if (!paperInfoForm.isShow)
                {
                    return false;
                }
				DialogResult result = paperInfoForm.ShowDialog();
				this.testpaper = paperInfoForm.testPaper;
				if (result.Equals(DialogResult.Cancel))
				{
					return false;
				}
			}
            if (string.IsNullOrEmpty(testpaper.XueKe) || string.IsNullOrEmpty(testpaper.PaperName) || string.IsNullOrEmpty(testpaper.Tag))
            {
                return false;
            }
			return true;
		}

		private void toolStripMenuItemRefferce_Click(object sender, EventArgs e)
		{
            // Opens the help file from a fixed path; nothing here checks that the file exists.
            Help.ShowHelp(this, @"c:\temp\help.chm");
		}

        private void toolStripMenuItemUpdate_Click(object sender, EventArgs e)
        {
            // The form is passed to Update, and the dialog is shown modally, centred on this
            // window.
            Form updateForm = new Update(this);
            updateForm.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            updateForm.ShowDialog();
        }
		/// <summary>
		/// Puts the text in lblMsg and shows groupBox1, which holds the progress bar. The centre is
		/// computed from the primary screen size, while Location is relative to the form, so the
		/// box is centred on the screen when the maximized form starts at the screen's origin.
		/// </summary>
		public void ShowMsg(string strMsg)
		{
			this.lblMsg.Text = strMsg;
			Rectangle screen = Screen.PrimaryScreen.Bounds;
			int left = (screen.Width - this.groupBox1.Width)/2;
            int top = (Screen.PrimaryScreen.Bounds.Height - this.groupBox1.Height) / 2;
			this.groupBox1.Location = new Point(left,top);
			this.groupBox1.Visible = true;
        }
		/// <summary>
		/// Full identification pipeline. It copies the whole document to the clipboard, reads the
		/// HTML, cleans it, and passes it to SubjectInit, which also reports publicAnswerStart. The
		/// new subjects are then numbered, and the page is reloaded. Afterwards every subject is
		/// checked: either a completion message appears, or the report window opens. Any exception
		/// is logged and the user is told the document does not fit the rules; the finally block
		/// hides the progress box on every path.
		/// </summary>
		private void InitTreeRootNode(bool isSpotWord)
		{
            try
            {
                this.ShowMsg("系统正在识别中。。");
                // Cleared first so that a failed identification does not leave a table position
                // from the previous document.
                this.publicAnswerStart = 0;
                this.allListSubject.Clear();

                this.progressBar.Minimum = 0;
                // Progress is set directly at each stage. PerformStep then adds Step (1), so 30
                // becomes 31 and 60 becomes 61.
                this.progressBar.Value = 20;
                this.progressBar.Step = 1;
                this.progressBar.Maximum = 100;
                // Files left in the upload folder by a previous identification are deleted before
                // the new HTML is processed.
                if (Directory.Exists(Application.StartupPath + HtmlUtil.uploadfile))
                {
                    string[] files = Directory.GetFiles(Application.StartupPath + HtmlUtil.uploadfile);
                    for (int i = 0; i < files.Length; i++)
                    {
                        string f = files[i];
                        File.Delete(f);
                    }
                }
                this.progressBar.Value = 30;
                this.progressBar.PerformStep();
                bool hasPublicAnswer = false;
                // Selects from position 0 to the end of the last paragraph, so the whole document
                // is copied; the clipboard is cleared right after its HTML has been read.
                this.mainContent.WordBrowers.document.Application.Selection.SetRange(0, this.mainContent.WordBrowers.document.Paragraphs[this.mainContent.WordBrowers.document.Paragraphs.Count].Range.End);
                this.mainContent.WordBrowers.document.Application.Selection.Range.Copy();

                string html = ClipboardHelper.getClipboardHtml();
                ClipboardHelper.Clear();

                this.progressBar.Value = 60;
                this.progressBar.PerformStep();
                HtmlUtil.HtmlPictureMove(ref html);
                html = this.GetReplaceHTML(html);
                html = RemoveHtmlMarkDownTag(html);
                html = ConvertEnCodingFromGBToASC(html);
                // GetReplaceHTML returns an empty string when the audio step fails, and the
                // conversion returns an empty string for null or empty input; both end the
                // identification here.
                if (html == "")
                {
                    return;
                }
                this.listSubject = SubjectTool.SubjectInit(html, isSpotWord, mainContent.WordBrowers, ref hasPublicAnswer, ref publicAnswerStart);
                    // Numbering is depth-first. For top-level A with children A1 (which has A1a)
                    // and A2, followed by B, the values are A=1, A1=2, A1a=3, A2=4, B=5.
                    int orderNo = 1;
                    this.listSubject.ForEach(x =>
                    {
                        x.OrderNo = orderNo;
                        orderNo++;
                        this.allListSubject.Add(x);
                        x.ListChild.ForEach(k =>
                        {
                            k.OrderNo = orderNo;
                            orderNo++;
                            this.allListSubject.Add(k);
                            k.ListChild.ForEach(n =>
                            {
                                n.OrderNo = orderNo;
                                orderNo++;
                                this.allListSubject.Add(n);
                            });
                        });
                    });
                    this.progressBar.Value = 90;
                    this.progressBar.PerformStep();
                    // Navigation finishes later, in webBrowser_DocumentCompleted, which is where
                    // the new list reaches the page.
                    this.LoadDocument();

                this.progressBar.Value = 100;
                this.progressBar.PerformStep();
                this.groupBox1.Visible = false;
                if (this.mainContent.WordBrowers.document == null)
                {
                    MessageBox.Show("请先在程序中打开word文件。", "提示");
                    return;
                }
                if (listSubject.Count==0)
                {
                    MessageBox.Show("当前word试卷未识别到试题！", "提示");
                    return;
                }
                // Returns false at the first subject, at any of the three levels, for which
                // CheckSubjectType returns true in Item1 or a non-empty message in Item2.
                // ShowSubjectError and CheckPaper use the same test.
                Func<bool> isComplete = () => {
                    foreach (Subject subject in this.listSubject)
                    {
                        Tuple<bool, string, int> checkSubjectTypeResult = SubjectTool.CheckSubjectType(subject, this.listSubject);
                        if (checkSubjectTypeResult.Item1 || checkSubjectTypeResult.Item2 != "")
                        {
                            return false;
                        }
                        foreach (Subject question in subject.ListChild)
                        {
                            checkSubjectTypeResult = SubjectTool.CheckSubjectType(question, this.listSubject);
                            if (checkSubjectTypeResult.Item1 || checkSubjectTypeResult.Item2 != "")
                            {
                                return false;
                            }
                            foreach (Subject child in question.ListChild)
                            {
                                checkSubjectTypeResult = SubjectTool.CheckSubjectType(child, this.listSubject);
                                if (checkSubjectTypeResult.Item1 || checkSubjectTypeResult.Item2 != "")
                                {
                                    return false;
                                }
                            }
                        }
                    }
                    return true;
                };
                if (isComplete())
                {
                    MessageBox.Show("试卷被完整识别，如有必要请变更试题分值后点击【上传】按钮。");
                }
                else
                {
                    showReport(false);
                }
            }
            catch(Exception exp)
            {
                this.log.Error("-------------------------------试卷未识别-------------------------------");
                this.log.Error("方法名:InitTreeRootNode，时间：" + DateTime.Now.ToString());
                this.log.Error(exp.Message);
                MessageBox.Show("当前word试卷不符合规则，程序未识别成功，请修改word文档再识别!","程序提示",MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
            }
            finally { this.groupBox1.Visible=false; }

		}
        /// <summary>
        /// 将全角转为半角
        /// </summary>
        /// <param name="html"></param>
        /// <returns></returns>
        public string ConvertEnCodingFromGBToASC(string html)
        {
            // Null or empty input gives an empty string, which InitTreeRootNode treats as nothing
            // to identify.
            if (string.IsNullOrEmpty(html))
            {
                return string.Empty;
            }
            // Only full-width option letters A to G and digits 0 to 9 are mapped. Other letters
            // are left as they are.
            html = html.Replace("Ａ", "A");
            html = html.Replace("Ｂ", "B");
            html = html.Replace("Ｃ", "C");
            html = html.Replace("Ｄ", "D");
            html = html.Replace("Ｅ", "E");
            html = html.Replace("Ｆ", "F");
            html = html.Replace("Ｇ", "G");
            html = html.Replace("１", "1");
            html = html.Replace("２", "2");
            html = html.Replace("３", "3");
            html = html.Replace("４", "4");
            html = html.Replace("５", "5");
            html = html.Replace("６", "6");
            html = html.Replace("７", "7");
            html = html.Replace("８", "8");
            html = html.Replace("９", "9");
            html = html.Replace("０", "0");
            return html;
        }
        // 去除Html中的b标记，并将i标记替换为span标记
        private static string RemoveHtmlMarkDownTag(string html)
        {
            // Only bare b tags are removed, with spaces allowed inside the brackets, as in "< b
            // >"; a b tag with attributes is kept.
            html = Regex.Replace(html, @"<\s*b\s*>", "");
            html = Regex.Replace(html, @"<\s*/b\s*>", "");
            // Only i tags without attributes are renamed to span, while every closing i tag
            // becomes a closing span.
            html = Regex.Replace(html, @"<i[\s]*>", "<span>");
            html = Regex.Replace(html, @"</i>", "</span>");
            return html;
        }
		/// <summary>
		/// Cleans HTML copied from Word. Audio is handled first through HtmlUtil.HtmlMp3Move; if
		/// that throws, the error is logged and shown and an empty string is returned, which
		/// callers treat as abort. After the HtmlUtil clean-ups, each $#name#$ marker becomes an
		/// embedded audio player object whose soundFile is the captured name.
		/// </summary>
		private string GetReplaceHTML(string html)
		{
            try
            {
                HtmlUtil.HtmlMp3Move(ref html, this.testpaper.Path);
            }
            catch(Exception exp)
            {
                this.log.Error("-------------------------------音频文件识别有误-------------------------------");
                this.log.Error("方法名:GetReplaceHTML，时间：" + DateTime.Now.ToString());
                this.log.Error(exp.Message);
                MessageBox.Show("音频文件识别有误，请查看文件是否存在！","提示");
                return "";
            }
			html = HtmlUtil.HtmlFragmentClear(html);
			html = HtmlUtil.htmlreplace(html);
            // The lazy group makes each marker its own match, so "$#a.mp3#$ and $#b.mp3#$" on one
            // line yields two players, with soundFile=a.mp3 and soundFile=b.mp3.
            html = Regex.Replace(html, @"\$#(.+?)#\$", "<object type=\"application/x-shockwave-flash\" data=\"flash/player.swf\" id=\"fe95b080-a152-40a1-9231-27e617d449c0\" height=\"24\" width=\"160\" flashvars=\"playerID=fe95b080-a152-40a1-9231-27e617d449c0&amp;bg=0xf3f6f8&amp;leftbg=0xcef4da&amp;lefticon=0x647062&amp;voltrack:0xacb8aa&amp;volslider:0xc4d0c3&amp;rightbg=0x61d26a&amp;rightbghover=0x84e45e&amp;righticon=0xF2F2F2&amp;righticonhover=0xFFFFFF&amp;text=0x408d05&amp;track=0xFFFFFF&amp;border=0xffffff&amp;loader=0xc7e795&amp;tracker=0x6dae05&amp;soundFile=$1\"><param name=\"movie\" value=\"flash/player.swf\" /><param name=\"FlashVars\" value=\"playerID=fe95b080-a152-40a1-9231-27e617d449c0&amp;bg=0xf3f6f8&amp;leftbg=0xcef4da&amp;lefticon=0x647062&amp;voltrack:0xacb8aa&amp;volslider:0xc4d0c3&amp;rightbg=0x61d26a&amp;rightbghover=0x84e45e&amp;righticon=0xF2F2F2&amp;righticonhover=0xFFFFFF&amp;text=0x408d05&amp;track=0xFFFFFF&amp;border=0xffffff&amp;loader=0xc7e795&amp;tracker=0x6dae05&amp;soundFile=$1\" /><param name=\"quality\" value=\"high\" /><param name=\"menu\" value=\"false\" /><param name=\"wmode\" value=\"transparent\" /></object>");
			// Rejoins a b tag that Word split across a line break, and drops underline tags that
			// wrap only a space.
			html = html.Replace("<b\r\n>", "<b>").Replace("<u> </u>", "");
			return html;
		}

		/// <summary>
		/// Collects each subject, at all three levels, that fails CheckSubjectType. It stores Item3
		/// as ColorState and Item2 as ErrorMsg on the subject, then passes the JSON list to the
		/// page's CheckDivColor function so the page can mark them.
		/// </summary>
		private void ShowSubjectError()
		{
			List<Subject> list = new List<Subject>();
			if (this.listSubject != null)
			{
				foreach (Subject subject in this.listSubject)
				{
					Tuple<bool, string, int> checkSubjectTypeResult = SubjectTool.CheckSubjectType(subject, this.listSubject);
					if (checkSubjectTypeResult.Item1 || checkSubjectTypeResult.Item2 != "")
					{
                        subject.ColorState=checkSubjectTypeResult.Item3;
                        subject.ErrorMsg=checkSubjectTypeResult.Item2;
						list.Add(subject);
					}
                    foreach (Subject question in subject.ListChild)
                    {
                        checkSubjectTypeResult = SubjectTool.CheckSubjectType(question, this.listSubject);
                        if (checkSubjectTypeResult.Item1 || checkSubjectTypeResult.Item2 != "")
                        {
                            question.ColorState = checkSubjectTypeResult.Item3;
                            question.ErrorMsg = checkSubjectTypeResult.Item2;
                            list.Add(question);
                        }
                        foreach (Subject child in question.ListChild)
                        {
                            checkSubjectTypeResult = SubjectTool.CheckSubjectType(child, this.listSubject);
                            if (checkSubjectTypeResult.Item1 || checkSubjectTypeResult.Item2 != "")
                            {
                                child.ColorState = checkSubjectTypeResult.Item3;
                                child.ErrorMsg = checkSubjectTypeResult.Item2;
                                list.Add(child);
                            }
                        }
                    }
				}
				string json = JsonHelper.JsonSerializer<List<Subject>>(list);
                // When every subject passes, an empty JSON list is sent, so the page receives a
                // call even with nothing to mark.
                webBrowser.Document.InvokeScript("CheckDivColor", new object[] { json});
			}
		}
        //动态加载文档
        public void LoadDocument()
        {
                // Navigation reloads the page, so state held only in the page is lost;
                // webBrowser_DocumentCompleted then pushes listSubject in again.
                webBrowser.Navigate(Application.StartupPath + "/html/index.html");
        }
		/// <summary>
		/// Turns one answer table into plain paragraphs. It uses the tables in the current
		/// selection, or every table in the document when none is selected. Only the first table
		/// that starts after publicAnswerStart is converted, because the loop breaks after it.
		/// Exceptions are logged and their message shown.
		/// </summary>
		private void AnswerTableToParagraph()
		{
			try
			{
				CCWordApp clsApp = new CCWordApp(this.mainContent.WordBrowers.document.Application, this.mainContent.WordBrowers.document);
                Tables tables = this.mainContent.WordBrowers.document.Application.Selection.Tables;
                if (tables.Count == 0)
                {
                    tables = this.mainContent.WordBrowers.document.Tables;
                }
				object missing = Missing.Value;
				foreach (Table item in tables)
				{
                    // With publicAnswerStart at 0, which is its value when identification found no
                    // shared answer section, no table is converted.
                    if (this.publicAnswerStart > 0 && item.Range.Start > this.publicAnswerStart)
                    {
						// The text is read out before the table is deleted, since the table's
						// content is gone afterwards.
						List<string> list = clsApp.AnswerTableToParagraph(item);
                        // Select, GoTo line and select again scroll Word to the table while
                        // leaving the selection on it.
                        this.mainContent.WordBrowers.document.Application.Selection.SetRange(item.Range.Start, item.Range.End);
						object goToLine = WdGoToItem.wdGoToLine;
						this.mainContent.WordBrowers.document.Application.Selection.GoTo(ref goToLine, ref missing, ref missing, ref missing);
                        this.mainContent.WordBrowers.document.Application.Selection.SetRange(item.Range.Start, item.Range.End);
						item.Delete();
						foreach (string value in list)
						{
							// Each line is inserted in a set font at size 14 and followed by a
							// line break.
							clsApp.SetFont();
							clsApp.SetFontSize(14);
							clsApp.InsertText(value);
							clsApp.InsertLineBreak();
						}
						break;
					}
				}
			}
			catch (Exception ex)
			{
				this.log.Error("-------------------------------答案转换-------------------------------");
				this.log.Error("方法名:AnswerTableToParagraph，时间：" + DateTime.Now.ToString());
				this.log.Error(ex.Message);
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Fires after each navigation of the embedded page. It hands the subject list to the page
		/// and turns on the polling timer; the timer stays on after that.
		/// </summary>
		private void webBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
			this.ReloadSubject(true,"");
			if (!this.timer1.Enabled)
			{
				this.timer1.Enabled = true;
			}
		}
        /// <summary>
        /// Serializes listSubject into the shared jsonValue and writes it into the page's hidden
        /// hdnSubject input. With isShow the page's show function renders everything; otherwise
        /// updateSubject receives the JSON and the changed indexes. The error marks are refreshed
        /// afterwards in both cases.
        /// </summary>
        private void ReloadSubject(bool isShow=true,string strIndex="")
        {
            HtmlElement element = this.webBrowser.Document.GetElementById("hdnSubject");
            // jsonValue is static and is read again by IE_DocumentComplete, so the preview shows
            // the list as of the last reload.
            jsonValue = JsonHelper.JsonSerializer<List<Subject>>(this.listSubject);
            element.SetAttribute("value", jsonValue);
            if (isShow)
            {
                this.webBrowser.Document.InvokeScript("show");
            }
            else
            {
                this.webBrowser.Document.InvokeScript("updateSubject", new object[] { jsonValue, strIndex });
            }
            this.ShowSubjectError();
        }
		/// <summary>
		/// Polls the page's hidden hdn_update input, once per second given the timer's interval.
		/// The page leaves a JSON array of edited subjects there. Subjects with State 1 are
		/// inserted, State -1 are removed, and any other state is copied over the matching subject
		/// through SetSubject. The field is then cleared so the same edit is not applied twice.
		/// </summary>
		private void timer1_Tick(object sender, EventArgs e)
		{
            bool isReload = false;
			HtmlElement ele_update = this.webBrowser.Document.GetElementById("hdn_update");
			if (ele_update != null)
			{
				string updateJson= ele_update.GetAttribute("value");
				if (!string.IsNullOrEmpty(updateJson))
				{
					List<Subject> list = JsonHelper.JsonDeserialize<List<Subject>>(updateJson);
                    // Indexes of the edited subjects joined with "|"; for indexes 3 and 5 the page
                    // receives "3|5".
                    string upDateIndex = string.Join("|", list.Select(x => x.Index).ToArray());
                    // The first entry's IsHiddenDelete decides: when it is false, every subject in
                    // the tree, at all three levels, is marked IsHiddenDelete before the edits are
                    // applied.
                    if (!list[0].IsHiddenDelete)
                    {
                        this.listSubject.ForEach(x =>
                        {
                            x.IsHiddenDelete=true;
                            if (x.ListChild.Count > 0)
                            {
                                x.ListChild.ForEach(k =>
                                {
                                    k.IsHiddenDelete = true;
                                    if (k.ListChild.Count>0)
                                    {
                                        k.ListChild.ForEach(j => j.IsHiddenDelete = true);
                                    }
                                });
                            }
                        });
                    }
					foreach (Subject subject in list)
					{
                        // State 1 marks a new subject. It is placed under the parent named by its
                        // dotted ParentId, using the same path rule as GetSubject.
                        if( subject.State==1)
                        {
                            string parentId = subject.ParentId;
                            string[] parents = parentId.Split(new char[]
                            {
                                '.'
                            });
                            Subject parent = this.listSubject.Find(x => x.Id == parents[0]);
                            if (parents.Length == 1)
                            {
                                // Insert position is the number of siblings with a smaller 套卷序号.
                                // With siblings 1, 2 and 4, a new subject with 3 goes to index 2,
                                // between 2 and 4.
                                int index = parent.ListChild.Where(x => x.套卷序号 < subject.套卷序号).Count();
                                parent.ListChild.Insert(index,subject);
                            }
                            else if(parents.Length == 2)
                            {
                                parent = parent.ListChild.Find(x => x.Id == parentId);
                                int index = parent.ListChild.Where(x => x.套卷序号 < subject.套卷序号).Count();
                                parent.ListChild.Insert(index, subject);
                            }
                            // Answers are rebuilt from the content, and State is reset to 0 so the
                            // subject counts as existing from now on.
                            subject.answers = new List<Answer>();
                            SubjectTool.SubjectTypeMarkAndCreateOption(subject);
                            subject.State=0;
                            // Adding or removing a subject changes the tree's shape, so the page
                            // is fully reloaded rather than patched.
                            isReload = true;
                        }
                        else
                        {
                            string parentId = subject.ParentId;
                            if(string.IsNullOrEmpty(parentId))
                            {
                                // Without a ParentId the subject is looked up among the top-level
                                // subjects.
                                Subject subjectToChange = this.listSubject.Find(x => x.Id == subject.Id);
                                if (subject.State == -1)
                                {
                                    isReload = true;
                                    this.listSubject.Remove(subjectToChange);
                                }
                                else
                                {
                                    SetSubject(subjectToChange, subject);
                                }                            
                            }
                            else
                            {
                                string[] parents = parentId.Split(new char[]
                                {
                                    '.'
                                });
                                Subject parent = this.listSubject.Find(x => x.Id == parents[0]);
                                if (parents.Length == 1)
                                {
                                    Subject subjectToChange = parent.ListChild.Find(x => x.Id == subject.Id);
                                    if (subject.State == -1)
                                    {
                                        isReload = true;
                                        parent.ListChild.Remove(subjectToChange);
                                    }
                                    else
                                    {
                                        SetSubject(subjectToChange, subject);
                                    }  
                                }
                                else if (parents.Length == 2)
                                {
                                    parent = parent.ListChild.Find(x => x.Id == parentId);
                                    Subject subjectToChange = parent.ListChild.Find(x => x.Id == subject.Id);
                                    if (subject.State == -1)
                                    {
                                        isReload = true;
                                        parent.ListChild.Remove(subjectToChange);
                                    }
                                    else
                                    {
                                        SetSubject(subjectToChange, subject);
                                    }  
                                }
                            } 
                        }
                        
					}
					// Cleared before the reload, so the next tick does not see the same edits
					// again.
					ele_update.SetAttribute("value", "");

                    if (isReload)
                    {
                        this.LoadDocument();
                    }
                    else
                    {
                        this.ReloadSubject(false, upDateIndex);
                    }
				}
			}
		}
        /// <summary>
        /// Copies an edited subject's fields into the existing instance, so references held
        /// elsewhere stay valid. The content loses its check and nocheck tags. Object elements
        /// whose inner content is blank get param children rebuilt from their data and FlashVars
        /// attributes. ListChild is not copied, so the old subject keeps its children. Answer
        /// options are then regenerated from the new content.
        /// </summary>
        private void SetSubject(Subject oldSubject ,Subject newSubject)
        {
            string valueString = newSubject.subjecthtmlcontent.Replace("<check>", "").Replace("</check>", "").Replace("<nocheck>", "").Replace("</nocheck>", "");    
            Regex re = new Regex(@"<object.*data=""(.+?)"".*FlashVars=""(.+?)"".*?>(.*?)</object>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            foreach (Match ma in re.Matches(valueString))
            {
                if (ma.Success && ma.Groups[3].Value.Trim() == "")
                {
                    valueString = valueString.Replace("</object>", "<param name=\"movie\" value=\"" + ma.Groups[1].Value + "\"><param name=\"FlashVars\" value=\"" + ma.Groups[2].Value + "\"><param name=\"quality\" value=\"high\"><param name=\"menu\" value=\"false\"><param name=\"wmode\" value=\"transparent\"></object>");
                }
            }
            oldSubject.answer.selectType = newSubject.answer.selectType;
            oldSubject.answer.subjecthtmlanswer = newSubject.answer.subjecthtmlanswer;
            oldSubject.answer.subjecttextanswer = newSubject.answer.subjecttextanswer;
            oldSubject.subjecthtmlcontent = valueString.Replace("<u></u>", "");
            oldSubject.subjecttextcontent = newSubject.subjecttextcontent;
            oldSubject.答案 = newSubject.答案;
            oldSubject.分值 = newSubject.分值;
            oldSubject.客观题 = newSubject.客观题;
            oldSubject.Index = newSubject.Index;
            oldSubject.套卷序号 = newSubject.套卷序号;
            oldSubject.题目类型 = newSubject.题目类型;
            // Id is copied as well, so a changed Id changes how GetSubject and later edits find
            // this subject.
            oldSubject.Id = newSubject.Id;
            oldSubject.questionthinking = newSubject.questionthinking;
            // The old option list is cleared first, so SubjectTypeMarkAndCreateOption does not add
            // to stale options.
            oldSubject.answers.Clear();
            SubjectTool.SubjectTypeMarkAndCreateOption(oldSubject);
        }
		/// <summary>
		/// Uploads only when a document is open, subjects exist, and CheckPaper(true) passes, which
		/// includes login and paper info. Any exception is reported as a likely network failure,
		/// and the progress box is hidden on every path.
		/// </summary>
		private void buttonUpload_Click(object sender, EventArgs e)
		{
            try
            {
                if (ChkDocExist()&&CheckPaper(true))
                {
                    UploadSubject();
                }
            }
            catch (Exception exp)
            {
                this.log.Error("-------------------------------上传失败-------------------------------");
                this.log.Error("方法名：buttonUpload_Click，时间：" + DateTime.Now.ToString());
                this.log.Error(exp.Message);
                MessageBox.Show("可能由于网络原因，试卷上传失败，请稍后再重新上传!", "提示");
            }
            this.groupBox1.Visible = false;
		}

        /// <summary>
        /// Progress runs from 0 to 90 during UploadImages, is then set to 90, and is set to 100 by
        /// PostPaper when the server accepts the paper. Images are uploaded first because
        /// createSubjectItem needs uploadimgsdic filled.
        /// </summary>
        public void UploadSubject()
        {
            ShowMsg("试卷正在上传中。。");
            this.progressBar.Maximum = 100;
            this.progressBar.Minimum = 0;
            this.progressBar.Value = 0;
            this.progressBar.Step = 10;          
            UploadImages();
            this.progressBar.Value = 90;
            this.zipFileAndUpload(false);
        }
        /// <summary>
        /// Posts every file in the startup folder's uploadfile directory. Audio files go to the
        /// configured uploadimgurl plus "audios/" and the user id, and all other files to "images/"
        /// plus the user id; the configured base is joined with no separator added. A failure on
        /// one file skips that file, and a missing folder is only logged.
        /// </summary>
        private void UploadImages()
        {
            uploadimgsdic.Clear();
            XmlDocument config = new XmlDocument();
            config.Load(Application.StartupPath + "/LoginConfig.xml");
            XmlNode uploadimgurl = config.SelectSingleNode("//uploadimgurl");
            string url = "";
            HttpHelper http = new HttpHelper();
            NameValueCollection value = new NameValueCollection();
            DirectoryInfo dir = new DirectoryInfo(Application.StartupPath + "/uploadfile");
            try
            {
                FileInfo[] info = dir.GetFiles();
                for (int i = 0; i < info.Length; i++)
                {
                    try
                    {
                        FileInfo fi = info[i];
                        // The extension check is an exact string match, so only a lower-case .mp3
                        // goes to the audio endpoint.
                        if (fi.Extension.Equals(".mp3"))
                        {
                            url = uploadimgurl.InnerText + "audios/" + PaperInfoForm.static_userid;
                        }
                        else
                        {
                            url = uploadimgurl.InnerText + "images/" + PaperInfoForm.static_userid;
                        }
                        string result = http.postFile(url, fi.FullName, value);
                        // Backslashes are removed from the reply before parsing, so escaped
                        // slashes such as "\/" in URLs read as "/".
                        byte[] buffer = Encoding.UTF8.GetBytes(result.Replace("\\", "").Trim());
                        using (MemoryStream s = new MemoryStream(buffer))
                        {
                            DataContractJsonSerializer json = new DataContractJsonSerializer(typeof(UploadResult));
                            UploadResult upResult = (UploadResult)json.ReadObject(s);
                            if (upResult.msg.Equals("SUCCESS"))
                            {
                                uploadimgsdic.Add(fi.Name, upResult.info.url);
                            }
                        }
                        // Progress covers 0 to 90 in proportion to files done; with 3 files it
                        // becomes 30, 60 and 90. An empty folder leaves it unchanged.
                        float addvalue = (float)(i + 1) / info.Length * 90;
                        this.progressBar.Value = (int)addvalue;
                    }
                    catch
                    {
                        continue;
                    }
                }
            }
            catch (DirectoryNotFoundException exp)
            {
                this.log.Error("-------------------------------上传图片附件异常-------------------------------");
                this.log.Error("方法名：UploadImages，时间：" + DateTime.Now.ToString());
                this.log.Error(exp.Message);
            }
        }
        /// <summary>
        /// Turns the children of subjectParent into SubjectItems added to
        /// subjectItem.subSubjectItemList, and recurses so grandchildren end up under their own
        /// item. It also writes the cleaned content back into each Subject, so listSubject itself
        /// changes. Image and audio sources are rewritten through uploadimgsdic, and what HtmlUtil
        /// returns for them is collected into the item's img array.
        /// </summary>
        private void createSubjectItem(Subject subjectParent, ref SubjectItem subjectItem)
        {
           foreach (Subject item in subjectParent.ListChild)
           {
               item.subjecthtmlcontent = item.subjecthtmlcontent.Replace("<check>", "").Replace("</check>", "").Replace("<nocheck>", "").Replace("</nocheck>", "");
               // Cloze items: matches of matchClozeTest that contain no digit are removed, and the
               // remaining ones are replaced one at a time with numbered {#blank#}n{#/blank#}
               // markers, starting from 1.
               if (item.题目类型==code.mode.Subject.SubjecttypeEnum.完形填空题)
               {
                   Regex re = new Regex(MatchArray.matchClozeTest);
                   int i = 0;
                   MatchCollection mc = Regex.Matches(item.subjecthtmlcontent, MatchArray.matchClozeTest);
                   foreach (Match mm in mc)
                   {
                       if (Regex.Matches(mm.Value, @"\d+").Count == 0)
                       {
                           item.subjecthtmlcontent = item.subjecthtmlcontent.Replace(mm.Value,string.Empty);
                       }
                   }
                   while (re.IsMatch(item.subjecthtmlcontent))
                   {
                       // The count argument 1 replaces only the first match per pass, so the
                       // numbering follows document order: three gaps become blanks 1, 2 and 3.
                       item.subjecthtmlcontent = re.Replace(item.subjecthtmlcontent, $"{{#blank#}}{i + 1}{{#/blank#}}", 1);
                       i++;
                   }
                   // Cloze and fill-in content has its p elements turned into div elements.
                   item.subjecthtmlcontent = item.subjecthtmlcontent.Replace("<p", "<div").Replace("</p>", "</div>");
               }
               if (item.题目类型 == code.mode.Subject.SubjecttypeEnum.填空题)
               {
                   item.subjecthtmlcontent = item.subjecthtmlcontent.Replace("<p", "<div").Replace("</p>", "</div>");
               }

               SubjectItem subitem = new SubjectItem();
               subitem.subjectkinds = item.subjecttextcontent;
               string content = ReplaceImgNbsp(item.subjecthtmlcontent);
               // Unwraps a pre element at the very start, so "<pre x>abc</pre>rest" becomes
               // "abcrest".
               content = Regex.Replace(content, @"^<pre[^>]*>([\s\S]+?)</pre>(.*)", "$1$2", RegexOptions.IgnoreCase);
               subitem.subjecthtmlcontent = content;
               List<string> attlist = new List<string>();
               attlist.AddRange(HtmlUtil.imgSrcForName(ref subitem.subjecthtmlcontent, this.uploadimgsdic));
               subitem.subjecttextcontent = item.subjecttextcontent;
               subitem.questionthinking = SubjectTool.ReplaceHTML(item.questionthinking, false);
               subitem.score = item.分值;
               subitem.sequence = item.套卷序号;
               // Type and objective flag are sent as the GetHashCode of their values.
               // SubjectTypeMarkAndCreateOption compares the type in the same way, so both sides
               // must stay in step.
               subitem.isobjective = item.客观题.GetHashCode();
               subitem.subjecttype = item.题目类型.GetHashCode().ToString();
               if (item.answer != null && item.answer.subjecthtmlanswer!=null)
               {
                   item.answer.subjecthtmlanswer = ReplaceImgNbsp(item.answer.subjecthtmlanswer);
                   subitem.answerhtmlcontent = item.answer.subjecthtmlanswer;

                   attlist.AddRange(HtmlUtil.imgSrcForName(ref subitem.answerhtmlcontent, this.uploadimgsdic));
                   subitem.answertextcontent = item.answer.subjecttextanswer;
                   // For single choice, multiple choice and true/false, the uploaded answer is the
                   // trimmed plain text, such as "AC", instead of the HTML answer.
                   if (subitem.subjecttype.Equals(code.mode.Subject.SubjecttypeEnum.单选题.GetHashCode().ToString()) ||
                       subitem.subjecttype.Equals(code.mode.Subject.SubjecttypeEnum.多选题.GetHashCode().ToString())||
                       subitem.subjecttype.Equals(code.mode.Subject.SubjecttypeEnum.判断题.GetHashCode().ToString()))
                   {
                       subitem.answerhtmlcontent = item.answer.subjecttextanswer.Trim();
                   }
               }
               if (!string.IsNullOrEmpty(item.questionthinking))
               {
                   subitem.questionthinking = ReplaceImgNbsp(item.questionthinking);
                   attlist.AddRange(HtmlUtil.imgSrcForName(ref subitem.questionthinking, this.uploadimgsdic));
               }
               attlist.AddRange(HtmlUtil.Mp3SrcForName(ref subitem.subjecthtmlcontent, this.uploadimgsdic));
               subitem.img = attlist.ToArray();
               // Builds the answers list from the content and answer text, according to the type.
               SubjectTypeMarkAndCreateOption(ref subitem, item.题目类型.GetHashCode());
               subjectItem.subSubjectItemList.Add(subitem);
               if (item.ListChild.Count > 0)
               {
                    // Recurses with the new item as parent, so grandchildren go into this item's
                    // subSubjectItemList.
                    this.createSubjectItem(item, ref subitem);
               }
           }
        }

        /// <summary>
        /// Joins a CRLF inside an img tag into a space, repeating until a pass changes nothing, so
        /// "&lt;img src=a\r\nalt=b&gt;" becomes "&lt;img src=a alt=b&gt;". Tags with several breaks
        /// need several passes.
        /// </summary>
        private static string ReplaceImgNbsp(string html)
        {
            string oldStr;
            do
            {
                oldStr = html;
                html = Regex.Replace(html, @"<img([^>]+?)\r\n(.+?)>", "<img$1 $2>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            }
            while (oldStr != html);
            return html;
        }


        /// <summary>
        /// Builds the answers list of an upload item. Single and multiple choice: after option
        /// marking, the content is split on MatchArray.Select_Option; part 0 becomes the stem, and
        /// each later part i becomes option i, flagged through SelectAnswerPair. Fill-in: blanks
        /// are numbered, and one answer is added per "|"-separated part. True/false: one answer,
        /// "1" or "0". Any other type: the HTML answer as a single answer.
        /// </summary>
        private void SubjectTypeMarkAndCreateOption(ref SubjectItem subjectitem, int subjecttype)
        {
            if (subjecttype == Subject.SubjecttypeEnum.单选题.GetHashCode() || subjecttype == Subject.SubjecttypeEnum.多选题.GetHashCode())
            {
                subjectitem.subjecthtmlcontent = HtmlUtil.selectSubjectOptionMarkUpload(subjectitem.subjecthtmlcontent);
                string strContext = subjectitem.subjecthtmlcontent;
                bool isanswer = false;
                string[] li = Regex.Split(strContext, MatchArray.Select_Option, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                for (int i = 0; i < li.Length; i++)
                {
                    if (i == 0)
                    {
                        subjectitem.subjecthtmlcontent = SubjectTool.ReplaceHTML(li[i],true);
                    }
                    else
                    {
                        isanswer = false;
                        isanswer = SelectAnswerPair(subjectitem, i, isanswer);
                        string html = SubjectTool.ReplaceHTML(li[i], true);
                        code.mode.Answer answer = new code.mode.Answer(html, isanswer, i);
                        subjectitem.answers.Add(answer);
                    }

                }
            }
            else
            {
                if (subjecttype == Subject.SubjecttypeEnum.填空题.GetHashCode())
                {
                    subjectitem.subjecthtmlcontent = HtmlUtil.spacePlaceMarkUpLoad(subjectitem.subjecthtmlcontent);
                    // Each Space_Num match is replaced in turn with {#blank#}n{#/blank#}, and i
                    // ends as the number of blanks.
                    Regex re = new Regex(MatchArray.Space_Num);
                    int i = 0;
                    while (re.IsMatch(subjectitem.subjecthtmlcontent))
                    {
                        subjectitem.subjecthtmlcontent = re.Replace(subjectitem.subjecthtmlcontent, $"{{#blank#}}{i + 1}{{#/blank#}}", 1);
                        i++;
                    }

                    int blankIndex = 0;
                    // With 3 blanks and the answer "x|y", answers x and y get indexes 1 and 2, and
                    // the padding loop below adds an empty answer 3. Extra answer parts beyond the
                    // blank count are kept as well.
                    string[] strs = subjectitem.answerhtmlcontent.Split('|');
                    foreach (string str in strs)
                    {
                        blankIndex++;
                        code.mode.Answer answer = new code.mode.Answer(SubjectTool.ReplaceHTML(str,true), true, blankIndex);
                        subjectitem.answers.Add(answer);

                    }
                    while (blankIndex < i)
                    {
                        blankIndex++;
                        code.mode.Answer answer = new code.mode.Answer("", true, blankIndex);
                        subjectitem.answers.Add(answer);
                    }

                }
                else if (subjecttype == Subject.SubjecttypeEnum.判断题.GetHashCode())
                {
                    string anstr = "0";
                    // The answer counts as "1" when the text contains either of the two words
                    // checked here; otherwise it is "0".
                    if (subjectitem.answertextcontent.IndexOf("正确") >= 0 || subjectitem.answertextcontent.IndexOf("对") >= 0)
                    {
                        anstr = "1";
                    }

                    code.mode.Answer answer = new code.mode.Answer(anstr, true, 1);
                    subjectitem.answers.Add(answer);
                }
                else
                {
                    code.mode.Answer answer = new code.mode.Answer(subjectitem.answerhtmlcontent, true, 1);
                    subjectitem.answers.Add(answer);
                }
            }
        }


        /// <summary>
        /// Option i, counted from 1, is correct when the text answer contains the i-th letter from
        /// A to I, in either case. For "AC", options 1 and 3 are correct. Positions past 9, or a
        /// null text answer, return isanswer unchanged, which is false as called here.
        /// </summary>
        private static bool SelectAnswerPair(SubjectItem subjectitem, int i, bool isanswer)
        {
            if (subjectitem.answertextcontent != null)
            {
                switch (i)
                {
                    case 1:
                        {
                            if (subjectitem.answertextcontent.Contains("A") || subjectitem.answertextcontent.Contains("a"))
                            {
                                isanswer = true;
                            }

                            break;
                        }
                    case 2:
                        {
                            if (subjectitem.answertextcontent.Contains("B") || subjectitem.answertextcontent.Contains("b"))
                            {
                                isanswer = true;
                            }

                            break;
                        }
                    case 3:
                        {
                            if (subjectitem.answertextcontent.Contains("C") || subjectitem.answertextcontent.Contains("c"))
                            {
                                isanswer = true;
                            }

                            break;
                        }
                    case 4:
                        {
                            if (subjectitem.answertextcontent.Contains("D") || subjectitem.answertextcontent.Contains("d"))
                            {
                                isanswer = true;
                            }

                            break;
                        }
                    case 5:
                        {
                            if (subjectitem.answertextcontent.Contains("E") || subjectitem.answertextcontent.Contains("e"))
                            {
                                isanswer = true;
                            }

                            break;
                        }
                    case 6:
                        {
                            if (subjectitem.answertextcontent.Contains("F") || subjectitem.answertextcontent.Contains("f"))
                            {
                                isanswer = true;
                            }

                            break;
                        }
                    case 7:
                        {
                            if (subjectitem.answertextcontent.Contains("G") || subjectitem.answertextcontent.Contains("g"))
                            {
                                isanswer = true;
                            }

                            break;
                        }
                    case 8:
                        {
                            if (subjectitem.answertextcontent.Contains("H") || subjectitem.answertextcontent.Contains("h"))
                            {
                                isanswer = true;
                            }

                            break;
                        }
                    case 9:
                        {
                            if (!subjectitem.answertextcontent.Contains("I") && !subjectitem.answertextcontent.Contains("i"))
                            {
                                break;
                            }

                            isanswer = true;
                            break;
                        }
                }
            }
            return isanswer;
        }


		/// <summary>
		/// Builds a Paper with one SubjectItem per top-level subject, its children filled by
		/// createSubjectItem, and copies the paper metadata into it. It then writes the XML backup
		/// and, unless onlyZip is set, posts the paper. Exceptions, including a XuekDuan that is
		/// not a number, are logged and reported as a failed upload.
		/// </summary>
		private void zipFileAndUpload(bool onlyZip)
		{
			try
			{
                Paper paper = new Paper();
				for (int i = 0; i < this.listSubject.Count; i++)
				{
					SubjectItem subjectitem = new SubjectItem();
					this.createSubjectItem(this.listSubject[i], ref subjectitem);
                    // The big subject gets its text from ReplaceHTMLBigSub and its HTML from
                    // ReplaceHTML, both applied to the same source content.
                    subjectitem.subjecttextcontent = SubjectTool.ReplaceHTMLBigSub(this.listSubject[i].subjecthtmlcontent,true);
                    subjectitem.subjecthtmlcontent = SubjectTool.ReplaceHTML(this.listSubject[i].subjecthtmlcontent, true);
                    paper.bigSubject.Add(subjectitem);
				}

				// Only the first big subject is checked: if it has no sub-items, nothing is
				// serialized or posted.
				if (paper.bigSubject.Count > 0 && paper.bigSubject[0].subSubjectItemList.Count == 0)
				{
					MessageBox.Show("文件未被识别或第一个大题没有试题。", "提示");
					return;
				}
				paper.examclipid = this.testpaper.ExamClipId;
				paper.xueke = this.testpaper.XueKe;
				paper.xueduan =Convert.ToInt32( this.testpaper.XuekDuan);
				paper.tag = this.testpaper.Tag;
				paper.papername = this.testpaper.PaperName;
				// Kept on the form after serialization, whether or not the post follows.
				this.gPaper = paper;
				string paperXml = PaperSerializerXml(paper);
				if (!onlyZip)
				{
					this.PostPaper(paperXml);
				}
			}
			catch (Exception ex)
			{
				this.log.Error("-------------------------------压缩并上传拆分后的题目-------------------------------");
				this.log.Error("方法名：zipFileAndUpload，时间：" + DateTime.Now.ToString());
				this.log.Error(ex.Message);
				MessageBox.Show("上传失败,请重新上传!", "错误");
			}
		}
        /// <summary>
        /// Posts the serialized paper with the credentials from LoginConfig.xml. If either token is
        /// empty, the login form is shown, and cancelling ends the upload. Otherwise the file is
        /// read again before the token nodes are taken. A reply with ret "1" shows the server
        /// message; any other value counts as success and opens UploadSuccess with the new exam id.
        /// </summary>
        private void PostPaper(string paper)
        {
            XmlDocument config = new XmlDocument();
            config.Load(Application.StartupPath + "/LoginConfig.xml");
            XmlNode access_token = config.SelectSingleNode("//access_token");
            XmlNode refresh_token = config.SelectSingleNode("//refresh_token");
            if (string.IsNullOrEmpty(access_token.InnerText) || string.IsNullOrEmpty(refresh_token.InnerText))
            {
                LoginForm frm = new LoginForm();
                DialogResult dr = frm.ShowDialog();
                frm.Dispose();
                if (dr.Equals(DialogResult.Cancel))
                {
                    return;
                }
                config.Load(Application.StartupPath + "/LoginConfig.xml");
                access_token = config.SelectSingleNode("//access_token");
                refresh_token = config.SelectSingleNode("//refresh_token");
            }
            XmlNode address = config.SelectSingleNode("//address");
            XmlNode account = config.SelectSingleNode("//account");
            XmlNode password = config.SelectSingleNode("//password");
            XmlNode token_type = config.SelectSingleNode("//token_type");
            XmlNode openid = config.SelectSingleNode("//openid");
            XmlNode urlNode = config.SelectSingleNode("//postpaper");
            HttpHelper http = new HttpHelper();
            NameValueCollection value = new NameValueCollection();
            value.Add("access_token", access_token.InnerText);
            value.Add("refresh_token", refresh_token.InnerText);
            value.Add("token_type", token_type.InnerText);
            value.Add("openid", openid.InnerText);
            value.Add("userid", account.InnerText);
            value.Add("client_id", "YOUR_CLIENT_ID");
            value.Add("clientip", "127.0.0.1");
            value.Add("oauth_version", "2.a");
            // The XML is URL-encoded as UTF-8 before it is added to the form values.
            value.Add("paper", HttpUtility.UrlEncode(paper, Encoding.UTF8));
            string result = http.postHttpRequest(urlNode.InnerText, value);
            using (MemoryStream s = new MemoryStream(Encoding.UTF8.GetBytes(result)))
            {
                DataContractJsonSerializer json = new DataContractJsonSerializer(typeof(UploadImgResp));
                UploadImgResp row = (UploadImgResp)json.ReadObject(s);
                if (row.ret.Equals("1"))
                {
                    MessageBox.Show(row.msg, "提示");
                }
                else
                {
                    // Progress reaches 100 only on this path; on failure the progress box stays
                    // until the caller hides it.
                    this.progressBar.Value = 100;
                    this.groupBox1.Visible = false;
                    UploadSuccess successForm = new UploadSuccess();
                    successForm.ExamId = row.data.examId;
                    successForm.ShowDialog();
                    successForm.Dispose();
                }
            }

        }
		/// <summary>
		/// Serializes the paper with XmlSerializer and keeps the text in gXmlStr. It saves a copy
		/// to paperbak\&lt;papername&gt;.xml, creating the folder if needed and deleting any older
		/// file of that name first. The copy goes through XmlDocument, so the saved file is
		/// reformatted; the returned string is the serializer's own output.
		/// </summary>
		private static string PaperSerializerXml(Paper paper)
		{
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(Paper));
			StringWriter stringWriter = new StringWriter();
			xmlSerializer.Serialize(stringWriter, paper);
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.LoadXml(stringWriter.ToString());
			MainForm.gXmlStr = stringWriter.ToString();
			MainForm.gXmlPath = Application.StartupPath +"\\paperbak\\"+ paper.papername + ".xml";
            if (!Directory.Exists(Application.StartupPath+"\\paperbak\\"))
            {
                Directory.CreateDirectory(Application.StartupPath + "\\paperbak\\");
            }
			if (File.Exists(MainForm.gXmlPath))
			{
				File.Delete(MainForm.gXmlPath);
			}
			xmlDocument.Save(MainForm.gXmlPath);
			return stringWriter.ToString();
		}

        /// <summary>
        /// Walks all three levels with the same test as ShowSubjectError. The first failing subject
        /// opens the report, with isUpload passed on, and returns false. When everything passes,
        /// the result comes from ShowPaperInfo, which handles login and paper info.
        /// </summary>
        public bool CheckPaper(bool isUpload)
        {
            if (!ChkDocExist())
            {
                return false;
            }
            foreach (Subject subject in this.listSubject)
            {
                Tuple<bool, string, int> checkSubjectTypeResult = SubjectTool.CheckSubjectType(subject, this.listSubject);
                if (checkSubjectTypeResult.Item1 || checkSubjectTypeResult.Item2 != "")
                {
                    showReport(isUpload);
                    return false;
                }
                foreach (Subject question in subject.ListChild)
                {
                    checkSubjectTypeResult = SubjectTool.CheckSubjectType(question, this.listSubject);
                    if (checkSubjectTypeResult.Item1 || checkSubjectTypeResult.Item2 != "")
                    {
                        showReport(isUpload);
                        return false;
                    }
                    foreach (Subject child in question.ListChild)
                    {
                        checkSubjectTypeResult = SubjectTool.CheckSubjectType(child, this.listSubject);
                        if (checkSubjectTypeResult.Item1 || checkSubjectTypeResult.Item2 != "")
                        {
                            showReport(isUpload);
                            return false;
                        }
                    }
                }
            }
            return ShowPaperInfo();
        }

        /// <summary>
        /// Same check as the overload above, but it ends without login or paper info and opens the
        /// report with isUpload false. The preview button uses it.
        /// </summary>
        public bool CheckPaper()
        {
            if (!ChkDocExist())
            {
                return false;
            }
            foreach (Subject subject in this.listSubject)
            {
                Tuple<bool, string, int> checkSubjectTypeResult = SubjectTool.CheckSubjectType(subject, this.listSubject);
                if (checkSubjectTypeResult.Item1 || checkSubjectTypeResult.Item2 != "")
                {
                    showReport(false);
                    return false;
                }
                foreach (Subject question in subject.ListChild)
                {
                    checkSubjectTypeResult = SubjectTool.CheckSubjectType(question, this.listSubject);
                    if (checkSubjectTypeResult.Item1 || checkSubjectTypeResult.Item2 != "")
                    {
                        showReport(false);
                        return false;
                    }
                    foreach (Subject child in question.ListChild)
                    {
                        checkSubjectTypeResult = SubjectTool.CheckSubjectType(child, this.listSubject);
                        if (checkSubjectTypeResult.Item1 || checkSubjectTypeResult.Item2 != "")
                        {
                            showReport(false);
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Asks for login when either token in LoginConfig.xml is empty, and returns false if login
        /// is cancelled. It then needs a completed paper info form, with the OK button labelled for
        /// confirming and uploading. PostPaper checks the tokens again before posting.
        /// </summary>
        public bool ShowPaperInfo()
        {
            XmlDocument config = new XmlDocument();
            config.Load(Application.StartupPath + "/LoginConfig.xml");
            XmlNode access_token = config.SelectSingleNode("//access_token");
            XmlNode refresh_token = config.SelectSingleNode("//refresh_token");
            if (string.IsNullOrEmpty(access_token.InnerText) || string.IsNullOrEmpty(refresh_token.InnerText))
            {
                LoginForm frm = new LoginForm();
                DialogResult dr = frm.ShowDialog();
                frm.Dispose();
                if (dr.Equals(DialogResult.Cancel))
                {
                    return false;
                }
            }
            if (!SetPaperInfo("确认并上传"))
            {
                return false;
            }
            return true;
        }
  
		/// <summary>
		/// Shows the analysis report for the current subjects, provided a document is open and
		/// subjects exist.
		/// </summary>
		private void buttonRepair_Click(object sender, EventArgs e)
		{
			if (ChkDocExist())
			{
				this.showReport();
			}
		}

		/// <summary>
		/// Keeps at most one report window: an open one is closed first. The new one is shown
		/// modelessly only when its ShowMsg accepts the subject list.
		/// </summary>
		private void showReport(bool isUpload=false)
		{
			if (this.report != null && !this.report.IsDisposed)
			{
				this.report.Close();
			}
			this.report = new Report(this);
			this.report.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			if (this.report.ShowMsg(this.listSubject,isUpload))
			{
				this.report.Show();
			}
		}

        /// <summary>
        /// Closing Word may fail if it is already gone; the error is only logged, so the form still
        /// closes.
        /// </summary>
        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                mainContent.WordBrowers.CloseWord();
            }
            catch (Exception exp)
            {
                this.log.Error("-------------------------------程序关闭-------------------------------");
                this.log.Error("时间：" + DateTime.Now.ToString());
                this.log.Error(exp.Message);
            }
        }
        #region fourButton
        private void btnOpen_Click(object sender, EventArgs e)
        {
            OpenWord();
        }
        /// <summary>
        /// Last JSON of listSubject written by ReloadSubject, which the preview window reads.
        /// </summary>
        public static string jsonValue = string.Empty;
        /// <summary>
        /// Re-identifies a single subject from the current Word selection, which must start exactly
        /// at a subject's rangestart. The copied HTML is cleaned, its numbering prefix is removed,
        /// and the answer is either extracted from the text or kept from the existing subject. The
        /// result is copied into the existing subject through SetSubject. Later subjects' start
        /// positions are then shifted to match the selection end, and the page is refreshed.
        /// </summary>
        private void btnOneIdentify_Click(object sender, EventArgs e)
        {
            if (!ChkDocExist()) return;

            int orderStart = mainContent.WordBrowers.document.Application.Selection.Range.Start;
            int orderEnd = mainContent.WordBrowers.document.Application.Selection.Range.End;
            // Matching is by exact start position, so a selection that starts even one character
            // off finds nothing.
            var currentItem = allListSubject.Find(x => x.rangestart == orderStart);
            if (currentItem == null)
            {
                MessageBox.Show("系统未匹配到题目，请您选择时，从题号开始");
                return;
            }
            Subject subject = new Subject();
            mainContent.WordBrowers.document.Application.Selection.Range.Copy();

            string html = ClipboardHelper.getClipboardHtml();
            HtmlUtil.HtmlPictureMove(ref html);
            html = this.GetReplaceHTML(html).Replace( "<u></u>","");
            if (html == "")
            {
                return;
            }
            bool isDelPre = false;
            // Prefix patterns are tried in order: big-subject prefixes, then subject prefixes,
            // then child-subject prefixes, stopping at the first match. A leading ^ is dropped
            // because the HTML starts with markup, not with the number.
            string[] subjectPreArr = MatchArray.BigSubjectPre;
            foreach (string item in subjectPreArr)
            {
                string preStr = item;
                if (preStr.IndexOf("^")==0)
                {
                    preStr = preStr.Substring(1);
                }
                Match mTitle = Regex.Match(html, preStr);
                if (mTitle.Success)
                {
                    // The first occurrence of the matched "pre" group is cut out. If pre is "3."
                    // in "<p>3. Text", the result is "<p> Text".
                    html = html.Substring(0, html.IndexOf(mTitle.Groups["pre"].Value)) + html.Substring(html.IndexOf(mTitle.Groups["pre"].Value)+ mTitle.Groups["pre"].Value.Length);
                    isDelPre = true;
                    break;
                }
            }
            if (!isDelPre)
            {
                subjectPreArr = MatchArray.SubjectPreStructure.subjectPre;
                foreach (string item in subjectPreArr)
                {
                    string preStr = item;
                    if (preStr.IndexOf("^") == 0)
                    {
                        preStr = preStr.Substring(1);
                    }
                    Match mTitle = Regex.Match(html, preStr);
                    if (mTitle.Success)
                    {
                        html = html.Substring(0, html.IndexOf(mTitle.Groups["pre"].Value)) + html.Substring(html.IndexOf(mTitle.Groups["pre"].Value) + mTitle.Groups["pre"].Value.Length);
                        isDelPre = true;
                        break;
                    }
                }
            }
            if (!isDelPre)
            {
                subjectPreArr = MatchArray.SubjectPreStructure.childsubjectStructure.subjectPre;
                foreach (string item in subjectPreArr)
                {
                    string preStr = item;
                    if (preStr.IndexOf("^") == 0)
                    {
                        preStr = preStr.Substring(1);
                    }
                    Match mTitle = Regex.Match(html, preStr);
                    if (mTitle.Success)
                    {
                        html = html.Substring(0, html.IndexOf(mTitle.Groups["pre"].Value)) + html.Substring(html.IndexOf(mTitle.Groups["pre"].Value) + mTitle.Groups["pre"].Value.Length);
                        break;
                    }
                }
            }
            subject.answer = new AnswerContent();
            subject.answer.selectType = currentItem.answer.selectType;
            subject.subjecthtmlcontent = html;
            // Both the full-width and the ASCII colon after the answer label are recognised;
            // without either, the existing answer is kept.
            if (html.IndexOf("答案：")==-1 && html.IndexOf("答案:") == -1)
            {
                subject.answer.subjecthtmlanswer = currentItem.answer.subjecthtmlanswer;
                subject.answer.subjecttextanswer = currentItem.answer.subjecttextanswer;
            }
            else
            {
                SubjectTool.GetAnswer(subject);
            }
            subject.subjecttextcontent = SubjectTool.NoHTML(subject.subjecthtmlcontent);
            subject.分值 = currentItem.分值;
            subject.Index = currentItem.Index;
            subject.套卷序号 = currentItem.套卷序号;
            subject.Id = currentItem.Id;
            // Children are taken over as they are, because re-identification covers only this
            // subject's own text.
            subject.ListChild = currentItem.ListChild;
            SubjectTool.SetSubjectType(subject);
            SetSubject(currentItem, subject);
            Subject subjectNext = allListSubject.Find(x => x.rangestart > currentItem.rangestart);
            if (subjectNext != null)
            {
                // Treats the selection end as the new start of the following subject. With a
                // selection of 100..250 and a next start of 260, the shift is -10, and every later
                // start moves by -10.
                int shift= orderEnd - subjectNext.rangestart;
                allListSubject.Where(x => x.rangestart > currentItem.rangestart).ToList().ForEach(x =>
                   {
                       x.rangestart = x.rangestart + shift;
                   });
            }
            this.ReloadSubject();
            MessageBox.Show("识别成功", "提示");
        }
        /// <summary>
        /// Inserts an audio link at the cursor. A cursor at position 0 is rejected. After the
        /// TxtToMp3 dialog closes, a non-empty fileName is inserted as text at the cursor, and a
        /// hyperlink to that file is laid over it.
        /// </summary>
        private void InsertMP3_Click(object sender, EventArgs e)
        {
            if (!ChkDocExist()) return;

            object missing = Missing.Value;
            object pg_start = mainContent.WordBrowers.document.Application.Selection.Range.Start;
            if (Convert.ToInt32(pg_start) == 0)
            {
                MessageBox.Show("请先把鼠标光标定位到需要插入音频的位置！", "提示");
                return;
            }
            object pg_end = pg_start;
            // A collapsed range at the cursor; InsertAfter later extends it to cover the inserted
            // file name, so the hyperlink spans exactly that text.
            Range range = mainContent.WordBrowers.document.Range(pg_start, pg_end);

            Form frm = new TxtToMp3();
            frm.StartPosition = FormStartPosition.CenterParent;
            frm.ShowDialog();
            frm.Dispose();

            if (!string.IsNullOrEmpty(fileName))
            {
                range.InsertAfter(Path.GetFileName(fileName));
                mainContent.WordBrowers.document.Hyperlinks.Add(range, fileName, ref missing, ref missing, ref missing, ref missing);
            }

        }
        /// <summary>
        /// Opens html/preview.html in Internet Explorer when the paper passes CheckPaper();
        /// IE_DocumentComplete then hands it the subject list.
        /// </summary>
        private void PreviewBtn_Click(object sender, EventArgs e)
        {
            if (!CheckPaper())
            {
                return;
            }
            object missing = Missing.Value;
            // Each click starts a new browser window and points IEClient at it, so the handler
            // reads the newest window's document.
            IEClient = new SHDocVw.InternetExplorer();
            IEClient.DocumentComplete += new DWebBrowserEvents2_DocumentCompleteEventHandler(IE_DocumentComplete);
            IEClient.Navigate(Application.StartupPath + "/html/preview.html", ref missing, ref missing, ref missing, ref missing);
        }
        /// <summary>
        /// Writes jsonValue into the preview page's JsonInput element and clicks it, so a click
        /// handler in the page runs with the value in place. The window is made visible only
        /// afterwards. Errors are logged and shown.
        /// </summary>
        private void IE_DocumentComplete(object pDisp, ref object URL)
        {
            try
            {
                HTMLDocument doc = (HTMLDocument)IEClient.Document;

                doc.getElementById("JsonInput").setAttribute("value", jsonValue);
                doc.getElementById("JsonInput").click();
                IEClient.Visible = true;
            }
            catch (Exception exp)
            {
                log.Error("-------------------------------文档加载后传JSON给html-------------------------------");
                log.Error("方法名：IE_DocumentComplete，时间：" + DateTime.Now.ToString());
                log.Error(exp.Message);
                MessageBox.Show(exp.Message);
            }
        }
        #endregion

        /// <summary>
        /// Shared guard for the toolbar actions: it needs an open document and a non-empty subject
        /// list, and tells the user which one is missing.
        /// </summary>
        private bool ChkDocExist()
        {
            if (mainContent.WordBrowers.document==null)
            {
                MessageBox.Show("请先在程序中打开word文件。", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }

            if (this.listSubject.Count == 0)
            {
                MessageBox.Show("当前word试卷未识别到试题！", "提示");
                return false;
            }
            return true;
        }

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the layout. A split container holds the Word host and the opening panel on the
		/// left and the web view with its title bar on the right. The toolbar buttons and labels
		/// sit above it. The progress box holding progressBar and lblMsg starts hidden. The timer
		/// ticks every second, the open dialog lists .doc and .docx files, and the control events
		/// are wired to the handlers above.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.splitContainerMain = new System.Windows.Forms.SplitContainer();
			this.panel1 = new System.Windows.Forms.Panel();
			this.labelOpen = new System.Windows.Forms.Label();
			this.buttonOpen = new System.Windows.Forms.Button();
			this.mainContent = new MainContent.MainContent();
			this.webBrowser = new System.Windows.Forms.WebBrowser();
			this.formTitleBarControlWeb = new TitleBarControl.FormTitleBarControl();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.menuStripMain = new System.Windows.Forms.MenuStrip();
			this.toolStripMenuItemFile = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemOpenWord = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemSet = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemLogin = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemPaperInfo = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemHelp = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemRefferce = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemUpdate = new System.Windows.Forms.ToolStripMenuItem();
			this.labelIdentify = new System.Windows.Forms.Label();
			this.labelConvert = new System.Windows.Forms.Label();
			this.labelRepair = new System.Windows.Forms.Label();
			this.labelUpload = new System.Windows.Forms.Label();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.buttonInstMP3 = new System.Windows.Forms.Button();
			this.btnOneIdentify = new System.Windows.Forms.Button();
			this.buttonUpload = new System.Windows.Forms.Button();
			this.buttonRepair = new System.Windows.Forms.Button();
			this.buttonCanvert = new System.Windows.Forms.Button();
			this.buttonIdentify = new System.Windows.Forms.Button();
			this.labelOpenFile = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.lblMsg = new System.Windows.Forms.Label();
			this.labelOneIdentify = new System.Windows.Forms.Label();
			this.labelInsertMP3 = new System.Windows.Forms.Label();
			this.btnOpen = new System.Windows.Forms.Button();
			this.PreviewBtn = new System.Windows.Forms.Button();
			this.labelPreview = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.splitContainerMain)).BeginInit();
			this.splitContainerMain.Panel1.SuspendLayout();
			this.splitContainerMain.Panel2.SuspendLayout();
			this.splitContainerMain.SuspendLayout();
			this.panel1.SuspendLayout();
			this.menuStripMain.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainerMain
			// 
			this.splitContainerMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.splitContainerMain.Location = new System.Drawing.Point(2, 112);
			this.splitContainerMain.Name = "splitContainerMain";
			this.splitContainerMain.Panel1.Controls.Add(this.panel1);
			this.splitContainerMain.Panel1.Controls.Add(this.mainContent);
			this.splitContainerMain.Panel2.Controls.Add(this.webBrowser);
			this.splitContainerMain.Panel2.Controls.Add(this.formTitleBarControlWeb);
			this.splitContainerMain.Size = new System.Drawing.Size(868, 334);
			this.splitContainerMain.SplitterDistance = 438;
			this.splitContainerMain.SplitterWidth = 3;
			this.splitContainerMain.TabIndex = 0;
			// 
			// panel1
			// 
			this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.panel1.BackColor = System.Drawing.Color.Transparent;
			this.panel1.Controls.Add(this.labelOpen);
			this.panel1.Controls.Add(this.buttonOpen);
			this.panel1.Location = new System.Drawing.Point(2, 20);
			this.panel1.Margin = new System.Windows.Forms.Padding(2);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(433, 311);
			this.panel1.TabIndex = 1;
			// 
			// labelOpen
			// 
			this.labelOpen.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.labelOpen.AutoSize = true;
			this.labelOpen.ForeColor = System.Drawing.SystemColors.MenuHighlight;
			this.labelOpen.Location = new System.Drawing.Point(197, 178);
			this.labelOpen.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.labelOpen.Name = "labelOpen";
			this.labelOpen.Size = new System.Drawing.Size(53, 12);
			this.labelOpen.TabIndex = 5;
			this.labelOpen.Text = "打开word";
			// 
			// buttonOpen
			// 
			this.buttonOpen.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.buttonOpen.Image = global::TorneBex.DJTool.Properties.Resources.open;
			this.buttonOpen.Location = new System.Drawing.Point(182, 90);
			this.buttonOpen.Margin = new System.Windows.Forms.Padding(2);
			this.buttonOpen.Name = "buttonOpen";
			this.buttonOpen.Size = new System.Drawing.Size(89, 82);
			this.buttonOpen.TabIndex = 4;
			this.buttonOpen.UseVisualStyleBackColor = true;
			this.buttonOpen.Click += new System.EventHandler(this.buttonOpen_Click);
			// 
			// mainContent
			// 
			this.mainContent.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainContent.Location = new System.Drawing.Point(0, 0);
			this.mainContent.Margin = new System.Windows.Forms.Padding(4);
			this.mainContent.Name = "mainContent";
			this.mainContent.Size = new System.Drawing.Size(438, 334);
			this.mainContent.TabIndex = 0;
			// 
			// webBrowser
			// 
			this.webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
			this.webBrowser.Location = new System.Drawing.Point(0, 20);
			this.webBrowser.Margin = new System.Windows.Forms.Padding(2);
			this.webBrowser.MinimumSize = new System.Drawing.Size(15, 16);
			this.webBrowser.Name = "webBrowser";
			this.webBrowser.Size = new System.Drawing.Size(427, 314);
			this.webBrowser.TabIndex = 0;
			this.webBrowser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.webBrowser_DocumentCompleted);
			// 
			// formTitleBarControlWeb
			// 
			this.formTitleBarControlWeb.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("formTitleBarControlWeb.BackgroundImage")));
			this.formTitleBarControlWeb.Dock = System.Windows.Forms.DockStyle.Top;
			this.formTitleBarControlWeb.Location = new System.Drawing.Point(0, 0);
			this.formTitleBarControlWeb.Margin = new System.Windows.Forms.Padding(4);
			this.formTitleBarControlWeb.Name = "formTitleBarControlWeb";
			this.formTitleBarControlWeb.Size = new System.Drawing.Size(427, 20);
			this.formTitleBarControlWeb.TabIndex = 1;
			this.formTitleBarControlWeb.Title = "识别内容";
			this.formTitleBarControlWeb.TitleBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
			this.formTitleBarControlWeb.TitleFont = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.formTitleBarControlWeb.TitleForeColor = System.Drawing.Color.White;
			this.toolTip1.SetToolTip(this.formTitleBarControlWeb, "展示识别后的内容，用户核对以及修改识别错误。");
			// 
			// progressBar
			// 
			this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.progressBar.Location = new System.Drawing.Point(0, 0);
			this.progressBar.Margin = new System.Windows.Forms.Padding(2);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(373, 27);
			this.progressBar.TabIndex = 6;
			// 
			// menuStripMain
			// 
			this.menuStripMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripMenuItemFile,
			this.toolStripMenuItemSet,
			this.toolStripMenuItemHelp});
			this.menuStripMain.Location = new System.Drawing.Point(2, 2);
			this.menuStripMain.Name = "menuStripMain";
			this.menuStripMain.Padding = new System.Windows.Forms.Padding(4, 2, 0, 2);
			this.menuStripMain.Size = new System.Drawing.Size(868, 24);
			this.menuStripMain.TabIndex = 1;
			this.menuStripMain.Text = "menuStrip1";
			// 
			// toolStripMenuItemFile
			// 
			this.toolStripMenuItemFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripMenuItemOpenWord});
			this.toolStripMenuItemFile.Name = "toolStripMenuItemFile";
			this.toolStripMenuItemFile.Size = new System.Drawing.Size(41, 20);
			this.toolStripMenuItemFile.Text = "文件";
			// 
			// toolStripMenuItemOpenWord
			// 
			this.toolStripMenuItemOpenWord.Name = "toolStripMenuItemOpenWord";
			this.toolStripMenuItemOpenWord.Size = new System.Drawing.Size(118, 22);
			this.toolStripMenuItemOpenWord.Text = "打开word";
			this.toolStripMenuItemOpenWord.Click += new System.EventHandler(this.buttonOpen_Click);
			// 
			// toolStripMenuItemSet
			// 
			this.toolStripMenuItemSet.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripMenuItemLogin,
			this.toolStripMenuItemPaperInfo});
			this.toolStripMenuItemSet.Name = "toolStripMenuItemSet";
			this.toolStripMenuItemSet.Size = new System.Drawing.Size(41, 20);
			this.toolStripMenuItemSet.Text = "设置";
			// 
			// toolStripMenuItemLogin
			// 
			this.toolStripMenuItemLogin.Name = "toolStripMenuItemLogin";
			this.toolStripMenuItemLogin.Size = new System.Drawing.Size(118, 22);
			this.toolStripMenuItemLogin.Text = "用户登录";
			this.toolStripMenuItemLogin.Click += new System.EventHandler(this.toolStripMenuItemLogin_Click);
			// 
			// toolStripMenuItemPaperInfo
			// 
			this.toolStripMenuItemPaperInfo.Name = "toolStripMenuItemPaperInfo";
			this.toolStripMenuItemPaperInfo.Size = new System.Drawing.Size(118, 22);
			this.toolStripMenuItemPaperInfo.Text = "试卷信息";
			this.toolStripMenuItemPaperInfo.Click += new System.EventHandler(this.toolStripMenuItemPaperInfo_Click);
			// 
			// toolStripMenuItemHelp
			// 
			this.toolStripMenuItemHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripMenuItemRefferce,
			this.toolStripMenuItemUpdate});
			this.toolStripMenuItemHelp.Name = "toolStripMenuItemHelp";
			this.toolStripMenuItemHelp.Size = new System.Drawing.Size(41, 20);
			this.toolStripMenuItemHelp.Text = "帮助";
			// 
			// toolStripMenuItemRefferce
			// 
			this.toolStripMenuItemRefferce.Name = "toolStripMenuItemRefferce";
			this.toolStripMenuItemRefferce.Size = new System.Drawing.Size(118, 22);
			this.toolStripMenuItemRefferce.Text = "使用手册";
			this.toolStripMenuItemRefferce.Click += new System.EventHandler(this.toolStripMenuItemRefferce_Click);
			// 
			// toolStripMenuItemUpdate
			// 
			this.toolStripMenuItemUpdate.Name = "toolStripMenuItemUpdate";
			this.toolStripMenuItemUpdate.Size = new System.Drawing.Size(118, 22);
			this.toolStripMenuItemUpdate.Text = "更新软件";
			this.toolStripMenuItemUpdate.Click += new System.EventHandler(this.toolStripMenuItemUpdate_Click);
			// 
			// labelIdentify
			// 
			this.labelIdentify.AutoSize = true;
			this.labelIdentify.ForeColor = System.Drawing.SystemColors.MenuHighlight;
			this.labelIdentify.Location = new System.Drawing.Point(103, 90);
			this.labelIdentify.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.labelIdentify.Name = "labelIdentify";
			this.labelIdentify.Size = new System.Drawing.Size(53, 12);
			this.labelIdentify.TabIndex = 3;
			this.labelIdentify.Text = "智能识别";
			// 
			// labelConvert
			// 
			this.labelConvert.AccessibleDescription = "";
			this.labelConvert.AutoSize = true;
			this.labelConvert.ForeColor = System.Drawing.SystemColors.MenuHighlight;
			this.labelConvert.Location = new System.Drawing.Point(283, 90);
			this.labelConvert.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.labelConvert.Name = "labelConvert";
			this.labelConvert.Size = new System.Drawing.Size(53, 12);
			this.labelConvert.TabIndex = 5;
			this.labelConvert.Text = "答案转换";
			// 
			// labelRepair
			// 
			this.labelRepair.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.labelRepair.AutoSize = true;
			this.labelRepair.ForeColor = System.Drawing.SystemColors.MenuHighlight;
			this.labelRepair.Location = new System.Drawing.Point(373, 90);
			this.labelRepair.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.labelRepair.Name = "labelRepair";
			this.labelRepair.Size = new System.Drawing.Size(53, 12);
			this.labelRepair.TabIndex = 7;
			this.labelRepair.Text = "分析报告";
			// 
			// labelUpload
			// 
			this.labelUpload.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.labelUpload.AutoSize = true;
			this.labelUpload.ForeColor = System.Drawing.SystemColors.MenuHighlight;
			this.labelUpload.Location = new System.Drawing.Point(645, 90);
			this.labelUpload.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.labelUpload.Name = "labelUpload";
			this.labelUpload.Size = new System.Drawing.Size(29, 12);
			this.labelUpload.TabIndex = 9;
			this.labelUpload.Text = "上传";
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.Filter = "word文件|*.doc;*.docx";
			// 
			// timer1
			// 
			this.timer1.Interval = 1000;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// buttonInstMP3
			// 
			this.buttonInstMP3.Image = global::TorneBex.DJTool.Properties.Resources.play;
			this.buttonInstMP3.Location = new System.Drawing.Point(458, 33);
			this.buttonInstMP3.Margin = new System.Windows.Forms.Padding(2);
			this.buttonInstMP3.Name = "buttonInstMP3";
			this.buttonInstMP3.Size = new System.Drawing.Size(51, 51);
			this.buttonInstMP3.TabIndex = 13;
			this.buttonInstMP3.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			this.toolTip1.SetToolTip(this.buttonInstMP3, "确认信息并转化为示例平台在线作业。");
			this.buttonInstMP3.UseVisualStyleBackColor = true;
			this.buttonInstMP3.Click += new System.EventHandler(this.InsertMP3_Click);
			// 
			// btnOneIdentify
			// 
			this.btnOneIdentify.Image = global::TorneBex.DJTool.Properties.Resources.one;
			this.btnOneIdentify.Location = new System.Drawing.Point(193, 33);
			this.btnOneIdentify.Margin = new System.Windows.Forms.Padding(2);
			this.btnOneIdentify.Name = "btnOneIdentify";
			this.btnOneIdentify.Size = new System.Drawing.Size(51, 51);
			this.btnOneIdentify.TabIndex = 11;
			this.btnOneIdentify.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			this.toolTip1.SetToolTip(this.btnOneIdentify, "选中单个题目进行识别");
			this.btnOneIdentify.UseVisualStyleBackColor = true;
			this.btnOneIdentify.Click += new System.EventHandler(this.btnOneIdentify_Click);
			// 
			// buttonUpload
			// 
			this.buttonUpload.Image = global::TorneBex.DJTool.Properties.Resources.upload;
			this.buttonUpload.Location = new System.Drawing.Point(632, 33);
			this.buttonUpload.Margin = new System.Windows.Forms.Padding(2);
			this.buttonUpload.Name = "buttonUpload";
			this.buttonUpload.Size = new System.Drawing.Size(51, 51);
			this.buttonUpload.TabIndex = 8;
			this.buttonUpload.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			this.toolTip1.SetToolTip(this.buttonUpload, "确认信息并转化为示例平台在线作业。");
			this.buttonUpload.UseVisualStyleBackColor = true;
			this.buttonUpload.Click += new System.EventHandler(this.buttonUpload_Click);
			// 
			// buttonRepair
			// 
			this.buttonRepair.Image = global::TorneBex.DJTool.Properties.Resources.repairly;
			this.buttonRepair.Location = new System.Drawing.Point(373, 33);
			this.buttonRepair.Margin = new System.Windows.Forms.Padding(2);
			this.buttonRepair.Name = "buttonRepair";
			this.buttonRepair.Size = new System.Drawing.Size(51, 51);
			this.buttonRepair.TabIndex = 6;
			this.buttonRepair.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			this.toolTip1.SetToolTip(this.buttonRepair, "展示错误列表，并给出修改建议。");
			this.buttonRepair.UseVisualStyleBackColor = true;
			this.buttonRepair.Click += new System.EventHandler(this.buttonRepair_Click);
			// 
			// buttonCanvert
			// 
			this.buttonCanvert.Image = global::TorneBex.DJTool.Properties.Resources.canvert;
			this.buttonCanvert.Location = new System.Drawing.Point(283, 33);
			this.buttonCanvert.Margin = new System.Windows.Forms.Padding(2);
			this.buttonCanvert.Name = "buttonCanvert";
			this.buttonCanvert.Size = new System.Drawing.Size(51, 51);
			this.buttonCanvert.TabIndex = 4;
			this.buttonCanvert.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			this.toolTip1.SetToolTip(this.buttonCanvert, "将表格形式的答案转换为便于识别的列表形式");
			this.buttonCanvert.UseVisualStyleBackColor = true;
			this.buttonCanvert.Click += new System.EventHandler(this.buttonConvert_Click);
			// 
			// buttonIdentify
			// 
			this.buttonIdentify.Image = global::TorneBex.DJTool.Properties.Resources.identify;
			this.buttonIdentify.Location = new System.Drawing.Point(103, 33);
			this.buttonIdentify.Margin = new System.Windows.Forms.Padding(2);
			this.buttonIdentify.Name = "buttonIdentify";
			this.buttonIdentify.Size = new System.Drawing.Size(51, 51);
			this.buttonIdentify.TabIndex = 2;
			this.buttonIdentify.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			this.toolTip1.SetToolTip(this.buttonIdentify, "打开文档时会自动识别，如果在导入内容区修改了内容，可以手动点击此按钮。");
			this.buttonIdentify.UseVisualStyleBackColor = true;
			this.buttonIdentify.Click += new System.EventHandler(this.buttonIdentify_Click);
			// 
			// labelOpenFile
			// 
			this.labelOpenFile.AutoSize = true;
			this.labelOpenFile.ForeColor = System.Drawing.SystemColors.MenuHighlight;
			this.labelOpenFile.Location = new System.Drawing.Point(11, 90);
			this.labelOpenFile.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.labelOpenFile.Name = "labelOpenFile";
			this.labelOpenFile.Size = new System.Drawing.Size(53, 12);
			this.labelOpenFile.TabIndex = 6;
			this.labelOpenFile.Text = "打开word";
			// 
			// groupBox1
			// 
			this.groupBox1.BackColor = System.Drawing.Color.Gainsboro;
			this.groupBox1.Controls.Add(this.lblMsg);
			this.groupBox1.Controls.Add(this.progressBar);
			this.groupBox1.Location = new System.Drawing.Point(186, 139);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(373, 27);
			this.groupBox1.TabIndex = 6;
			this.groupBox1.TabStop = false;
			this.groupBox1.Visible = false;
			// 
			// lblMsg
			// 
			this.lblMsg.AutoSize = true;
			this.lblMsg.BackColor = System.Drawing.Color.WhiteSmoke;
			this.lblMsg.ForeColor = System.Drawing.Color.Red;
			this.lblMsg.Location = new System.Drawing.Point(89, 27);
			this.lblMsg.Name = "lblMsg";
			this.lblMsg.Size = new System.Drawing.Size(113, 12);
			this.lblMsg.TabIndex = 4;
			this.lblMsg.Text = "系统正在加载中。。";
			// 
			// labelOneIdentify
			// 
			this.labelOneIdentify.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.labelOneIdentify.AutoSize = true;
			this.labelOneIdentify.ForeColor = System.Drawing.SystemColors.MenuHighlight;
			this.labelOneIdentify.Location = new System.Drawing.Point(193, 90);
			this.labelOneIdentify.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.labelOneIdentify.Name = "labelOneIdentify";
			this.labelOneIdentify.Size = new System.Drawing.Size(53, 12);
			this.labelOneIdentify.TabIndex = 12;
			this.labelOneIdentify.Text = "单题识别";
			// 
			// labelInsertMP3
			// 
			this.labelInsertMP3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.labelInsertMP3.AutoSize = true;
			this.labelInsertMP3.ForeColor = System.Drawing.SystemColors.MenuHighlight;
			this.labelInsertMP3.Location = new System.Drawing.Point(456, 90);
			this.labelInsertMP3.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.labelInsertMP3.Name = "labelInsertMP3";
			this.labelInsertMP3.Size = new System.Drawing.Size(53, 12);
			this.labelInsertMP3.TabIndex = 14;
			this.labelInsertMP3.Text = "插入音频";
			// 
			// btnOpen
			// 
			this.btnOpen.Image = global::TorneBex.DJTool.Properties.Resources.open;
			this.btnOpen.Location = new System.Drawing.Point(13, 33);
			this.btnOpen.Margin = new System.Windows.Forms.Padding(2);
			this.btnOpen.Name = "btnOpen";
			this.btnOpen.Size = new System.Drawing.Size(51, 51);
			this.btnOpen.TabIndex = 10;
			this.btnOpen.UseVisualStyleBackColor = true;
			this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);
			// 
			// PreviewBtn
			// 
			this.PreviewBtn.Image = global::TorneBex.DJTool.Properties.Resources.identify;
			this.PreviewBtn.Location = new System.Drawing.Point(545, 33);
			this.PreviewBtn.Name = "PreviewBtn";
			this.PreviewBtn.Size = new System.Drawing.Size(51, 51);
			this.PreviewBtn.TabIndex = 15;
			this.PreviewBtn.UseVisualStyleBackColor = true;
			this.PreviewBtn.Click += new System.EventHandler(this.PreviewBtn_Click);
			// 
			// labelPreview
			// 
			this.labelPreview.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.labelPreview.AutoSize = true;
			this.labelPreview.ForeColor = System.Drawing.SystemColors.MenuHighlight;
			this.labelPreview.Location = new System.Drawing.Point(556, 90);
			this.labelPreview.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.labelPreview.Name = "labelPreview";
			this.labelPreview.Size = new System.Drawing.Size(29, 12);
			this.labelPreview.TabIndex = 16;
			this.labelPreview.Text = "预览";
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(872, 448);
			this.Controls.Add(this.labelPreview);
			this.Controls.Add(this.PreviewBtn);
			this.Controls.Add(this.labelInsertMP3);
			this.Controls.Add(this.buttonInstMP3);
			this.Controls.Add(this.labelOneIdentify);
			this.Controls.Add(this.btnOneIdentify);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.labelOpenFile);
			this.Controls.Add(this.btnOpen);
			this.Controls.Add(this.labelUpload);
			this.Controls.Add(this.buttonUpload);
			this.Controls.Add(this.labelRepair);
			this.Controls.Add(this.buttonRepair);
			this.Controls.Add(this.labelConvert);
			this.Controls.Add(this.buttonCanvert);
			this.Controls.Add(this.labelIdentify);
			this.Controls.Add(this.buttonIdentify);
			this.Controls.Add(this.splitContainerMain);
			this.Controls.Add(this.menuStripMain);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Margin = new System.Windows.Forms.Padding(2);
			this.Name = "MainForm";
			this.Padding = new System.Windows.Forms.Padding(2);
			this.Text = "导卷工具";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.splitContainerMain.Panel1.ResumeLayout(false);
			this.splitContainerMain.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainerMain)).EndInit();
			this.splitContainerMain.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.menuStripMain.ResumeLayout(false);
			this.menuStripMain.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

    }
}
