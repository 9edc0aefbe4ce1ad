/*
 * Wraps the Windows Forms clipboard for reading and writing text, HTML and "Embed Source" data.
 * Each getter returns null when the clipboard lacks its format, and stream-based formats are
 * rewound and copied into byte arrays.
 */
namespace TorneBex.DJTool.code.tool
{
    using System;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;

    internal class ClipboardHelper
    {
        /// <summary>
        /// Writes the new data only when the format is already on the clipboard, and returns what
        /// was there; otherwise nothing is written and null is returned.
        /// </summary>
        public object SwapClipboardFormattedData(string format, object data)
        {
            object previous = null;
            if (Clipboard.ContainsData(format))
            {
                previous = Clipboard.GetData(format);
                Clipboard.SetData(format, data);
            }
            return previous;
        }
        //清空剪裁板
        public static void Clear()
        {
            Clipboard.Clear();
        }
        public static byte[] getClipboardEmbed()
        {
            if (Clipboard.ContainsData("Embed Source"))
            {
                MemoryStream stream = Clipboard.GetData("Embed Source") as MemoryStream;
                // Rewinds the stream so the whole payload is copied, not just what follows an
                // earlier read.
                stream.Position = 0L;
                byte[] buffer = new byte[stream.Length];
                stream.Read(buffer, 0, (int)stream.Length);
                return buffer;
            }
            return null;
        }

        public static void setClipboardEmbed(byte[] streamData)
        {
            MemoryStream data = new MemoryStream(streamData);
            Clipboard.SetData("Embed Source", data);
        }
        public static string getClipboardHtml()
        {
            IDataObject dataObject = Clipboard.GetDataObject();
            if (Clipboard.ContainsData(DataFormats.Html))
            {
                string html = dataObject.GetData(DataFormats.Html, true).ToString();
                
                MemoryStream stream = Clipboard.GetData("Html Format") as MemoryStream;
                stream.Position = 0L;
                byte[] buffer = new byte[stream.Length];
                stream.Read(buffer, 0, (int)stream.Length);
                // The raw clipboard bytes are decoded as UTF-8, and they include the clipboard's
                // header lines before the markup.
                html = Encoding.UTF8.GetString(buffer);
                //解析所需html段
                int htmlStart = html.IndexOf("<html");
                // Without an "<html" tag, the header text stays in the returned string.
                if (htmlStart >= 0)
                {
                    html = html.Substring(htmlStart);//版本声明未使用
                }
                return html;
            }
            else
            {
                return null;
            }
        }

        public static string getClipboardText()
        {
            if (Clipboard.ContainsData(DataFormats.Text))
            {
                String text = Clipboard.GetText();
                return text;
            }
            return null;
        }
    }
}
