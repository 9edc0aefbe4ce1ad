/*
 * Checks the preview button: a recognised paper is written to a page opened in the IEClient
 * browser, while a paper with faults opens the Report form instead and no browser is created.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using TorneBex.DJTool.forms;
using Xunit;

namespace Tests
{
    public class PreviewTests : AppTest
    {
        public PreviewTests(ServerFixture server) : base(server) { }

        [Fact]
        public void Preview_WritesThePreviewPageWithTheSubjectsAndItsClick()
        {
            Open(Docx.Paper("参考答案", "4.four"));

            Click("PreviewBtn_Click");

            string page = File.ReadAllText(Field<SHDocVw.InternetExplorer>(Main, "IEClient").ShownPath);
            // The subjects travel as HTML-encoded JSON in the value attribute of the JsonInput
            // element; the first capture group is decoded back to JSON before searching it.
            string value = WebUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Match(page, "id=\"JsonInput\"[^>]* value=\"([^\"]*)\"").Groups[1].Value);
            Assert.Contains("Two and two make ____.", value);
            Assert.Contains("\"subjecttextanswer\":\"four\"", value);
            Assert.Contains("document.getElementById('JsonInput').click();", page);
        }

        [Fact]
        public void Preview_OfAFaultyPaper_OpensTheReport()
        {
            Open(Docx.Paper("参考答案"));
            // Opening this paper already shows a Report; closing it first lets the final assertion
            // prove that preview opened a new one.
            Application.OpenForms.OfType<Report>().Single().Close();

            Click("PreviewBtn_Click");

            Assert.Null(Field<SHDocVw.InternetExplorer>(Main, "IEClient"));
            Assert.Single(Application.OpenForms.OfType<Report>());
        }
    }
}
