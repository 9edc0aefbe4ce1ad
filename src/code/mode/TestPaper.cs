/*
 * Property bag for a paper's path, name, exam clip id, XueKe, XuekDuan and tag. PaperName, XueKe
 * and Tag wrap private fields, and the field Xueke differs from its property XueKe only in letter
 * case.
 */
using System;

namespace TorneBex.DJTool.code.mode
{
    public class TestPaper
    {
        #region 属性

        public String Path { get; set; }

        private String paperName;

        public String ExamClipId { get; set; }

        public String PaperName
        {
            get { return paperName; }
            set { paperName = value; }
        }
        private String source;

        private String Xueke;

        public String XueKe
        {
            get { return Xueke; }
            set { Xueke = value; }
        }

        public String XuekDuan { get; set; }

        private String tag;

        public String Tag
        {
            get { return tag; }
            set { tag = value; }
        }
        #endregion

    } 
}
