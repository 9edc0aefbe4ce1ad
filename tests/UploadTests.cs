/*
 * Checks login, the paper-info dialog and upload against the test server. Upload is the shared
 * path: it answers LoginForm with the test account, fills PaperInfoForm and reads the exam id from
 * UploadSuccess. It then opens a two-question paper and clicks the upload button, and tests read
 * what the server stored under Server.Data. Login results are checked in LoginConfig.xml beside
 * the program and in static fields of PaperInfoForm, which carry the clip list between steps.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using TorneBex.DJTool.forms;
using Xunit;

namespace Tests
{
    public class UploadTests : AppTest
    {
        public UploadTests(ServerFixture server) : base(server) { }

        private static string Config(string node)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Application.StartupPath + "/LoginConfig.xml");
            // Returns the text of the first element with that name anywhere in the file; a missing
            // node makes InnerText throw a NullReferenceException.
            return doc.SelectSingleNode("//" + node).InnerText;
        }

        [Fact]
        public void Login_RefusesEmptyAndWrongPasswordsThenSavesTheTokensAndLoadsTheClips()
        {
            bool openAfterEmpty = false, openAfterWrong = false;
            OnDialog = form => form is LoginForm && Later(form, () =>
            {
                // Empty and wrong passwords must each leave the form open, so visibility is
                // captured after each attempt before the right password is tried.
                Login(form, "teacher", "");
                openAfterEmpty = form.Visible;
                Login(form, "teacher", "wrong");
                openAfterWrong = form.Visible;
                Login(form, "teacher", "123456");
            });

            Click("toolStripMenuItemLogin_Click");

            // Exactly these two messages appear; the correct password adds none.
            Assert.Equal(new[] { "账号或密码不能为空，请重新输入", "账号或密码错误" }, Messages);
            Assert.True(openAfterEmpty && openAfterWrong);
            Assert.Equal(32, Config("access_token").Length);
            Assert.Equal("teacher", Config("account"));
            // A successful login also fills the static clip-list text and user id.
            Assert.Contains("期中试卷", PaperInfoForm.static_postpaperrequest);
            Assert.Equal("teacher", PaperInfoForm.static_userid);
        }

        [Fact]
        public void PaperInfo_AsksForLoginAndOffersTheUsersClips()
        {
            string[] clips = null, stages = null;
            OnDialog = form =>
            {
                if (form is LoginForm) return Later(form, () => Login(form, "teacher", "123456"));
                if (!(form is PaperInfoForm)) return false;
                // Item texts are read through GetItemText, so they are what each combo box
                // displays.
                clips = ((ComboBox)Find(form, "comboBoxClip")).Items.Cast<object>().Select(x => ((ComboBox)Find(form, "comboBoxClip")).GetItemText(x)).ToArray();
                stages = ((ComboBox)Find(form, "comboBoxXueDuan")).Items.Cast<object>().Select(x => ((ComboBox)Find(form, "comboBoxXueDuan")).GetItemText(x)).ToArray();
                // Cancelling leaves the dialog without uploading anything.
                return Later(form, () => form.DialogResult = DialogResult.Cancel);
            };

            Click("toolStripMenuItemPaperInfo_Click");

            Assert.Equal(new[] { "期中试卷", "期末试卷" }, clips);
            Assert.Equal(new[] { "小学", "初中", "高中" }, stages);
        }

        [Fact]
        public void PaperInfo_WithTheLoginCancelled_IsNotShown()
        {
            bool shown = false;
            OnDialog = form =>
            {
                // Records whether PaperInfoForm ever appears; cancelling the login must prevent it
                // and leave the clip request empty.
                shown |= form is PaperInfoForm;
                return form is LoginForm && Later(form, () => ((Button)Find(form, "buttonCancel")).PerformClick());
            };

            Click("toolStripMenuItemPaperInfo_Click");

            Assert.False(shown);
            Assert.Equal("", PaperInfoForm.static_postpaperrequest);
        }

        private string Upload(string paperName, System.Action edit = null)
        {
            string examId = null;
            OnDialog = form =>
            {
                if (form is LoginForm) return Later(form, () => Login(form, "teacher", "123456"));
                // The exam id is only known once UploadSuccess shows, so a failed upload returns
                // null.
                if (form is UploadSuccess) return Later(form, () => { examId = ((UploadSuccess)form).ExamId; form.DialogResult = DialogResult.OK; });
                return form is PaperInfoForm && Later(form, () =>
                {
                    // Index 1 picks the second entry in each box; for clips that is 期末试卷, whose id
                    // in the clip list is 12, the value the stored paper must carry.
                    foreach (string box in new[] { "comboBoxXueDuan", "comboBoxXueKe", "comboBoxClip" }) ((ComboBox)Find(form, box)).SelectedIndex = 1;
                    Find(form, "textBoxPaperName").Text = paperName;
                    ((Button)Find(form, "buttonOK")).PerformClick();
                });
            };
            Open(Docx.Write("一、填空题", "IMG:1. Look: ____", "答案：a cat", "2. The sky is ____.", "答案：blue"));
            // edit runs after the paper is opened and recognised but before upload, so tests can
            // alter Subjects first.
            edit?.Invoke();
            Click("buttonUpload_Click");
            return examId;
        }

        [Fact]
        public void Upload_SendsTheImageAndPostsThePaperWithItsUrl()
        {
            string examId = Upload("期中英语");

            Assert.NotNull(examId);
            string paper = File.ReadAllText(Path.Combine(Server.Data, "papers", examId + ".xml"));
            Assert.Contains("<papername>期中英语</papername>", paper);
            Assert.Contains("<examclipid>12</examclipid>", paper);
            // The first question is marked IMG:, and exactly one file must have reached the
            // server's files folder.
            string image = Directory.GetFiles(Path.Combine(Server.Data, "files")).Single();
            Assert.Contains("http://127.0.0.1:8090/files/" + Path.GetFileName(image), paper);
            // A local copy of the posted paper is kept in paperbak, named after the paper.
            Assert.True(File.Exists(Application.StartupPath + "/paperbak/期中英语.xml"));
        }

        [Fact]
        public void Upload_AQuestionWithoutAnswerHtml_StillPostsThePaper()
        {
            // A null answer HTML on the second question must not stop the paper from being posted.
            string examId = Upload("期中英语", () => Subjects[0].ListChild[1].answer.subjecthtmlanswer = null);

            Assert.NotNull(examId);
            Assert.Contains("The sky is", File.ReadAllText(Path.Combine(Server.Data, "papers", examId + ".xml")));
        }

        [Fact]
        public void Upload_WithoutPaperName_PostsNothing()
        {
            Assert.Null(Upload(""));
            // With no name there is no exam id, and no stored paper may have an empty papername
            // element.
            Assert.False(Directory.Exists(Path.Combine(Server.Data, "papers")) && Directory.GetFiles(Path.Combine(Server.Data, "papers")).Any(f => File.ReadAllText(f).Contains("<papername />")));
        }

        [Fact]
        public void Upload_WithARefusedToken_ShowsTheServersMessage()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Application.StartupPath + "/LoginConfig.xml");
            // Both tokens are replaced by a value the server rejects, while the account is kept.
            doc.SelectSingleNode("//access_token").InnerText = "expired";
            doc.SelectSingleNode("//refresh_token").InnerText = "expired";
            doc.SelectSingleNode("//account").InnerText = "teacher";
            doc.Save(Application.StartupPath + "/LoginConfig.xml");
            // The clip list is preset with two clips, ids 11 and 12, as a login would leave it.
            PaperInfoForm.static_postpaperrequest = "{\"ret\":0,\"errcode\":0,\"msg\":\"success\",\"data\":[{\"examclipid\":\"11\",\"examclipname\":\"期中试卷\"},{\"examclipid\":\"12\",\"examclipname\":\"期末试卷\"}]}";

            Assert.Null(Upload("期中英语"));
            Assert.Contains("登录已过期，请重新登录", Messages);
        }
    }
}
