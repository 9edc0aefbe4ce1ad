/*
 * Scans a Word document's paragraphs for question headings and for the reference-answer heading,
 * and records where each match sits. Each match becomes a SubjectInfo holding its paragraph index
 * and character range. Headings are matched by MatchContent.match, first against the caller's
 * patterns and then against MatchArray.publicAnswer. Paragraphs inside any table are dropped
 * through checkThisContentIsInTable. The scan stops at the first reference-answer paragraph, and
 * the results are ordered by CompareSubJectInfo.
 */
using System;
using System.Collections.Generic;
using TorneBex.DJTool.code.mode;
using Microsoft.Office.Interop.Word;
using TorneBex.DJTool.code.core;

namespace TorneBex.DJTool.code.core
{
    public class MartianSpot
    {
        public List<SubjectInfo> subjectSpot(Document doc, string[] matchArray)
        {
            List<SubjectInfo> SubjectInfoList = new List<SubjectInfo>();
            int count = doc.Paragraphs.Count;
            for (int i = 0; i < count; i++)
            {
                // Word's Paragraphs collection is 1-based, so item i+1 is read, while
                // paragraphsNum keeps the 0-based i.
                object text = doc.Paragraphs[i + 1].Range.Text;
                // Paragraphs of three characters or fewer are skipped; an empty paragraph is just
                // its mark "\r", length 1.
                if (text.ToString().Length > 3)
                {
                    // TrimStart with an empty char array trims leading white space before the
                    // patterns are tried.
                    bool judege = MatchContent.match(matchArray, text.ToString().TrimStart(new char[] { }));
                    if (judege)
                    {
                        //查找每一数组起始下标 及题目的范围
                        SubjectInfo info = new SubjectInfo();
                        info.paragraphsNum = i;
                        info.paragraphsStart = doc.Paragraphs[i + 1].Range.Start;
                        info.paragraphsEnd = doc.Paragraphs[i + 1].Range.End;
                        if (checkThisContentIsInTable(info.paragraphsStart, doc))
                        {
                            SubjectInfoList.Add(info);
                        }
                    }

                    // A paragraph that matches both the caller's patterns and the reference-answer
                    // pattern is added twice, once from each check.
                    bool judegepublic = MatchContent.match(MatchArray.publicAnswer, text.ToString().TrimStart(new char[] { }));
                    if (judegepublic)
                    {
                        SubjectInfo publicpanswerinfo = new SubjectInfo();
                        publicpanswerinfo.paragraphsNum = i;
                        publicpanswerinfo.paragraphsStart = doc.Paragraphs[i + 1].Range.Start;
                        publicpanswerinfo.paragraphsEnd = doc.Paragraphs[i + 1].Range.End;
                        if (checkThisContentIsInTable(publicpanswerinfo.paragraphsStart, doc))
                        {
                            SubjectInfoList.Add(publicpanswerinfo);
                        }
                        // The loop ends here even when the answer paragraph was inside a table and
                        // not added, so no paragraph after the first reference-answer heading is
                        // examined.
                        break;
                    }
                }
            }

            SubjectInfoList.Sort(CompareSubJectInfo);
            return SubjectInfoList;
        }
        /// <summary>
        /// Null sorts first. Otherwise entries are ordered by character start, with ties broken by
        /// paragraph index; for example, starts 120 and 45 put the 45 entry first.
        /// </summary>
        public static int CompareSubJectInfo(SubjectInfo x, SubjectInfo y)
        {
            if (x == null)
            {
                if (y == null)
                {
                    return 0;
                }
                return -1;
            }
            if (y == null)
            {
                return 1;
            }

            int result = x.paragraphsStart.CompareTo(y.paragraphsStart);
            if (result != 0)
            {
                return result;
            }
            return x.paragraphsNum.CompareTo(y.paragraphsNum);
        }
        /// <summary>
        /// A start equal to a table's Start counts as inside, one equal to its End as outside.
        /// Every table in the document is checked on each call.
        /// </summary>
        public static bool checkThisContentIsInTable(int start, Microsoft.Office.Interop.Word.Document doc)
        {
            Tables tables = doc.Tables;
            foreach (Microsoft.Office.Interop.Word.Table table in tables)
            {
                if (table.Range.Start <= start && start < table.Range.End)
                {
                    // False means the position falls inside a table, so callers that keep entries
                    // only on true keep text outside tables.
                    return false;
                }
            }
            return true;
        }
    }
}
