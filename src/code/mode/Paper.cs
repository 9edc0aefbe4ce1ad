/*
 * Data holder for a paper: papername, xueduan, xueke, tag, examclipid and user fields, plus its
 * top-level questions in bigSubject, which starts as an empty list.
 */
using System.Collections.Generic;

namespace TorneBex.DJTool.code.mode
{
    public class Paper
    {
        public string papername;
        public int xueduan;
        public string xueke;
        public string tag;

        public string examclipid;
        public int UserID;
        public string UserName;
        public List<SubjectItem> bigSubject = new List<SubjectItem>();
    }
}
