/*
 * Reads and writes the Windows Forms clipboard in four ways: raw "Embed Source" bytes, the HTML
 * fragment, plain text, and a swap of the data stored under one format. Each getter first checks
 * that its format is present and returns null when it is not. The methods keep no state of their
 * own; the system clipboard is the only thing they share.
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace 导卷工具.code.core
{
    class ClipboardHelper
    {
        /// <summary>
        /// Writes only when the format is already on the clipboard: it then returns the old object
        /// and puts data in its place. If the format is absent, it returns null and leaves the
        /// clipboard unchanged.
        /// </summary>
        public Object SwapClipboardFormattedData(String format, Object data)
        {
            Object obj = null; //前一个剪贴板内容

            //将当前剪贴板内容保存（如果用于是写入剪贴板，否则不用保存）
            if (Clipboard.ContainsData(format))
            {
                obj = Clipboard.GetData(format);//获取数据
                Clipboard.SetData(format, data);//将剪切板的内容修改为指定数据
            }

            return obj;
        }



        public static byte[] getClipboardEmbed()
        {
            if (Clipboard.ContainsData("Embed Source")) //其他类型可以参考:DataFormats
            {
                System.IO.MemoryStream mem = Clipboard.GetData("Embed Source") as System.IO.MemoryStream;
                // The stream is rewound before reading because its position may not be at the
                // start; the whole stream is then copied into one array of its length.
                mem.Position = 0;
                byte[] b = new byte[mem.Length];
                mem.Read(b, 0, (int)mem.Length);
                return b;
            }
            else
            {
                return null;
            }
        }

        public static void setClipboardEmbed(byte[] b)
        {
            System.IO.MemoryStream mem = new System.IO.MemoryStream(b);
            Clipboard.SetData("Embed Source",mem); //其他类型可以参考:DataFormats
        }


        public static String getClipboardHtml()
        {
            IDataObject data = Clipboard.GetDataObject();
            if (Clipboard.ContainsData(DataFormats.Html))
            {
                String text = data.GetData(DataFormats.Html, true).ToString();
                System.IO.MemoryStream mem = Clipboard.GetData("Html Format") as System.IO.MemoryStream;
                mem.Position = 0;
                byte[] b = new byte[mem.Length];
                mem.Read(b, 0, (int)mem.Length);
                // The HTML clipboard format is UTF-8 encoded and begins with a plain-text header
                // of offsets, so the bytes are decoded as UTF-8.
                String txt = System.Text.Encoding.UTF8.GetString(b);
                // Everything before the first "<html" is cut off, which drops that header, so the
                // clipboard HTML is expected to contain "<html".
                txt = txt.Substring(txt.IndexOf("<html"));
                return txt;
            }
            else
            {
                return null;
            }
        }

        public static String getClipboardText()
        {
            if (Clipboard.ContainsData(DataFormats.Text))
            {
                String text = Clipboard.GetText();
                return text;
            }
            else
            {
                return null;
            }
        }
    }
}
