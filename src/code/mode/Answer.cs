/*
 * One answer option, holding its content, whether it is correct, and its sort position; the
 * constructor defaults to correct and position 1.
 */
using System;

namespace TorneBex.DJTool.code.mode
{
   public class Answer
    {
       public Answer() { }
       public Answer(String content,bool isanswer=true,int sort=1) {
           this.content = content;
           this.isanswer = isanswer;
           this.sort = sort;
       }
       public string content="";
       public bool isanswer;
       public int sort;
    }
}
