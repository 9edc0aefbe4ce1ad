/*
 * Holds the regex patterns and placeholder strings used to recognise parts of a question, mostly
 * as static fields that other code reads directly. Creating an instance with a template id loads
 * SpotTemplate.xml from the application start folder and picks the element with that id. It then
 * overwrites the static blank and option patterns, the big-question prefixes, the answer keywords
 * and the nested SubjectStructure. Because these fields are static, the most recently created
 * instance sets them for every caller, and the built-in defaults apply only until then.
 */
using System;
using System.Xml;
using System.Windows.Forms;

namespace TorneBex.DJTool.code.core
{
    public class MatchArray
    {
        public const string Select_Option = "<tornebex type=selectoption></tornebex>";
        public const string Space_Num = "{#blank#}{#/blank#}";
        /// <summary>
        /// This is a string.Format pattern in which doubled braces print as single ones, so
        /// string.Format(Space_Num_Replace, 3) gives "{#blank#}3{#/blank#}".
        /// </summary>
        public const string Space_Num_Replace = "{{#blank#}}{0}{{#/blank#}}";
        /// <summary>
        /// Space_Before and Space_End also use doubled braces; those become single braces only when
        /// the strings are passed through string.Format.
        /// </summary>
        public const string Space_Before = "{{#blank#}}";
        public const string Space_End = "{{#/blank#}}";
        public static string[] publicAnswer = new string[] { "参考答案" };
        /// <summary>
        /// Matches a run of at least three underscores: "___" matches, "__" does not.
        /// </summary>
        public static string matchSpaceNum = "([_]{3,})";
        /// <summary>
        /// Matches a &lt;u&gt; element, with or without attributes, whose content is three or more
        /// white-space characters.
        /// </summary>
        public static string matchSpaceNum2 = @"(<u[^>]*>[\s]{3,}</u[ ]*>)";
        /// <summary>
        /// Matches an option letter A to N followed by a period, a full-width period or 、,
        /// optionally preceded by spaces or &amp;nbsp;; "  B．" matches.
        /// </summary>
        public static string matchSelectOption = "((&nbsp;)|[\\s])*([A-N]{1}[\\s]*?[\\.\\．、]{1})";
        /// <summary>
        /// Matches an option letter in half- or full-width parentheses, such as "（C）".
        /// </summary>
        public static string matchSelectOption2 = "((&nbsp;)|[\\s])*([(（]{1}[A-N]{1}[)）]{1})";

        /// <summary>
        /// The lazy [\s\S]*? takes each underlined span separately instead of one span running from
        /// the first &lt;u&gt; to the last &lt;/u&gt;.
        /// </summary>
        public static string matchClozeTest = @"(<u[^>]*>[\s\S]*?</u[^>]*>)";
        public static string[] selectanswercount = new string[] { @"([\d])" };
        private static string[] bigSubjectPre;

        public static string[] BigSubjectPre
        {
            get { return bigSubjectPre; }
            set { bigSubjectPre = value; }
        }
        private static SubjectStructure subjectPreStructure;

        internal static SubjectStructure SubjectPreStructure
        {
            get { return subjectPreStructure; }
            set { subjectPreStructure = value; }
        }

        private static string[] answer;

        public static string[] Answer
        {
            get { return answer; }
            set { answer = value; }
        }



        /// <summary>
        /// Text must start with those two characters, then optional digits, one or more half- or
        /// full-width colons, and at least one more character.
        /// </summary>
        public static string[] answerSpot = new string[]{@"^\u7B54\u6848[\d]*[:：]+[\s\S]+"};//答案关键词集合


        public MatchArray(string id)
        {
            XmlDocument doc = new XmlDocument();
            // XmlDocument.GetElementById finds only attributes declared of ID type, for example by
            // a DTD in the file; if no element matches, it returns null and the following
            // SelectSingleNode call throws.
            doc.Load(Application.StartupPath + "/SpotTemplate.xml");

            XmlElement select_template = doc.GetElementById(id);

            XmlNode spaceNumMatch = select_template.SelectSingleNode("matchSpaceNum");
            XmlNode spaceNumMatch2 = select_template.SelectSingleNode("matchSpaceNum2");
            XmlNode selectMatch = select_template.SelectSingleNode("matchSelectOption");
            XmlNode selectMatch2 = select_template.SelectSingleNode("matchSelectOption2");

            matchSpaceNum = spaceNumMatch.InnerText;
            matchSpaceNum2 = spaceNumMatch2.InnerText;
            matchSelectOption = selectMatch.InnerText;
            matchSelectOption2 = selectMatch2.InnerText;

            XmlNode bigSubjectpre = select_template.SelectSingleNode("bigSubjectPre");
            // A plain comma split with no trimming: "a, b" gives "a" and " b".
            bigSubjectPre = bigSubjectpre.InnerText.Split(new char[]{','});


            XmlNode answer = select_template.SelectSingleNode("answer");
            MatchArray.answer = answer.InnerText.Split(new char[] { ',' });

            XmlNode subjectstructure = select_template.SelectSingleNode("SubjectStructure");
            subjectPreStructure = InitSubjectStructure(subjectstructure);
        }


        /// <summary>
        /// Builds one link per nested SubjectStructure element, calling itself on the child so the
        /// chain is as deep as the XML.
        /// </summary>
        private SubjectStructure InitSubjectStructure(XmlNode xmlnode)
        {
            XmlNode subject = xmlnode.SelectSingleNode("subjectPre");
            string[] subjectPre = subject.InnerText.Split(new char[] { ',' });

            XmlElement elementnode = xmlnode as XmlElement;
            // GetAttribute returns "" for a missing attribute, and Convert.ToInt16 throws on that,
            // so every level needs an integer subjectlevel within Int16 range.
            int subjectlevel = Convert.ToInt16(elementnode.GetAttribute("subjectlevel"));

            XmlNode childsubject = xmlnode.SelectSingleNode("SubjectStructure");
            SubjectStructure childsubjectstructure = null;
            // Recursion stops at a child element that is missing or has empty text, which leaves
            // the deepest link's child null.
            if (childsubject != null && !childsubject.InnerText.Equals(""))
            {
                childsubjectstructure = InitSubjectStructure(childsubject);
            }
            else
            {
                childsubjectstructure = null;
            }

            return new SubjectStructure(subjectPre, subjectlevel, childsubjectstructure);
        }
    }


    /// <summary>
    /// One level of question numbering: its prefix strings, its level number, and the next deeper
    /// level or null.
    /// </summary>
    class SubjectStructure
    {
        public SubjectStructure() { }
        public SubjectStructure(string[] subjectPre, int subjectlevel, SubjectStructure childsubjectStructure)
        {
            this.subjectPre = subjectPre;
            this.subjectlevel = subjectlevel;
            this.childsubjectStructure = childsubjectStructure;
        }
        public int subjectlevel;
        public string[] subjectPre;
        public SubjectStructure childsubjectStructure;
    }
}
