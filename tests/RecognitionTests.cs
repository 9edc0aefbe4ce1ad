/*
 * Checks how paper text becomes a tree of Subject objects and how faults are reported. Full-paper
 * tests open a generated document through the main form and read Subjects, Word ranges and the
 * Report form. The other tests build HTML from strings, call SubjectTool.SubjectInit directly
 * through Init and walk the tree with All. CheckSubjectType returns a red flag, a message and a
 * level, and the theory takes the first non-empty message in tree order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using TorneBex.DJTool.code.core;
using TorneBex.DJTool.code.mode;
using TorneBex.DJTool.code.tool;
using TorneBex.DJTool.code.util;
using TorneBex.DJTool.forms;
using Xunit;

namespace Tests
{
    public class RecognitionTests : AppTest
    {
        public RecognitionTests(ServerFixture server) : base(server) { }

        [Fact]
        public void Identify_GivesTheTreeAndTheReportListsTheQuestionWithoutAnswer()
        {
            // Section 三 is numbered in full-width digits, １．to １０．
            string[] fullWidth = Enumerable.Range(1, 10).SelectMany(i => new[] { string.Concat(i.ToString().Select(c => (char)(c + 0xFEE0))) + "．Why?", "答案：a" }).ToArray();
            // Each i from 1 to 10 adds two paragraphs: a question numbered by shifting each ASCII
            // digit by 0xFEE0 ('1' 0x31 becomes 0xFF11), so 10 becomes １０, followed by its answer
            // line.
            Open(Docx.Paper(new[] { "三、简答题" }.Concat(fullWidth).Concat(new[] { "参考答案" }).ToArray()));

            // There are three sections: the two from the generated paper plus the added 三 section,
            // whose ten questions keep their own numbers 1 to 10.
            Assert.Equal(new[] { 1, 2, 3 }, Subjects.Select(x => x.套卷序号));
            Assert.Equal(Enumerable.Range(1, 10), Subjects[2].ListChild.Select(x => x.套卷序号));
            List<Subject> questions = Subjects.Take(2).SelectMany(x => x.ListChild).ToList();
            Assert.Equal(new[] { 1, 2, 3, 4 }, questions.Select(x => x.套卷序号));
            Assert.Equal(new[] { Subject.SubjecttypeEnum.单选题, Subject.SubjecttypeEnum.单选题, Subject.SubjecttypeEnum.填空题, Subject.SubjecttypeEnum.填空题 }, questions.Select(x => x.题目类型).ToArray());
            // The fourth question has no answer line, which is why the report below lists 第4题 with
            // the missing-answer message.
            Assert.Equal(new[] { "A", "B", "blue", "" }, questions.Select(x => x.answer.subjecttextanswer));
            // Only option B of the second question is marked as the answer, matching its answer
            // text.
            Assert.Equal(new[] { false, true, false, false }, questions[1].answers.Select(x => x.isanswer));
            Assert.Contains("<check>B. is  </check>", questions[1].subjecthtmlcontent);
            // The answer line is kept out of the question's own HTML.
            Assert.DoesNotContain("答案", questions[0].subjecthtmlcontent);
            Microsoft.Office.Interop.Word.Document doc = Document;
            // rangestart is a Word character position; the first question starts at the third
            // paragraph, after the title and the section heading.
            Assert.Equal(doc.Paragraphs[3].Range.Start, questions[0].rangestart);

            Report report = Application.OpenForms.OfType<Report>().Single();
            ListView list = (ListView)Find(report, "listViewError");
            Assert.Equal(new[] { "第4题|缺少答案" }, list.Items.Cast<ListViewItem>().Select(x => x.Text + "|" + x.SubItems[1].Text));
        }

        [Fact]
        public void Identify_HeadingLikeFirstTableCell_LeavesTheNextQuestionAtItsOwnParagraph()
        {
            // The table cells begin with "1." to "4." like questions, yet the second real question
            // must still begin at the ninth paragraph.
            Open(Docx.Write("一、单项选择题", "1. 中国的首都是（  ）", new[] { new[] { "1. 北京", "2. 上海" }, new[] { "3. 广州", "4. 深圳" } },
                "A. 上海  B. 北京", "答案：B", "2. 下列哪个数是偶数（  ）", "A. 1  B. 2", "答案：B"));

            Microsoft.Office.Interop.Word.Document doc = Document;
            Assert.StartsWith("2. 下列", doc.Paragraphs[9].Range.Text);
            Assert.Equal(doc.Paragraphs[9].Range.Start, Subjects[0].ListChild[1].rangestart);
        }

        [Fact]
        public void OneIdentify_ReadsTheSelectedQuestionAgainAndLeavesTheOthers()
        {
            Open(Docx.Paper("参考答案"));
            Subject third = Subjects[1].ListChild[0], fourth = Subjects[1].ListChild[1];
            // Overwriting the stored answer makes the re-read visible when the answer returns to
            // blue.
            third.answer.subjecttextanswer = third.answer.subjecthtmlanswer = "changed";
            string firstContent = Subjects[0].ListChild[0].subjecthtmlcontent;
            int fourthStart = fourth.rangestart;
            // The selection spans the third question from its number up to where the fourth
            // starts, so only the third is read again.
            Document.Application.Selection.SetRange(third.rangestart, fourth.rangestart);

            Click("btnOneIdentify_Click");

            Assert.Contains("识别成功", Messages);
            Assert.Equal("blue", third.answer.subjecttextanswer);
            Assert.Equal("The sky is ____.", SubjectTool.NoHTML(third.subjecthtmlcontent).Trim());
            Assert.Equal(firstContent, Subjects[0].ListChild[0].subjecthtmlcontent);
            // Neither the first question's HTML nor the fourth question's start position may
            // change.
            Assert.Equal(fourthStart, fourth.rangestart);
        }

        [Fact]
        public void OneIdentify_SelectionNotAtAQuestion_IsRefused()
        {
            Open(Docx.Paper("参考答案"));
            // Positions 1 to 5 fall inside the title, not at a question number.
            Document.Application.Selection.SetRange(1, 5);

            Click("btnOneIdentify_Click");

            Assert.Contains("系统未匹配到题目，请您选择时，从题号开始", Messages);
        }

        private static List<Subject> Init(params string[] paragraphs)
        {
            // The instance is dropped, so it is constructed only for its side effects before
            // SubjectInit parses.
            new MatchArray("T1");
            bool flag = false;
            int answerStart = 0;
            // Strings starting with "<" pass through as raw HTML, such as a table; the others are
            // HTML-encoded and wrapped as a paragraph ending in CRLF, e.g. "答案：A" becomes
            // "<p>答案：A</p>\r\n".
            string html = string.Concat(paragraphs.Select(p => p.StartsWith("<") ? p : "<p>" + WebUtility.HtmlEncode(p) + "</p>\r\n"));
            // flag and answerStart are passed by reference as SubjectInit requires; their outputs
            // are not used here.
            return SubjectTool.SubjectInit(html, false, null, ref flag, ref answerStart);
        }

        private static IEnumerable<Subject> All(List<Subject> list)
        {
            // Flattens the tree depth first, each subject before its children, so ids come out as
            // 1, 1.1, 1.1.1, 1.1.2, 2, 2.1, 2.2.
            return list.SelectMany(x => new[] { x }.Concat(All(x.ListChild)));
        }

        /// <summary>
        /// Each row gives the expected level and message joined by "|", then the paper's
        /// paragraphs; the "题号重复" row repeats number 1, and the last row is a paper with no fault.
        /// </summary>
        [Theory]
        [InlineData("3|选择题的选项少于两个", "一、选择题", "1. Pick one. A. yes", "答案：A")]
        [InlineData("3|答案C不是选项", "一、选择题", "1. Pick one.", "A. yes  B. no", "答案：C")]
        [InlineData("3|单选题有多个答案", "一、单选题", "1. Pick one.", "A. yes  B. no", "答案：AB")]
        [InlineData("3|填空题没有空", "一、填空题", "1. Nothing to fill.", "答案：x")]
        [InlineData("3|大题下没有试题", "一、选择题", "二、简答题", "1. Why?", "答案：Because.")]
        [InlineData("3|阅读理解题没有小题", "一、阅读理解", "1. Read it.", "答案：x")]
        [InlineData("2|缺少答案", "一、简答题", "1. Why?")]
        [InlineData("2|答案个数与空数不一致", "一、填空题", "1. ___ and ___.", "答案：a")]
        [InlineData("2|判断题答案不是对或错", "一、判断题", "1. The earth is flat.", "答案：maybe")]
        [InlineData("2|题号重复", "一、简答题", "1. Why?", "答案：a", "1. How?", "答案：b")]
        [InlineData("1|", "一、选择题", "1. Pick two.", "A. x  B. y  C. z", "答案：AC", "2. Sure?", "答案：√", "3. ___ and ___.", "答案：a|b")]
        public void CheckSubjectType_FirstFaultOfThePaper(string expected, params string[] paragraphs)
        {
            List<Subject> list = Init(paragraphs);
            // When every subject passes, the default tuple (false, "", 1) stands for a clean
            // paper, giving the expected "1|".
            Tuple<bool, string, int> fault = All(list).Select(x => SubjectTool.CheckSubjectType(x, list)).FirstOrDefault(r => r.Item2 != "") ?? Tuple.Create(false, "", 1);
            Assert.Equal(expected, fault.Item3 + "|" + fault.Item2);
            // The red flag must be set for level 3 faults and for no others.
            Assert.Equal(fault.Item3 == 3, fault.Item1);
        }

        [Fact]
        public void CheckSubjectType_EmptyStemIsRedAndASoundSubjectPasses()
        {
            List<Subject> list = Init("一、简答题", "1. Why?", "答案：a");
            Subject question = list[0].ListChild[0];
            // A stem that is only a non-breaking space counts as empty.
            question.subjecthtmlcontent = "<p>&nbsp;</p>";
            Assert.Equal(Tuple.Create(true, "题干为空", 3), SubjectTool.CheckSubjectType(question, list));
            // A stem holding only a flash object, with no answer text, passes.
            question.subjecthtmlcontent = "<object type=\"application/x-shockwave-flash\"></object>";
            question.answer.subjecttextanswer = "";
            Assert.Equal(Tuple.Create(false, "", 1), SubjectTool.CheckSubjectType(question, list));
        }

        [Fact]
        public void SubjectInit_SplitsLevelsAndReadsTypesAnswersAndThinking()
        {
            List<Subject> list = Init("试卷标题", "一、阅读理解", "1. Read the passage.",
                "<table><tr><td><p>2. not a question</p></td></tr></table>",
                "(1) Who? A. Tom  B. Ann", "答案：B", "解析：Ann is named.", "(2) Where?",
                "二、判断题", "2. Fish swim.", "3. Birds bark.", "答案：×",
                "参考答案", "2.对", "3.√");

            // Sections get ids 1 and 2 with an empty parent; the passage is 1.1, and its (1) and
            // (2) items become 1.1.1 and 1.1.2.
            Assert.Equal(new[] { "1", "1.1", "1.1.1", "1.1.2", "2", "2.1", "2.2" }, All(list).Select(x => x.Id));
            Assert.Equal(new[] { "", "1", "1.1", "1.1", "", "2", "2" }, All(list).Select(x => x.ParentId));
            Subject passage = list[0].ListChild[0];
            Assert.Equal(Subject.SubjecttypeEnum.阅读理解题, passage.题目类型);
            // The "2." inside the table stays part of the passage's content rather than opening a
            // question.
            Assert.Contains("not a question", passage.subjecthtmlcontent);
            Assert.Equal(Subject.SubjecttypeEnum.单选题, passage.ListChild[0].题目类型);
            Assert.Equal("Ann is named.", SubjectTool.NoHTML(passage.ListChild[0].questionthinking));
            // Question 2 takes 对 from the reference-answer section, while question 3 keeps its
            // inline × even though that section says √.
            Assert.Equal(new[] { "对", "×" }, list[1].ListChild.Select(x => x.answer.subjecttextanswer));
            // These judgement answers are stored as option content "1" for 对 and "0" for ×.
            Assert.Equal(new[] { "1", "0" }, list[1].ListChild.Select(x => x.answers.Single().content));
        }

        [Fact]
        public void TagsChecker_EndsANameAtAnyWhiteSpaceAndLeavesAnUnfinishedTagAtTheEnd()
        {
            // Tag names end at CR, LF or tab as well as at a space, so these tags still pair up.
            Assert.True(TagsChecker.check("<span\r\nlang=EN-US>x</span><b\tid=\"1\">y</b>"));
            // An unclosed tag whose name ends at a newline gets its closing tag appended.
            Assert.Equal("<p\nid=\"1\">x</p>", TagsChecker.fix("<p\nid=\"1\">x"));
            // A dangling "<" or "</" at the end is left unchanged, and check accepts it.
            Assert.Equal(new[] { "a <", "a </" }, new[] { TagsChecker.fix("a <"), TagsChecker.fix("a </") });
            Assert.True(TagsChecker.check("a </"));
        }
    }
}
