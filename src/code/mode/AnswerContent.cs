/*
 * Stores a question's answer as the question type's name plus HTML and plain-text forms. ToString
 * gives a short preview for display.
 */
using System;

namespace TorneBex.DJTool.code.mode
{
	/// <summary>
	/// 题目解析
	/// </summary>
	public class AnswerContent
	{
		public string selectType = "";
		public string subjecthtmlanswer = "";
		public string subjecttextanswer = "";

		public AnswerContent() { }
		public AnswerContent(string selectType)
		{
			this.selectType = selectType;
		}
		public AnswerContent(string selectType, string subjecthtmlanswer, byte[] subjectbinaryanswer, string subjecttextanswer)
		{
			this.selectType = selectType;
			this.subjecthtmlanswer = subjecthtmlanswer;
			this.subjecttextanswer = subjecttextanswer;
		}

		/// <summary>
		/// Returns "(...)" when there is no text answer; otherwise it returns the text, cut to its
		/// first 10 characters plus ".." when it is longer than that. A 14-character answer shows
		/// its first 10 characters followed by "..".
		/// </summary>
		public override string ToString()
		{
			String subjecttextanswer = "(...)";
			if (!string.IsNullOrEmpty(this.subjecttextanswer))
			{
				subjecttextanswer = this.subjecttextanswer;
				if (subjecttextanswer.Length > 10)
				{
					subjecttextanswer = subjecttextanswer.Substring(0, 10) + "..";
				}
			}
			return subjecttextanswer;
		}

	}
}
