/*
 * Splits html copied from Word into a tree of subjects: big subjects (level 1), questions (level
 * 2) and sub-questions (level 3). It does this by testing the MatchArray heading prefixes against
 * each top-level block. After the tree is built, it moves answer and 解析 paragraphs out of each
 * question's content and fills unanswered questions from the shared 参考答案 list. It then sets each
 * type from the content and the section title, and builds the answer options. When Word positions
 * are wanted, the heading list from MartianSpot is paired with the html headings by order.
 * CheckSubjectType grades a finished subject, and NoHTML and ReplaceHTML turn stored html into
 * text or upload html.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Office.Interop.Word;
using TorneBex.DJTool.code.core;
using TorneBex.DJTool.code.mode;
using TorneBex.DJTool.code.util;

namespace TorneBex.DJTool.code.tool
{
    /// <summary>
    /// 试题识别：把word复制出的html拆成大题、试题、小题，读出答案、解析、题型和选项。
    /// </summary>
    public class SubjectTool
    {
        /// <summary>
        /// One top-level piece of the html: a table, a paragraph, a heading or a list item.
        /// </summary>
        private static readonly Regex Block = new Regex(@"<table\b[\s\S]*?</table\s*>|<(p|h[1-6]|li|div)\b[^>]*>[\s\S]*?</\1\s*>", RegexOptions.IgnoreCase);
        /// <summary>
        /// CheckSubjectType passes any content holding this string at once, with no checks.
        /// </summary>
        private const string Players = "x-shockwave-flash";

        /// <summary>
        /// Index is the label's position in the html string; Letter is its capital letter from A to
        /// N.
        /// </summary>
        public class SubjectOption
        {
            public int Index;
            public char Letter;
        }

        /// <summary>
        /// Splits the html into subjects. Headings inside tables are not subjects. The paragraph
        /// holding 参考答案 ends the questions: its Word position goes to publicAnswerStart,
        /// hasPublicAnswer is set, and the lines "N.答案" after it answer the questions numbered N
        /// that have none.
        /// </summary>
        public static List<Subject> SubjectInit(string html, bool isSpotWord, MainContent.WordBrowers wordBrowers, ref bool hasPublicAnswer, ref int publicAnswerStart)
        {
            string[] level1 = MatchArray.BigSubjectPre;
            string[] level2 = MatchArray.SubjectPreStructure.subjectPre;
            // Without a child structure level 3 is empty, so every heading that is not a big
            // subject becomes a question.
            string[] level3 = MatchArray.SubjectPreStructure.childsubjectStructure == null ? new string[0] : MatchArray.SubjectPreStructure.childsubjectStructure.subjectPre;
            // allPre decides whether a block is a heading at all; the level arrays then choose its
            // level.
            string[] allPre = level1.Concat(level2).Concat(level3).ToArray();

            List<SubjectInfo> spots = new List<SubjectInfo>();
            // Word positions are looked up only when asked for and a document is open; otherwise
            // spots stays empty and every rangestart becomes 0.
            if (isSpotWord && wordBrowers != null && wordBrowers.document != null)
            {
                Document doc = wordBrowers.document;
                spots = new MartianSpot().subjectSpot(doc, allPre);
                SubjectInfo last = spots.LastOrDefault();
                // If the Word paragraph at last.paragraphsNum + 1 reads as 参考答案, the last spot is
                // taken as that label. Its start becomes publicAnswerStart, and spots with its
                // paragraph number are removed so it isn't paired with a question.
                if (last != null && MatchContent.match(MatchArray.publicAnswer, doc.Paragraphs[last.paragraphsNum + 1].Range.Text))
                {
                    publicAnswerStart = last.paragraphsStart;
                    spots.RemoveAll(x => x.paragraphsNum == last.paragraphsNum);
                }
            }

            List<Subject> list = new List<Subject>();
            List<string> publicAnswers = new List<string>();
            // section and question are the latest level-1 and level-2 parents; current receives
            // the following non-heading blocks.
            Subject section = null, question = null, current = null;
            // heading counts html headings, for pairing with spots; index numbers subjects in
            // reading order.
            int heading = 0, index = 0;
            bool inAnswers = false;
            foreach (Match block in Block.Matches(html ?? ""))
            {
                string text = NoHTML(block.Value).Trim();
                // Tables are never headings or answer lines.
                bool isTable = block.Value.StartsWith("<table", StringComparison.OrdinalIgnoreCase);
                // Once the 参考答案 paragraph is met, every later block belongs to the answer list.
                // Non-table blocks are kept as candidate "N.答案" lines, while tables and the label
                // paragraph itself are not kept.
                if (inAnswers || (!isTable && MatchContent.match(MatchArray.publicAnswer, text)))
                {
                    if (inAnswers && !isTable) publicAnswers.Add(block.Value);
                    inAnswers = hasPublicAnswer = true;
                    continue;
                }
                // The same rule as MartianSpot, so that the html headings and the Word headings
                // pair up in order.
                if (isTable || text.Length + 1 <= 3 || !MatchContent.match(allPre, text))
                {
                    // Tables, texts of two characters or fewer, and non-headings are appended to
                    // the latest subject's content. Blocks before the first heading go to no
                    // subject.
                    if (current != null) current.subjecthtmlcontent += block.Value;
                    continue;
                }
                bool isQuestion = MatchContent.match(level2, text);
                // Level is 1 for a big-subject prefix. It is 2 for a question prefix, or for any
                // heading before the first question. Otherwise it is 3, a sub-question of the
                // latest question.
                int level = MatchContent.match(level1, text) ? 1 : (isQuestion || question == null ? 2 : 3);
                Match pre = FirstMatch(level == 1 ? level1 : (isQuestion ? level2 : level3), text);
                // The length of group pre in the text is cut from the html, so the content starts
                // after the number; group sequence gives 套卷序号.
                Subject subject = NewSubject(CutText(block.Value, pre.Groups["pre"].Value.Length), ChineseNumber(pre.Groups["sequence"].Value), ++index);
                // The n-th html heading takes the start of the n-th Word heading, or 0 once spots
                // run out.
                subject.rangestart = heading < spots.Count ? spots[heading].paragraphsStart : 0;
                heading++;
                if (level == 1)
                {
                    section = subject;
                    question = null;
                    AddChild(list, null, subject);
                }
                else
                {
                    // A question before any big subject gets an untitled section, numbered after
                    // the top-level entries so far.
                    if (section == null)
                    {
                        section = NewSubject("", list.Count + 1, ++index);
                        AddChild(list, null, section);
                    }
                    AddChild(list, level == 2 ? section : question, subject);
                    if (level == 2) question = subject;
                }
                current = subject;
            }

            // Own answers are split out before the shared list is applied, so a question whose 答案
            // paragraph gave an answer keeps it.
            List<Subject> all = Flatten(list).ToList();
            foreach (Subject subject in all.Where(x => x.Level > 1))
            {
                GetAnswer(subject);
            }
            foreach (string line in publicAnswers)
            {
                string text = NoHTML(line).Trim();
                if (!MatchContent.match(level2, text)) continue;
                Match pre = FirstMatch(level2, text);
                int number = ChineseNumber(pre.Groups["sequence"].Value);
                // Only childless level-2 questions with this number and still no answer take the
                // line. If several sections repeat the number, each such question gets the same
                // line.
                foreach (Subject subject in all.Where(x => x.Level == 2 && x.套卷序号 == number && x.ListChild.Count == 0 && string.IsNullOrWhiteSpace(x.answer.subjecttextanswer)))
                {
                    subject.answer.subjecthtmlanswer = CutText(line, pre.Groups["pre"].Value.Length);
                    subject.answer.subjecttextanswer = NoHTML(subject.answer.subjecthtmlanswer).Trim();
                }
            }
            // Flatten yields parents before children, so a section's subjecttextcontent is set
            // before its questions read it as a title.
            foreach (Subject subject in all)
            {
                subject.subjecttextcontent = NoHTML(subject.subjecthtmlcontent).Trim();
                if (subject.Level == 1) continue;
                SetSubjectType(subject);
                // A type word in the section title overrides the content type for questions;
                // sub-questions pass an empty title and keep their content type.
                Subject.SubjecttypeEnum? sectionType = TypeFromTitle(subject.Level == 2 ? all.First(x => x.Id == subject.ParentId).subjecttextcontent : "");
                if (sectionType != null)
                {
                    subject.题目类型 = sectionType.Value;
                }
                // Options are built after the override, so a title-given type decides how answers
                // are filled.
                SubjectTypeMarkAndCreateOption(subject);
            }
            return list;
        }

        private static Subject NewSubject(string html, int sequence, int index)
        {
            Subject subject = new Subject();
            subject.subjecthtmlcontent = html;
            subject.套卷序号 = sequence;
            subject.Index = index.ToString();
            // The type is still the default here; SubjectInit sets the real one later.
            subject.answer = new AnswerContent(subject.题目类型.ToString());
            subject.answers = new List<Answer>();
            return subject;
        }

        /// <summary>
        /// Ids are dotted paths of 1-based positions: the second question of the first section gets
        /// "1.2". A null parent means a top-level entry at level 1.
        /// </summary>
        private static void AddChild(List<Subject> list, Subject parent, Subject child)
        {
            List<Subject> siblings = parent == null ? list : parent.ListChild;
            child.Level = parent == null ? 1 : parent.Level + 1;
            child.ParentId = parent == null ? "" : parent.Id;
            child.Id = (parent == null ? "" : parent.Id + ".") + (siblings.Count + 1);
            siblings.Add(child);
        }

        private static IEnumerable<Subject> Flatten(IEnumerable<Subject> list)
        {
            // Depth first, each parent before its own children.
            return list.SelectMany(x => new[] { x }.Concat(Flatten(x.ListChild)));
        }

        private static Match FirstMatch(string[] patterns, string text)
        {
            // Returns the first pattern that matches; First throws InvalidOperationException when
            // none does, so callers test a match first.
            return patterns.Select(p => Regex.Match(text, p, RegexOptions.IgnoreCase)).First(m => m.Success);
        }

        /// <summary>
        /// 一 → 1, 十二 → 12, 二十 → 20; Arabic digits as they are.
        /// </summary>
        private static int ChineseNumber(string text)
        {
            int number;
            if (int.TryParse(text, out number)) return number;
            const string digits = "零一二三四五六七八九";
            // Without 十, digits are read one by one: 二三 → 23. With 十, the digit before it gives
            // the tens (1 when 十 leads) and the digit after it gives the units. So 十二 → 1*10+2 and
            // 二十 → 2*10+0. Unknown characters count as 0.
            int ten = text.IndexOf('十');
            if (ten < 0) return text.Aggregate(0, (a, c) => a * 10 + Math.Max(digits.IndexOf(c), 0));
            int high = ten == 0 ? 1 : Math.Max(digits.IndexOf(text[ten - 1]), 0);
            int low = ten == text.Length - 1 ? 0 : Math.Max(digits.IndexOf(text[ten + 1]), 0);
            return high * 10 + low;
        }

        /// <summary>
        /// Drops the leading white space of the text and then its first count characters, keeping
        /// the tags; an entity counts as one character.
        /// </summary>
        private static string CutText(string html, int count)
        {
            // Tags are copied whole and never counted, and white space before the first real
            // character is skipped without counting. For example, "<p> 1.&nbsp;abc</p>" with count
            // 3 drops " ", then "1", "." and "&nbsp;" (counted as one), giving "<p>abc</p>".
            StringBuilder sb = new StringBuilder();
            int i = 0;
            bool started = false;
            while (i < html.Length)
            {
                int length = 1;
                if (html[i] == '<')
                {
                    int end = html.IndexOf('>', i);
                    // An unclosed "<" copies the rest of the html as one tag.
                    length = (end < 0 ? html.Length : end + 1) - i;
                    sb.Append(html, i, length);
                    i += length;
                    continue;
                }
                Match entity = html[i] == '&' ? Regex.Match(html.Substring(i), @"^&#?\w+;") : Match.Empty;
                string ch = entity.Success ? WebUtility.HtmlDecode(entity.Value) : html[i].ToString();
                length = entity.Success ? entity.Length : 1;
                if (count > 0)
                {
                    started = started || !char.IsWhiteSpace(ch[0]);
                    count -= started ? 1 : 0;
                    i += length;
                    continue;
                }
                sb.Append(html, i, length);
                i += length;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Html pieces in order: the blocks and the text between them.
        /// </summary>
        private static List<string> Pieces(string html)
        {
            // Text lying outside any block is kept as its own piece, so GetAnswer keeps all of the
            // content.
            List<string> pieces = new List<string>();
            int last = 0;
            foreach (Match block in Block.Matches(html))
            {
                if (block.Index > last) pieces.Add(html.Substring(last, block.Index - last));
                pieces.Add(block.Value);
                last = block.Index + block.Length;
            }
            if (last < html.Length) pieces.Add(html.Substring(last));
            return pieces;
        }

        /// <summary>
        /// Moves the paragraphs from an answer label on (答案：) out of the content into the answer,
        /// and those from a 解析 label on into questionthinking.
        /// </summary>
        public static void GetAnswer(Subject subject)
        {
            // parts[0] is content, [1] answer and [2] 解析. A label sets mode for every later piece
            // until another label, so all that follows 答案 goes to the answer until 解析 appears.
            StringBuilder[] parts = { new StringBuilder(), new StringBuilder(), new StringBuilder() };
            int mode = 0;
            foreach (string piece in Pieces(subject.subjecthtmlcontent ?? ""))
            {
                string text = NoHTML(piece).Trim();
                string html = piece;
                // The first non-empty MatchArray.Answer pattern with a non-empty match counts as
                // the label; that many characters are cut from the piece.
                Match label = (MatchArray.Answer ?? new string[0]).Where(p => p != "").Select(p => Regex.Match(text, p, RegexOptions.IgnoreCase)).FirstOrDefault(m => m.Success && m.Length > 0);
                // Here 解析 counts only at the start of the piece's text.
                Match thinking = Regex.Match(text, "^解析[:：]");
                if (label != null)
                {
                    mode = 1;
                    html = CutText(piece, label.Length);
                }
                else if (thinking.Success)
                {
                    mode = 2;
                    html = CutText(piece, thinking.Length);
                }
                parts[mode].Append(html);
            }
            if (subject.answer == null)
            {
                subject.answer = new AnswerContent(subject.题目类型.ToString());
            }
            subject.subjecthtmlcontent = parts[0].ToString();
            // The answer and thinking are set only when found, so content without labels keeps the
            // values it had.
            if (parts[1].Length > 0)
            {
                subject.answer.subjecthtmlanswer = parts[1].ToString().Trim();
                subject.answer.subjecttextanswer = NoHTML(subject.answer.subjecthtmlanswer).Trim();
            }
            if (parts[2].Length > 0)
            {
                subject.questionthinking = parts[2].ToString().Trim();
            }
        }

        /// <summary>
        /// The type that the content gives: sub-questions → 阅读理解题, options → 单选题 (多选题 when
        /// the answer has several letters), blanks → 填空题, an answer of right or wrong → 判断题,
        /// else 简答题.
        /// </summary>
        public static void SetSubjectType(Subject subject)
        {
            string answer = subject.answer == null ? "" : (subject.answer.subjecttextanswer ?? "").Trim();
            // Checks run in this order, so options win over blanks: a choice question with blank
            // marks is still a choice.
            if (subject.ListChild.Count > 0)
            {
                subject.题目类型 = Subject.SubjecttypeEnum.阅读理解题;
            }
            else if (FindOptions(subject.subjecthtmlcontent).Count > 0)
            {
                // More than one distinct letter makes it 多选题: "AC" gives 多选题; "A" or an empty
                // answer gives 单选题.
                subject.题目类型 = AnswerLetters(answer).Count > 1 ? Subject.SubjecttypeEnum.多选题 : Subject.SubjecttypeEnum.单选题;
            }
            else if (BlankCount(subject.subjecthtmlcontent) > 0)
            {
                subject.题目类型 = Subject.SubjecttypeEnum.填空题;
            }
            else if (IsRight(answer) || IsWrong(answer))
            {
                subject.题目类型 = Subject.SubjecttypeEnum.判断题;
            }
            else
            {
                subject.题目类型 = Subject.SubjecttypeEnum.简答题;
            }
            // Only 简答题 and 阅读理解题 are marked subjective; 客观题 is not updated when a title later
            // overrides the type.
            subject.客观题 = subject.题目类型 == Subject.SubjecttypeEnum.简答题 || subject.题目类型 == Subject.SubjecttypeEnum.阅读理解题 ? Subject.ObjectiveEnum.否 : Subject.ObjectiveEnum.是;
        }

        private static Subject.SubjecttypeEnum? TypeFromTitle(string title)
        {
            string[] names = { "单选", "多选", "完形", "填空", "阅读", "简答", "判断" };
            Subject.SubjecttypeEnum[] types = { Subject.SubjecttypeEnum.单选题, Subject.SubjecttypeEnum.多选题, Subject.SubjecttypeEnum.完形填空题, Subject.SubjecttypeEnum.填空题, Subject.SubjecttypeEnum.阅读理解题, Subject.SubjecttypeEnum.简答题, Subject.SubjecttypeEnum.判断题 };
            // The lowest listed word found wins: "完形填空" holds 完形 before 填空 and gives 完形填空题.
            int i = Array.FindIndex(names, x => title.Contains(x));
            return i < 0 ? (Subject.SubjecttypeEnum?)null : types[i];
        }

        private static bool IsRight(string answer)
        {
            return answer == "对" || answer == "正确" || answer == "√";
        }

        private static bool IsWrong(string answer)
        {
            return answer == "错" || answer == "错误" || answer == "×";
        }

        private static List<char> AnswerLetters(string answer)
        {
            // The answer is upper-cased, so "ac" reads as A and C; repeated letters count once.
            return Regex.Matches((answer ?? "").ToUpper(), "[A-N]").Cast<Match>().Select(m => m.Value[0]).Distinct().ToList();
        }

        private static int BlankCount(string html)
        {
            // The blank count is the sum of the matches of both MatchArray blank patterns.
            return MatchContent.matchSpaceNum(MatchArray.matchSpaceNum, html ?? "") + MatchContent.matchSpaceNum(MatchArray.matchSpaceNum2, html ?? "");
        }

        /// <summary>
        /// The option labels in the text of the html (not inside tags), each at the start or after
        /// white space: the longest run A, B, C, … in order.
        /// </summary>
        public static List<SubjectOption> FindOptions(string html)
        {
            html = html ?? "";
            List<SubjectOption> found = new List<SubjectOption>();
            foreach (string pattern in new[] { MatchArray.matchSelectOption, MatchArray.matchSelectOption2 })
            {
                foreach (Match m in Regex.Matches(html, pattern))
                {
                    // Group 3 is the label when the pattern has it; otherwise the whole match is
                    // used.
                    Group label = m.Groups.Count > 3 ? m.Groups[3] : m.Groups[0];
                    int i = label.Index;
                    // A label inside a tag, where a "<" follows the last ">" before it, is
                    // skipped.
                    if (label.Length == 0 || html.LastIndexOf('<', i) > html.LastIndexOf('>', i)) continue;
                    // A label must open the html or follow white space, a tag's ">" or an entity's
                    // ";".
                    if (i > 0 && !char.IsWhiteSpace(html[i - 1]) && html[i - 1] != '>' && html[i - 1] != ';') continue;
                    found.Add(new SubjectOption { Index = i, Letter = label.Value.First(c => c >= 'A' && c <= 'N') });
                }
            }
            List<SubjectOption> best = new List<SubjectOption>(), run = null;
            // A run starts at A and grows only by the next letter, and >= keeps the later of equal
            // runs. So A B C A B C D gives the second run A–D, and A B D gives A–B.
            foreach (SubjectOption option in found.OrderBy(x => x.Index))
            {
                if (option.Letter == 'A') run = new List<SubjectOption>();
                else if (run == null || option.Letter != run.Last().Letter + 1) continue;
                run.Add(option);
                if (run.Count >= best.Count) best = run;
            }
            return best;
        }

        /// <summary>
        /// Fills subject.answers from its type: each option with isanswer, wrapping it in the content
        /// in &lt;check&gt; or &lt;nocheck&gt;; one answer a blank; 1 or 0 for 判断题; else the answer.
        /// </summary>
        public static void SubjectTypeMarkAndCreateOption(Subject subject)
        {
            if (subject.answers == null) subject.answers = new List<Answer>();
            string answer = subject.answer == null ? "" : (subject.answer.subjecttextanswer ?? "").Trim();
            string html = subject.subjecthtmlcontent ?? "";
            switch (subject.题目类型)
            {
                case Subject.SubjecttypeEnum.单选题:
                case Subject.SubjecttypeEnum.多选题:
                    List<SubjectOption> options = FindOptions(html);
                    List<char> letters = AnswerLetters(answer);
                    // Options are taken from last to first, so wrapping one in tags leaves the
                    // Index of earlier ones unchanged. Each answer is inserted at the front,
                    // keeping A first with numbers 1, 2, …
                    for (int i = options.Count - 1; i >= 0; i--)
                    {
                        // An option runs from its label to the next label, and the last one to the
                        // end of the content.
                        int start = options[i].Index, end = i + 1 < options.Count ? options[i + 1].Index : html.Length;
                        string tag = letters.Contains(options[i].Letter) ? "check" : "nocheck";
                        string option = html.Substring(start, end - start);
                        subject.answers.Insert(0, new Answer(TagsChecker.fix(option), tag == "check", i + 1));
                        html = html.Substring(0, start) + "<" + tag + ">" + option + "</" + tag + ">" + html.Substring(end);
                    }
                    subject.subjecthtmlcontent = html;
                    break;
                case Subject.SubjecttypeEnum.填空题:
                    // Blanks come from the answer html split on "|": "x|y" gives two answers, and
                    // an empty answer gives one empty answer.
                    string[] blanks = (subject.answer.subjecthtmlanswer ?? "").Split('|');
                    for (int i = 0; i < blanks.Length; i++)
                    {
                        subject.answers.Add(new Answer(TagsChecker.fix(blanks[i]), true, i + 1));
                    }
                    break;
                case Subject.SubjecttypeEnum.判断题:
                    // Gives 1 for an answer of right, otherwise 0.
                    subject.answers.Add(new Answer(IsRight(answer) ? "1" : "0", true, 1));
                    break;
                default:
                    subject.answers.Add(new Answer(subject.answer == null ? "" : subject.answer.subjecthtmlanswer, true, 1));
                    break;
            }
        }

        /// <summary>
        /// (blocking error, message, colour 1 green / 2 yellow / 3 red) for one subject; all is the
        /// whole subject list, in which its siblings are found.
        /// </summary>
        public static Tuple<bool, string, int> CheckSubjectType(Subject subject, List<Subject> all)
        {
            string html = subject.subjecthtmlcontent ?? "";
            Tuple<bool, string, int> ok = Tuple.Create(false, "", 1);
            // Checks stop at the first failure, with blocking reds before yellows.
            if (html.Contains(Players)) return ok;
            Func<string, Tuple<bool, string, int>> red = msg => Tuple.Create(true, msg, 3);
            Func<string, Tuple<bool, string, int>> yellow = msg => Tuple.Create(false, msg, 2);
            string answer = subject.answer == null ? "" : (subject.answer.subjecttextanswer ?? "").Trim();
            Subject.SubjecttypeEnum type = subject.题目类型;

            // An image alone counts as content.
            if (NoHTML(html).Trim() == "" && !html.Contains("<img")) return red("题干为空");
            // Level 1 or less means a big subject, which needs at least one question.
            if (subject.Level <= 1 && subject.ListChild.Count == 0) return red("大题下没有试题");
            if (subject.Level > 1)
            {
                if ((type == Subject.SubjecttypeEnum.阅读理解题 || type == Subject.SubjecttypeEnum.完形填空题) && subject.ListChild.Count == 0) return red(type + "没有小题");
                if (type == Subject.SubjecttypeEnum.单选题 || type == Subject.SubjecttypeEnum.多选题)
                {
                    List<char> options = FindOptions(html).Select(x => x.Letter).ToList();
                    if (options.Count < 2) return red("选择题的选项少于两个");
                    List<char> letters = AnswerLetters(answer);
                    // For example, options A–D with answer "AE" give 答案E不是选项.
                    if (letters.Any(x => !options.Contains(x))) return red("答案" + string.Concat(letters.Where(x => !options.Contains(x))) + "不是选项");
                    if (type == Subject.SubjecttypeEnum.单选题 && letters.Count > 1) return red("单选题有多个答案");
                }
                int blanks = BlankCount(html);
                if (type == Subject.SubjecttypeEnum.填空题 && blanks == 0) return red("填空题没有空");
                // A subject with sub-questions needs no answer of its own.
                if (subject.ListChild.Count == 0 && answer == "") return yellow("缺少答案");
                // For example, "a|b" counts two answers against the number of blanks.
                if (type == Subject.SubjecttypeEnum.填空题 && answer.Split('|').Length != blanks) return yellow("答案个数与空数不一致");
                if (type == Subject.SubjecttypeEnum.判断题 && !IsRight(answer) && !IsWrong(answer)) return yellow("判断题答案不是对或错");
            }
            Subject parent = Flatten(all).FirstOrDefault(x => !string.IsNullOrEmpty(subject.ParentId) && x.Id == subject.ParentId);
            // A top-level subject has an empty ParentId, so its siblings are the whole top-level
            // list.
            List<Subject> siblings = parent == null ? all : parent.ListChild;
            if (siblings.Count(x => x.套卷序号 == subject.套卷序号) > 1) return yellow("题号重复");
            return ok;
        }

        /// <summary>
        /// The text of the html, tags and comments removed and entities decoded.
        /// </summary>
        public static string NoHTML(string html)
        {
            if (string.IsNullOrEmpty(html)) return "";
            // Comments are removed first so that a ">" inside one doesn't leave its tail as text.
            string text = Regex.Replace(html, @"<!--[\s\S]*?-->", "");
            text = Regex.Replace(text, @"<[^>]*>", "");
            return WebUtility.HtmlDecode(text);
        }

        /// <summary>
        /// Html of a piece for upload: the check markers removed and the tags balanced; with isTrim
        /// empty paragraphs and the white space around are dropped.
        /// </summary>
        public static string ReplaceHTML(string html, bool isTrim)
        {
            if (html == null) return "";
            // Removes the check and nocheck tags that SubjectTypeMarkAndCreateOption wraps around
            // options.
            html = Regex.Replace(html, "</?(no)?check>", "");
            html = TagsChecker.fix(html);
            if (isTrim)
            {
                // Trimming drops paragraphs holding only spaces or &nbsp;.
                html = Regex.Replace(html, @"<p[^>]*>(\s|&nbsp;)*</p>", "", RegexOptions.IgnoreCase).Trim();
            }
            return html;
        }

        /// <summary>
        /// The plain text of a big subject's title.
        /// </summary>
        public static string ReplaceHTMLBigSub(string html, bool isTrim)
        {
            return NoHTML(ReplaceHTML(html, isTrim)).Trim();
        }
    }
}
