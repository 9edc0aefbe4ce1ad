/*
 * Opens Word documents through Office interop and runs search-and-replace rules read from
 * FilterTemplate.xml in the application's startup folder. characterReplace takes a document that
 * is already open, such as one from openDocument, finds the rule group whose id matches classtype,
 * and runs one replace-all over the whole content for each child rule.
 */
using System.Windows.Forms;
using System.Xml;
using Microsoft.Office.Interop.Word;

namespace TorneBex.DJTool.code
{
    public class WordHelper
    {
        /**打开文档**/
        public static _Document openDocument(string filename, bool visible)
        {
                // Every call starts a new Word application instance, and this method never quits
                // it.
                _Application _word = new ApplicationClass();
                _word.Visible = visible; //display the word instance
                _Document doc = _word.Documents.Open(filename);
                return doc;
        }
        /**驱动打开文档**/
        public static _Document openDocument(string filename)
        {
            return openDocument(filename, true);
        }

        public static void characterReplace(string classtype, ref Microsoft.Office.Interop.Word.Document document)
        {
            object missing = System.Reflection.Missing.Value;
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(Application.StartupPath + "/FilterTemplate.xml");
            // GetElementById only matches attributes declared as ID type, for example by a DTD. If
            // nothing matches, baseNode is null and the next line throws.
            XmlNode baseNode = xmlDoc.GetElementById(classtype);
            XmlNodeList nodelist = baseNode.ChildNodes;
            
            for (int i = 0; i < nodelist.Count; i++)
            {
                XmlNode node = nodelist[i];
                // Each rule needs Replace and ReplaceFor child elements. A missing one makes
                // SelectSingleNode return null, and InnerText then throws.
                object oldValue = node.SelectSingleNode("Replace").InnerText;
                object newValue = node.SelectSingleNode("ReplaceFor").InnerText;
                object regex = WdReplace.wdReplaceAll;
                object is_regex = true;
                document.Content.Find.ClearFormatting();

                Microsoft.Office.Interop.Word.Find find = document.Content.Find;
                // is_regex fills the fourth argument, MatchWildcards, so Replace uses Word
                // wildcard syntax rather than .NET regex. regex fills the eleventh argument,
                // Replace, with replace-all.
                find.Execute(ref oldValue, ref missing, ref missing, ref is_regex, ref missing, ref missing, ref missing, ref missing, ref missing, ref newValue, ref regex, ref missing, ref missing, ref missing, ref missing);

            }
        }
    }
}
