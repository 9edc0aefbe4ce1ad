/*
 * Checks the link between the recognised subjects and the review page in the main form's web
 * browser. Identify writes the subject list as JSON into the hdnSubject element and runs scripts,
 * which are recorded in Mono.WebKit.WebBrowser.Scripts. The page sends edits back by writing JSON
 * into hdn_update; on its tick the program applies them to Subjects, empties the field and answers
 * with another script. Pump gives that tick time to run.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TorneBex.DJTool.code.mode;
using TorneBex.DJTool.code.tool;
using Xunit;

namespace Tests
{
    public class ReviewTests : AppTest
    {
        public ReviewTests(ServerFixture server) : base(server) { }

        private HtmlElement Element(string id)
        {
            // Reads the element from the document of the main form's field named webBrowser.
            return Field<WebBrowser>(Main, "webBrowser").Document.GetElementById(id);
        }

        [Fact]
        public void Identify_FillsThePageAndColoursTheFailingSubjects()
        {
            Open(Docx.Paper("参考答案"));

            List<Subject> shown = JsonHelper.JsonDeserialize<List<Subject>>(Element("hdnSubject").GetAttribute("value"));
            Assert.Equal(Subjects.Select(x => x.Id), shown.Select(x => x.Id));
            Assert.Contains("eval ('show()');", Mono.WebKit.WebBrowser.Scripts);
            string colour = Mono.WebKit.WebBrowser.Scripts.Last(x => x.StartsWith("eval ('CheckDivColor("));
            Assert.Contains("缺少答案", colour);
            // Drops a 22-character prefix (the 21 characters of "eval ('CheckDivColor(" plus one
            // more) and 5 trailing characters, then unescapes quotes and backslashes; the
            // resulting list holds only the one subject that lacks an answer.
            Assert.Single(JsonHelper.JsonDeserialize<List<Subject>>(colour.Substring(22, colour.Length - 27).Replace("\\\"", "\"").Replace("\\\\", "\\")));

            // The Word selection must run from question 1.2's start to the start of the second
            // section.
            Main.SubjectSelect("1.2", "1");
            Microsoft.Office.Interop.Word.Selection selection = Document.Application.Selection;
            Assert.Equal(new[] { Subjects[0].ListChild[1].rangestart, Subjects[1].rangestart }, new[] { selection.Start, selection.End });
        }

        [Fact]
        public void Tick_AppliesTheEditsThatThePageWrites()
        {
            Open(Docx.Paper("参考答案", "4.eight"));
            List<Subject> page = JsonHelper.JsonDeserialize<List<Subject>>(Element("hdnSubject").GetAttribute("value"));

            Subject first = page[0].ListChild[0];
            first.分值 = 5;
            // After a tick only the score changes in Subjects while the answer stays A, hdn_update
            // is emptied, and the page receives an updateSubject call.
            Element("hdn_update").SetAttribute("value", JsonHelper.JsonSerializer(new List<Subject> { first }));
            Pump(1500);
            Assert.Equal(5, Subjects[0].ListChild[0].分值);
            Assert.Equal("A", Subjects[0].ListChild[0].answer.subjecttextanswer);
            Assert.Equal("", Element("hdn_update").GetAttribute("value"));
            Assert.StartsWith("eval ('updateSubject(", Mono.WebKit.WebBrowser.Scripts.Last(x => !x.Contains("CheckDivColor")));

            Subject removed = page[0].ListChild[1];
            // State -1 deletes a subject and State 1 adds one under its ParentId; after this mix
            // the page is redrawn with show() rather than updated in place.
            removed.State = -1;
            Subject added = new Subject { State = 1, Id = "2.9", ParentId = "2", Index = "n1", 套卷序号 = 5, subjecthtmlcontent = "<p>Five is ____.</p>", 题目类型 = Subject.SubjecttypeEnum.填空题 };
            added.answer.subjecthtmlanswer = added.answer.subjecttextanswer = "five";
            Element("hdn_update").SetAttribute("value", JsonHelper.JsonSerializer(new List<Subject> { removed, added }));
            Pump(1500);

            Assert.Equal(new[] { "1.1" }, Subjects[0].ListChild.Select(x => x.Id));
            Assert.Equal(new[] { "2.1", "2.2", "2.9" }, Subjects[1].ListChild.Select(x => x.Id));
            // The added question's option list is built from its answer text.
            Assert.Equal("five", Subjects[1].ListChild[2].answers.Single().content);
            Assert.Equal("eval ('show()');", Mono.WebKit.WebBrowser.Scripts.Last(x => !x.Contains("CheckDivColor")));
        }

        [Fact]
        public void Tick_AfterAReloadWhileTheProgramIsBusy_StillAppliesTheEdits()
        {
            Open(Docx.Paper("参考答案"));
            // A second load starts right after the first; the sleep and Pump let it run before the
            // page is edited.
            Main.LoadDocument();
            Thread.Sleep(1200);
            Pump();

            List<Subject> page = JsonHelper.JsonDeserialize<List<Subject>>(Element("hdnSubject").GetAttribute("value"));
            page[0].ListChild[0].分值 = 5;
            Element("hdn_update").SetAttribute("value", JsonHelper.JsonSerializer(new List<Subject> { page[0].ListChild[0] }));
            Pump(1500);
            Assert.Equal(5, Subjects[0].ListChild[0].分值);
        }
    }
}
