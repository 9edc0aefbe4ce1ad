/*
 * Hosts a Word document inside a user control. MainContent fills itself with a single WordBrowers
 * panel. WordBrowers starts one Word application on first use, keeps at most one document open in
 * it, and shuts both down in CloseWord.
 */
using System.Windows.Forms;
using Microsoft.Office.Interop.Word;

namespace MainContent
{
    /// <summary>
    /// 左侧面板：承载打开的word文档。
    /// </summary>
    public class MainContent : UserControl
    {
        public WordBrowers WordBrowers;

        public MainContent()
        {
            this.WordBrowers = new WordBrowers();
            this.WordBrowers.Dock = DockStyle.Fill;
            this.Controls.Add(this.WordBrowers);
        }
    }

    /// <summary>
    /// Keeps the Word application and the document opened in it.
    /// </summary>
    public class WordBrowers : Panel
    {
        private ApplicationClass wordApp;
        /// <summary>
        /// 当前打开的文档，未打开时为null
        /// </summary>
        public Document document;

        /// <summary>
        /// Word is started on the first call and reused afterwards. Any document already open is
        /// closed before the next one opens, so only one document is held at a time.
        /// </summary>
        public void LoadDocument(string path)
        {
            if (this.wordApp == null)
            {
                this.wordApp = new ApplicationClass();
            }
            if (this.document != null)
            {
                this.document.Close();
            }
            // Clearing the field before Open means that if Open throws, the field is null instead
            // of pointing at the document just closed.
            this.document = null;
            this.document = this.wordApp.Documents.Open(path);
        }

        /// <summary>
        /// The document is closed before Word quits. Both fields end up null, so a later
        /// LoadDocument starts a fresh Word instance.
        /// </summary>
        public void CloseWord()
        {
            if (this.document != null)
            {
                this.document.Close();
                this.document = null;
            }
            if (this.wordApp != null)
            {
                this.wordApp.Quit();
                this.wordApp = null;
            }
        }
    }
}
