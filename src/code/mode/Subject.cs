/*
 * A question node in a tree, with HTML and text content, type, objective flag, score, answer
 * options, an AnswerContent and child questions in ListChild. The 题目类型 setter keeps
 * answer.selectType equal to the type's enum name and creates the AnswerContent if needed. The 答案
 * getter creates one lazily from the current type. Setting 答案 recomputes its plain text from its
 * HTML through SubjectTool.NoHTML.
 */
using System;
using System.Collections.Generic;

namespace TorneBex.DJTool.code.mode
{
    public class Subject
    {
        public string subjecthtmlcontent;//题干内容
        public string subjecttextcontent;//纯文本内容
        public int rangestart;//题干纯文本长度
        public int rangeend;//纯文本长度
        /// <summary>
        /// Reads and writes the private sequence field.
        /// </summary>
        public int 套卷序号
        {
            get { return sequence; }
            set { sequence = value; }
        }
        public enum ObjectiveEnum
        {
            否 = 0,
            是 = 1
        }

        /// <summary>
        /// No member has the value 7; casting 7 to this enum gives an unnamed value whose ToString
        /// is "7".
        /// </summary>
        public enum SubjecttypeEnum
        {
            单选题 = 1,
            多选题 = 2,
            填空题 = 3,
            完形填空题 = 4,
            阅读理解题 = 5,
            简答题 = 6,
            判断题 = 8,          
        }

        /// <summary>
        /// Until they are set, a new Subject is objective (是), worth 1 point and of type 单选题.
        /// </summary>
        ObjectiveEnum isobjective = ObjectiveEnum.是;
        float score = 1;
        string subjectname;
        int sequence;
        public List<Subject> ListChild
        {
            get { return listChild; }
            set { listChild = value; }
        }
        /// <summary>
        /// Starts null, unlike listChild, which starts as an empty list.
        /// </summary>
        public List<Answer> answers { get; set; }
        public AnswerContent answer;
        List<Subject> listChild = new List<Subject>();
        public string ErrorMsg
        {
            get;
            set;
        }
        public string questionthinking = "";
        /// <summary>
        /// 标记颜色 默认为0为默认，1为绿色，2为黄色，3为红色
        /// </summary>
        public int ColorState { get; set; }
        /// <summary>
        /// 识别状态0为正常题目，1为暂时没法识别的题目，2为已修正的题目
        /// </summary>
        public int State { get; set; }
        /// <summary>
        /// 是否隐藏标记删除按钮
        /// </summary>
        public bool IsHiddenDelete { get; set; }

        #region BaseEntity
        /// <summary>
        /// 父级节点
        /// </summary>
        public string ParentId { get; set; }
        /// <summary>
        /// 题目Id
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 标识只在客户端 自己生成
        /// </summary>
        public string Index { get; set; }
        /// <summary>
        /// 层次结构1级
        /// </summary>
        public int Level { get; set; }
        /// <summary>
        /// 题目次序
        /// </summary>
        public int OrderNo { get; set; }
        
        #endregion
        /// <summary>
        /// 题目类型
        /// </summary>
        SubjecttypeEnum subjecttype = SubjecttypeEnum.单选题;
        public SubjecttypeEnum 题目类型
        {
            get { return subjecttype; }
            // The type is stored first, then mirrored into the answer; setting 填空题 leaves
            // selectType as "填空题".
            set { subjecttype = value; if (answer == null)
                {
                    answer = new AnswerContent(value.ToString());
                }
                else
                {
                    answer.selectType = value.ToString();
                }
            }
        }
        /// <summary>
        /// 答案
        /// </summary>
        public AnswerContent 答案
        {
            get
            {
                // Created on first read, so the getter never returns null.
                if (answer == null)
                {
                    answer = new AnswerContent(subjecttype.ToString());
                }
                return answer;
            }
            set
            {
                // value must not be null, because its fields are written on the next line; any
                // subjecttextanswer it already carried is replaced by the text stripped from its
                // HTML.
                answer = value;
                answer.subjecttextanswer = TorneBex.DJTool.code.tool.SubjectTool.NoHTML(answer.subjecthtmlanswer);
            }
        }
        /// <summary>
        /// 客观题
        /// </summary>
        public ObjectiveEnum 客观题
        {
            get { return isobjective; }
            set { isobjective = value; }
        }
        /// <summary>
        /// 分值
        /// </summary>
        public float 分值
        {
            get { return score; }
            set { score = value; }
        }
    }
}
