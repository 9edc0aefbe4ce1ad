/*
 * Regex helpers that test text against arrays of patterns, building each Regex case-insensitive on
 * every call. Patterns are tried in array order and the first one that matches decides the result,
 * so their order matters. The match overloads report whether any pattern hits, the matchRe
 * overloads return a named group from the chosen pattern, and matchAnswer and matchSpaceNum count
 * hits. The groups "pre", "sequence" and "title" must be defined by the patterns themselves; a
 * group a pattern lacks yields an empty Value, so prelength becomes 0 and the returned string is
 * "".
 */
using System;
using System.Text.RegularExpressions;
namespace TorneBex.DJTool.code.core
{
    class MatchContent
    {

        /// <summary>
        /// 判断text是否符合正则匹配数组里面的任意一个正则表达式并且获取匹配数组的个数
        /// </summary>
        /// <param name="matcharr">regular expression array </param>
        /// <param name="text"></param>
        /// <param name="prelength">获取匹配的长度</param>
        /// <returns></returns>
        public static bool match(String[] matcharr, String text, ref int prelength)
        {
            for (int i = 0; i < matcharr.Length; i++)
            {
                Regex reg = new Regex(matcharr[i], RegexOptions.IgnoreCase);
                if (text != null && reg.IsMatch(text))
                {
                    Match result = reg.Match(text);
                    // prelength is reset to 0 on each miss, so after a false result it is 0.
                    prelength = result.Groups["pre"].Value.Length;
                    return true;
                }
                else
                {
                    prelength = 0;
                }
            }
            return false;
        }

        public static string matchRe(String[] matcharr, String text, ref int prelength)
        {
            for (int i = 0; i < matcharr.Length; i++)
            {
                Regex reg = new Regex(matcharr[i], RegexOptions.IgnoreCase);
                if (text != null && reg.IsMatch(text))
                {
                    Match result = reg.Match(text);
                    string re = result.Groups["pre"].Value;
                    // With several patterns, a hit is rejected when the character right after the
                    // "pre" length is a half- or full-width comma, and the next pattern is tried
                    // instead. For example, in "1，2" with pre "1", the character at index 1 is
                    // "，", so the loop continues.
                    if (matcharr.Length > 1)
                    {
                        if (text.Length != re.Length)
                        {
                            string pm = text.Substring(re.Length, 1);
                            if (pm == "," || pm == "，")
                            {
                                // If every matching pattern is rejected this way, null is returned
                                // and prelength keeps whatever the last miss, or the caller, left
                                // in it.
                                continue;
                            }
                            else
                            {
                                prelength = re.Length;
                                return result.Groups["sequence"].Value;
                            }
                        }
                        else
                        {
                            prelength = re.Length;
                            return result.Groups["sequence"].Value;
                        }
                    }
                    else
                    {
                        prelength = re.Length;
                        return result.Groups["sequence"].Value;
                    }

                }
                else
                {
                    prelength = 0;
                }
            }
            return null;
        }

        public static bool match(String[] matcharr, String text)
        {
            for (int i = 0; i < matcharr.Length; i++)
            {
                Regex reg = new Regex(matcharr[i], RegexOptions.IgnoreCase);
                // text must not be null here, because Regex.IsMatch throws on null input.
                if (reg.IsMatch(text))
                {
                    return true;
                }
            }
            return false;
        }

        public static string matchRe(String[] matcharr, String text)
        {
            for (int i = 0; i < matcharr.Length; i++)
            {
                Regex reg = new Regex(matcharr[i], RegexOptions.IgnoreCase);
                if (reg.IsMatch(text))
                {
                    Match result = reg.Match(text);
                    return result.Groups["title"].Value;
                }
            }
            // Returns "" rather than null when no pattern matches, unlike the ref overload of
            // matchRe.
            return "";
        }

        public static int matchAnswer(String[] matcharr, String text)
        {
            int count = 0;
            for (int i = 0; i < matcharr.Length; i++)
            {
                Regex reg = new Regex(matcharr[i], RegexOptions.IgnoreCase);
                // Hits are summed over all patterns, so text matched by two patterns counts twice;
                // with the pattern \d, "A1B2" gives 2.
                count += reg.Matches(text).Count;
            }
            return count;
        }
        public static int matchSpaceNum(string matchreg, String text)
        {
            Regex reg = new Regex(matchreg, RegexOptions.IgnoreCase);
            int count = reg.Matches(text).Count;
            if (count > 0)
            {
                return count;
            }
            else
            {
                return 0;
            }
        }
    }
}
