using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using TorneBex.DJTool.code.core;
using TorneBex.DJTool.code.tool;

namespace TorneBex.DJTool.code.util
{
    /// <summary>
    /// Html from Word: its images and audio copied into the upload folder, its markup cleaned, and
    /// for upload the uploaded files' URLs, option and blank markers put in.
    /// </summary>
    public class HtmlUtil
    {
        /// <summary>
        /// 上传文件夹，在程序目录下
        /// </summary>
        public static string uploadfile = "/uploadfile";
        private static readonly Regex ImgSrc = new Regex("(<img\\b[^>]*?\\bsrc=\")([^\"]+)(\")", RegexOptions.IgnoreCase);
        private static readonly Regex SoundFile = new Regex("(soundFile=)([^\"&]+)", RegexOptions.IgnoreCase);

        private static string CopyToUpload(string file)
        {
            string folder = Application.StartupPath + uploadfile;
            Directory.CreateDirectory(folder);
            string copy = Path.Combine(folder, Guid.NewGuid().ToString("N") + Path.GetExtension(file));
            File.Copy(file, copy);
            return copy;
        }

        private static string LocalPath(string src)
        {
            return src.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? new Uri(src).LocalPath : Uri.UnescapeDataString(src);
        }

        /// <summary>
        /// Copies each local image that the html shows into the upload folder under a unique name
        /// and points its src at the copy.
        /// </summary>
        public static void HtmlPictureMove(ref string html)
        {
            if (html == null) return;
            html = ImgSrc.Replace(html, m =>
            {
                string file = LocalPath(m.Groups[2].Value);
                if (m.Groups[2].Value.StartsWith("http", StringComparison.OrdinalIgnoreCase) || !File.Exists(file)) return m.Value;
                return m.Groups[1].Value + new Uri(CopyToUpload(file)).AbsoluteUri + m.Groups[3].Value;
            });
        }

        /// <summary>
        /// Copies each linked .mp3 (absolute, or relative to the paper's folder) into the upload
        /// folder and puts the marker $#copy#$ in place of the link. A missing file throws.
        /// </summary>
        public static void HtmlMp3Move(ref string html, string documentFolder)
        {
            if (html == null) return;
            html = Regex.Replace(html, "<a\\b[^>]*?\\bhref=\"([^\"]+\\.mp3)\"[^>]*>[\\s\\S]*?</a>", m =>
            {
                string file = LocalPath(m.Groups[1].Value);
                if (!Path.IsPathRooted(file)) file = Path.Combine(documentFolder ?? "", file);
                if (!File.Exists(file)) throw new FileNotFoundException("音频文件不存在", file);
                return "$#" + CopyToUpload(file) + "#$";
            }, RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Keeps what lies between StartFragment and EndFragment and drops Word's markup:
        /// comments, Office tags, class, lang and style attributes.
        /// </summary>
        public static string HtmlFragmentClear(string html)
        {
            if (string.IsNullOrEmpty(html)) return "";
            int start = html.IndexOf("<!--StartFragment-->");
            int end = html.IndexOf("<!--EndFragment-->");
            if (start >= 0 && end > start)
            {
                html = html.Substring(start + "<!--StartFragment-->".Length, end - start - "<!--StartFragment-->".Length);
            }
            html = Regex.Replace(html, @"<!--[\s\S]*?-->|</?(html|head|body|meta|link|style|xml)\b[^>]*>|</?\w+:\w+[^>]*>", "", RegexOptions.IgnoreCase);
            return Regex.Replace(html, "<[^>]+>", tag => Regex.Replace(tag.Value, "\\s(class|lang|style)=(\"[^\"]*\"|'[^']*'|[^\\s>]+)", "", RegexOptions.IgnoreCase));
        }

        /// <summary>
        /// Drops Word's bookmarks and the paragraphs that hold nothing.
        /// </summary>
        public static string htmlreplace(string html)
        {
            html = Regex.Replace(html, "<a name=[^>]*>(.*?)</a>", "$1", RegexOptions.IgnoreCase);
            return Regex.Replace(html, @"<p[^>]*>(\s|&nbsp;)*</p>\s*", "", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Points each image src whose file was uploaded at its URL and returns those file names.
        /// </summary>
        public static string[] imgSrcForName(ref string html, Dictionary<string, string> uploaded)
        {
            return ReplaceUploaded(ref html, ImgSrc, uploaded);
        }

        /// <summary>
        /// Points each player's soundFile whose file was uploaded at its URL and returns those file names.
        /// </summary>
        public static string[] Mp3SrcForName(ref string html, Dictionary<string, string> uploaded)
        {
            return ReplaceUploaded(ref html, SoundFile, uploaded);
        }

        private static string[] ReplaceUploaded(ref string html, Regex regex, Dictionary<string, string> uploaded)
        {
            List<string> names = new List<string>();
            html = regex.Replace(html ?? "", m =>
            {
                string name = Path.GetFileName(LocalPath(m.Groups[2].Value));
                if (!uploaded.ContainsKey(name)) return m.Value;
                names.Add(name);
                return m.Groups[1].Value + uploaded[name] + m.Groups[3].Value;
            });
            return names.Distinct().ToArray();
        }

        /// <summary>
        /// Puts MatchArray.Select_Option before each option label.
        /// </summary>
        public static string selectSubjectOptionMarkUpload(string html)
        {
            foreach (SubjectTool.SubjectOption option in SubjectTool.FindOptions(html).OrderByDescending(x => x.Index))
            {
                html = html.Insert(option.Index, MatchArray.Select_Option);
            }
            return html;
        }

        /// <summary>
        /// Turns each blank into MatchArray.Space_Num.
        /// </summary>
        public static string spacePlaceMarkUpLoad(string html)
        {
            html = Regex.Replace(html ?? "", MatchArray.matchSpaceNum2, MatchArray.Space_Num, RegexOptions.IgnoreCase);
            return Regex.Replace(html, MatchArray.matchSpaceNum, MatchArray.Space_Num, RegexOptions.IgnoreCase);
        }
    }
}
