// Stand-in for Internet Explorer's COM interop (SHDocVw, mshtml): IE is a host these machines
// lack. Navigate loads a local page and raises DocumentComplete; Document.getElementById gives
// elements whose setAttribute and click are kept; Visible = true writes the page, with those
// values and clicks, to "<page>.shown.html" beside it and logs its path. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace SHDocVw
{
    public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler(object pDisp, ref object URL);

    public class InternetExplorer
    {
        public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;
        public object Document { get; private set; }
        public string LocationURL { get; private set; }

        public void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
        {
            LocationURL = new Uri(Path.GetFullPath(URL)).LocalPath;
            Document = new mshtml.HTMLDocument(File.ReadAllText(LocationURL));
            object url = URL;
            if (DocumentComplete != null) DocumentComplete(this, ref url);
        }

        public bool Visible
        {
            get { return ShownPath != null; }
            set
            {
                if (!value || Document == null) return;
                ShownPath = Path.Combine(Path.GetDirectoryName(LocationURL), Path.GetFileNameWithoutExtension(LocationURL) + ".shown.html");
                File.WriteAllText(ShownPath, ((mshtml.HTMLDocument)Document).Render());
                Console.WriteLine("Internet Explorer shows " + ShownPath);
            }
        }

        /// <summary>The file that Visible = true wrote.</summary>
        public string ShownPath { get; private set; }
    }
}

namespace mshtml
{
    public class HTMLDocument
    {
        private readonly string html;
        private readonly Dictionary<string, IHTMLElement> elements = new Dictionary<string, IHTMLElement>();
        private readonly List<string> clicks = new List<string>();

        public HTMLDocument(string html) { this.html = html; }

        public IHTMLElement getElementById(string v)
        {
            if (!Regex.IsMatch(html, "\\bid=[\"']?" + Regex.Escape(v) + "[\"'\\s>]")) return null;
            if (!elements.ContainsKey(v)) elements[v] = new IHTMLElement(v, clicks);
            return elements[v];
        }

        /// <summary>The page with the attributes set on its elements, and their clicks run on load.</summary>
        internal string Render()
        {
            string page = html;
            foreach (IHTMLElement e in elements.Values)
            {
                Regex tag = new Regex("<[a-zA-Z]+[^>]*\\bid=[\"']?" + Regex.Escape(e.Id) + "[\"'\\s>][^>]*?(?=/?>)");
                page = tag.Replace(page, m => e.Attributes.Aggregate(m.Value, (t, a) =>
                    Regex.Replace(t, "\\s" + a.Key + "=(\"[^\"]*\"|'[^']*'|[^\\s>]*)", "") + " " + a.Key + "=\"" + WebUtility.HtmlEncode(a.Value) + "\""), 1);
            }
            string script = string.Concat(clicks.Select(id => "document.getElementById('" + id + "').click();"));
            return page.Replace("</body>", "<script>window.onload=function(){" + script + "};</script></body>");
        }
    }

    public class IHTMLElement
    {
        private readonly List<string> clicks;
        internal readonly string Id;
        internal readonly Dictionary<string, string> Attributes = new Dictionary<string, string>();

        internal IHTMLElement(string id, List<string> clicks)
        {
            Id = id;
            this.clicks = clicks;
        }

        public void setAttribute(string strAttributeName, object AttributeValue, int lFlags = 1)
        {
            Attributes[strAttributeName] = Convert.ToString(AttributeValue);
        }

        public void click() { clicks.Add(Id); }
    }
}
