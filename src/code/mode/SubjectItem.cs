/*
 * Flat data record for one question: content and answer in HTML and text, score, sequence, option
 * count, answer options, and nested sub-questions in subSubjectItemList. The lists and most
 * strings start empty rather than null; subjecttype, subjectkinds and img start null.
 */
using System.Collections.Generic;

namespace TorneBex.DJTool.code.mode
{
    public class SubjectItem
    {
        public string subjecttype;
        public string subjecthtmlcontent = "";
        public string subjecttextcontent = "";
        public string answerhtmlcontent = "";
        public string answertextcontent = "";
        public float score;
        public int sequence;
        public int selectItemCount;
        public List<Answer> answers = new List<Answer>();
        public List<SubjectItem> subSubjectItemList = new List<SubjectItem>();
        public string subjectkinds;
        public int isobjective;
        public string[] img;
        public string questionthinking = "";
    }
}
