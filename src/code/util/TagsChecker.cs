/*
 * Balances HTML-like tags in a string. getUnclosedTags scans the text once. It returns closing
 * tags that have no opener, and opening tags that are never closed. Quoted values and self-closing
 * tags are skipped. check reports whether both lists are empty, and fix wraps the string with the
 * tags needed to balance it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TorneBex.DJTool.code.util
{
    /// <summary>
    /// 解决单一标签无关闭时直接反向读会出现问题
    /// </summary>
    public class TagsChecker
    {
        /// <summary>
        /// Entries are always built from tag.ToString() and are never null, so the loop returns
        /// false whenever any opening tag is still unclosed.
        /// </summary>
        public static bool check(String str)
        {
            TagsList[] result = getUnclosedTags(str);
            if (result[0].Size != 0) {
                return false;
            }
            for (int i = 0; i < result[1].Size; i++)
            {
                if (result[1].get(i) != null)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Worked example: "a&lt;/b&gt;c&lt;i&gt;d" gives unopened ["b"] and unclosed ["i"], so the
        /// result is "&lt;b&gt;a&lt;/b&gt;c&lt;i&gt;d&lt;/i&gt;". Both lists are walked backwards,
        /// so the innermost tag is closed first.
        /// </summary>
        public static String fix(String str)
        {
            StringBuilder tags = new StringBuilder();
            TagsList[] result = getUnclosedTags(str);
            for (int i = result[0].Size - 1; i > -1; i--)
            {
                 tags.Append("<" + result[0].get(i) + ">");
            }
            tags.Append(str);
            for (int i = result[1].Size - 1; i > -1; i--)
            {
                String tag;
                if ((tag = result[1].get(i)) != null)
                {
	                tags.Append("</" + tag + ">");
                }
            }
            return tags.ToString();
        }

        /// <summary>
        /// Index 0 collects closing tags with no earlier matching opener. Index 1 holds opening
        /// tags still open at the end of the string.
        /// </summary>
        private static TagsList[] getUnclosedTags(String str)
        {
            StringBuilder tag = new StringBuilder();
            TagsList[] result = new TagsList[2];
            result[0] = new TagsList();
            result[1] = new TagsList();
            bool hasValueChar = false;//判断是否处于取值运算中	
            char val=' ', ch=' ', temp=' ';
            for (int i = 0; i < str.Length; ) 
            {
                ch = str[i++];
                // A quote outside a tag skips everything up to the next identical quote, so a '<'
                // inside quoted text is not read as a tag.
                if (ch == '\"' || ch == '\'') 
                {
                    hasValueChar = !hasValueChar;
                    val = ch;
                    if (hasValueChar) {
                        while (i < str.Length && str[i++] != val);
                        hasValueChar = false;
                    }
                } 
                else if (ch == '<' && i < str.Length) 
                {
                    ch = str[i++];
                    if (ch == '/' && i < str.Length) //如果是关闭标签
                    { 
                        ch = str[i++];
                        while (i < str.Length && ch != '>') 
                        {
                            tag.Append(ch);
                            ch = str[i++];
                        }
                        // The first equal open name is removed, whatever its position, so
                        // "<a><b></a>" leaves only "b" open.
                        if (!result[1].remove(tag.ToString()))
                        {
                            //如果不成功就添加左标签
                            result[0].add(tag.ToString());
                        }
                        tag.Remove(0, tag.Length);
                    } 
                    else 
                    {
                        temp = ch; 
                        // The tag name ends at white space or '>', so attributes are not part of the
                        // name.
                        while (i < str.Length && !char.IsWhiteSpace(ch) && ch != '>') 
                        {
                            tag.Append(ch);
                            temp = ch;
                            ch = str[i++];
                        }
                        // Skips attributes up to '>'. Quoted values are jumped over so that a '>'
                        // inside them does not end the tag.
                        while (i < str.Length && ch != '>') 
                        {
                            temp = ch;
                            ch = str[i++];
                            if (ch == '\"' || ch == '\'') 
                            {
                                hasValueChar = !hasValueChar;
                                val = ch;
                                if (hasValueChar) 
                                {
                                    while (i < str.Length && str[i++] != val) ;
                                    if (i < str.Length) 
                                    {
                                        ch = str[i++];
                                        hasValueChar = false;
                                    }
                                }
                            }
                        }
                        // temp is the character just before '>'. "<br />" and "<br/>" have '/'
                        // there and count as self-closing, so they are not recorded. A tag cut off
                        // by the end of the string has no '>' and is also not recorded.
                        if (temp != '/' && ch=='>')
                        {
                            result[1].add(tag.ToString());
                        }
                        tag.Remove(0, tag.Length);
                    }
                }
            }
            return result;
        }
    }
    
}
