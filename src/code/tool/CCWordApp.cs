/*
 * Writes into a Word document at the application's current selection and reads answer tables from
 * it. SetFont, SetFontSize, InsertText and InsertLineBreak all act on the selection, so fonts
 * apply to text typed after them. Each TypeText or TypeParagraph moves the cursor on.
 * AnswerTableToParagraph reads any table it is given, without using the selection.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Word;

namespace TorneBex.DJTool.code.tool
{
    /// <summary>
    /// Writes at the Word selection and reads answer tables.
    /// </summary>
    public class CCWordApp
    {
        private _Application wordApp;
        private Document document;

        public CCWordApp(_Application wordApp, Document document)
        {
            this.wordApp = wordApp;
            this.document = document;
        }

        /// <summary>
        /// 答案表格转为段落：题号行下面是答案行，成对出现。返回按题号排序的 "题号.答案"。
        /// 题号、答案等表头单元格跳过。
        /// </summary>
        public List<string> AnswerTableToParagraph(Table table)
        {
            SortedDictionary<int, string> answers = new SortedDictionary<int, string>();
            // Rows are read in pairs from row 1: the number row at row and its answer row at row +
            // 1. Stopping below Rows.Count keeps row + 1 in range. For example, a 4-row table
            // reads rows 1 and 3 as numbers and rows 2 and 4 as answers.
            for (int row = 1; row < table.Rows.Count; row += 2)
            {
                for (int col = 1; col <= table.Columns.Count; col++)
                {
                    int number;
                    // Header cells such as 题号 don't parse as integers and are skipped. A repeated
                    // number keeps its last answer.
                    if (int.TryParse(CellText(table, row, col), out number))
                    {
                        answers[number] = CellText(table, row + 1, col);
                    }
                }
            }
            return answers.Select(x => x.Key + "." + x.Value).ToList();
        }

        private static string CellText(Table table, int row, int col)
        {
            // Word ends a cell's range text with a carriage return and the character \a, so both
            // are stripped.
            return table.Cell(row, col).Range.Text.Replace("\r", "").Replace("\a", "").Trim();
        }

        public void SetFont(string fontName = "宋体")
        {
            wordApp.Selection.Font.Name = fontName;
        }

        public void SetFontSize(float size)
        {
            wordApp.Selection.Font.Size = size;
        }

        public void InsertText(string text)
        {
            wordApp.Selection.TypeText(text);
        }

        public void InsertLineBreak()
        {
            wordApp.Selection.TypeParagraph();
        }
    }
}
