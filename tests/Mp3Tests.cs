/*
 * Exercises turning typed text into an MP3 through the main form and carrying it into recognised
 * questions. Each insert test opens a generated paper, places the Word selection and installs an
 * OnDialog handler that fills and clicks the TxtToMp3 dialog. It then clicks a main-form handler
 * by name and inspects MainForm.fileName, the document text and the Messages list. Other tests
 * call SpeechProcessor directly: they poll the task id from EnqueueSpeech with GetStatus while
 * Pump keeps messages flowing, and the result appears at the given path plus ".mp3".
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Interop.Word;
using TorneBex.DJTool;
using TorneBex.DJTool.code.tool;
using TorneBex.DJTool.forms;
using Xunit;

namespace Tests
{
    public class Mp3Tests : AppTest
    {
        public Mp3Tests(ServerFixture server) : base(server) { }

        [Fact]
        public void InsertMp3_SpeaksTheTextLinksTheMp3AndRecognitionCarriesItIntoTheQuestion()
        {
            Open(Docx.Paper("参考答案"));
            // End minus one puts the caret just before the third paragraph's mark, so the inserted
            // file name lands at the end of its text, as the assertion below on that paragraph
            // checks.
            int end = Document.Paragraphs[3].Range.End - 1;
            Document.Application.Selection.SetRange(end, end);
            // For any form other than TxtToMp3 the && short-circuits, so the handler returns false
            // without calling Later.
            OnDialog = form => form is TxtToMp3 && Later(form, () =>
            {
                Find(form, "textBoxText").Text = "Listen to the dialogue and choose the answer.";
                ((Button)Find(form, "buttonCreate")).PerformClick();
            });

            Click("InsertMP3_Click");

            byte[] mp3 = File.ReadAllBytes(MainForm.fileName);
            // An MP3 begins either with an ID3 tag, whose first bytes are 'I' and 'D', or directly
            // with a frame sync byte of 0xFF.
            Assert.True(mp3[0] == 'I' && mp3[1] == 'D' || mp3[0] == 0xFF, "not an MP3");
            // The duration assumes 128 kbit/s: a 64000-byte file gives 64000 × 8 / 128000 = 4
            // seconds, inside the accepted range of 1.5 to 8.
            double seconds = mp3.Length * 8 / 128000.0;
            Assert.InRange(seconds, 1.5, 8);
            // The paragraph must now end with the bare file name followed by Word's paragraph mark
            // "\r".
            Assert.EndsWith(Path.GetFileName(MainForm.fileName) + "\r", Document.Paragraphs[3].Range.Text);

            Click("buttonIdentify_Click");
            string question = Subjects[0].ListChild[0].subjecthtmlcontent;
            Assert.Contains("x-shockwave-flash", question);
            // Recognition copies the linked file into uploadfile under the start-up folder; Single
            // fails unless exactly one MP3 is there, and the question must point to that copy with
            // identical bytes.
            string copy = Directory.GetFiles(Application.StartupPath + "/uploadfile", "*.mp3").Single();
            Assert.Contains("soundFile=" + copy, question);
            Assert.Equal(mp3, File.ReadAllBytes(copy));
        }

        [Fact]
        public void SpeechProcessor_SpeaksWithTheVoiceOfItsTask()
        {
            // The same text is spoken in two voices, one after the other as ToArray enumerates the
            // Select, and the two outputs must differ.
            byte[][] mp3 = new[] { NeoSpeechVoiceType.Lili, NeoSpeechVoiceType.Anna }.Select(voice =>
            {
                string file = Path.Combine(Path.GetTempPath(), "voice-" + Path.GetRandomFileName());
                // The path is given without an extension; the speech file is read back with ".mp3"
                // appended.
                int task = SpeechProcessor.Instance.EnqueueSpeech("你好，同学们。", voice, file);
                while (SpeechProcessor.Instance.GetStatus(task) != SpeechStatus.Done) Pump(100);
                return File.ReadAllBytes(file + ".mp3");
            }).ToArray();

            Assert.NotEqual(mp3[0], mp3[1]);
        }

        [Fact]
        public void InsertMp3_IntoAFolderThatIsNotThere_SaysItFailedAndTheQueueGoesOn()
        {
            Open(Docx.Paper("参考答案"));
            Document.Application.Selection.SetRange(20, 20);
            OnDialog = form => form is TxtToMp3 && Later(form, () =>
            {
                Find(form, "textBoxText").Text = "Hello.";
                // A relative name under a folder that does not exist makes creation fail, and
                // Cancel then closes the dialog so the click can return.
                Find(form, "textBoxFileName").Text = "missing/audio";
                ((Button)Find(form, "buttonCreate")).PerformClick();
                ((Button)Find(form, "buttonCancel")).PerformClick();
            });

            Click("InsertMP3_Click");

            Assert.Contains("音频生成失败，请重试！", Messages);
            // A fresh task queued after the failure shows the speech queue still processes work;
            // polling gives up after 100 rounds of 100 ms.
            string file = Path.Combine(Path.GetTempPath(), "after-" + Path.GetRandomFileName());
            int task = SpeechProcessor.Instance.EnqueueSpeech("Hello.", NeoSpeechVoiceType.Anna, file);
            for (int i = 0; i < 100 && SpeechProcessor.Instance.GetStatus(task) != SpeechStatus.Done; i++) Pump(100);
            Assert.True(File.Exists(file + ".mp3"));
        }

        [Fact]
        public void Identify_WithALinkedMp3ThatIsGone_SaysSoAndStops()
        {
            Open(Docx.Paper("参考答案"));
            Range range = Document.Range(20, 20);
            range.InsertAfter("gone.mp3");
            object missing = System.Reflection.Missing.Value;
            // The inserted text is linked to an MP3 path that does not exist, so recognition meets
            // a missing sound file.
            Document.Hyperlinks.Add(range, "/nonexistent/gone.mp3", ref missing, ref missing, ref missing, ref missing);

            Click("buttonIdentify_Click");

            Assert.Contains("音频文件识别有误，请查看文件是否存在！", Messages);
        }

        [Fact]
        public void InsertMp3_AtTheStartOrWithoutText_IsRefused()
        {
            Open(Docx.Paper("参考答案"));
            // A caret at position 0 is refused before any dialog opens.
            Document.Application.Selection.SetRange(0, 0);
            Click("InsertMP3_Click");
            Assert.Contains("请先把鼠标光标定位到需要插入音频的位置！", Messages);

            bool stayed = false;
            Document.Application.Selection.SetRange(20, 20);
            // Create is clicked with the text box left empty; the dialog must stay visible, so its
            // visibility is captured before Cancel closes it.
            OnDialog = form => form is TxtToMp3 && Later(form, () =>
            {
                ((Button)Find(form, "buttonCreate")).PerformClick();
                stayed = form.Visible;
                ((Button)Find(form, "buttonCancel")).PerformClick();
            });
            string before = Document.Content.Text;
            Click("InsertMP3_Click");

            Assert.Contains("请输入要转换为音频的文字！", Messages);
            Assert.True(stayed);
            // The refusal leaves no file name behind and leaves the document text unchanged.
            Assert.Equal("", MainForm.fileName);
            Assert.Equal(before, Document.Content.Text);
        }
    }
}
