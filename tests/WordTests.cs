/*
 * Checks opening Word documents through the main form and WordHelper, converting an answer table
 * into lines, and the message shown for a file Word cannot open.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    public class WordTests : AppTest
    {
        public WordTests(ServerFixture server) : base(server) { }

        [Fact]
        public void OpenWord_LoadsThePaperAndRecognisesIt()
        {
            Open(Docx.Paper("参考答案"));

            Assert.NotNull(Document);
            Assert.Equal(new[] { "1", "2" }, Subjects.Select(x => x.Id));
            Assert.Equal(new[] { "1.1", "1.2" }, Subjects[0].ListChild.Select(x => x.Id));
            // The paper's folder is the temp path with its trailing '/' removed.
            Assert.Equal(Path.GetTempPath().TrimEnd('/'), Main.testpaper.Path);
        }

        [Fact]
        public void AnswerConvert_TurnsTheAnswerTableIntoLinesThatTheNextIdentifyReads()
        {
            Open(Docx.Write("一、选择题", "1. Pick one.", "A. yes  B. no", "2. Pick another.", "A. up  B. down  C. left",
                "参考答案", new[] { new[] { "题号", "1", "2" }, new[] { "答案", "B", "C" } }));
            // Before conversion the answer table is not read, so question 2 has no answer.
            Assert.Equal("", Subjects[0].ListChild[1].answer.subjecttextanswer);

            Click("buttonConvert_Click");
            Microsoft.Office.Interop.Word.Document doc = Document;
            Assert.Equal(0, doc.Tables.Count);
            int count = doc.Paragraphs.Count;
            // Each column pairs a number with an answer: 1 over B becomes "1.B" and 2 over C
            // becomes "2.C", after the heading, and the table itself is removed.
            Assert.Equal(new[] { "参考答案\r", "1.B\r", "2.C\r" }, Enumerable.Range(count - 3, 3).Select(i => doc.Paragraphs[i].Range.Text));

            Click("buttonIdentify_Click");
            Assert.Equal(new[] { "B", "C" }, Subjects[0].ListChild.Select(x => x.answer.subjecttextanswer));
        }

        [Fact]
        public void WordHelper_OpenDocument_OpensTheGivenFile()
        {
            Microsoft.Office.Interop.Word.Document doc = (Microsoft.Office.Interop.Word.Document)TorneBex.DJTool.code.WordHelper.openDocument(Docx.Paper(), false);

            Assert.StartsWith("期中测试卷\r一、单项选择题\r", doc.Content.Text);
        }

        [Fact]
        public void OpenWord_FileThatIsNotWord_SaysToInstallWord()
        {
            // A plain text file with a .doc name, which Word cannot open as a document.
            string path = Path.GetTempFileName() + ".doc";
            File.WriteAllText(path, "not a docx");

            Open(path);

            Assert.Contains("请先安装Office Word 2007或以上版本再程序运行此程序。", Messages);
            Assert.Null(Document);
        }
    }
}
