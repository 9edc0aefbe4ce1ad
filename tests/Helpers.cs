/*
 * Shared test harness: one collection fixture copies stubs/data into a fresh temp directory,
 * starts the Python server on port 8090 with it, and routes web requests there through the default
 * proxy. Every AppTest is in the "app" collection, so all of them share that one server, and with
 * parallelization off they run one after another. AppTest shows MainForm and runs a UI timer that
 * answers modal dialogs whenever the test pumps messages. Call and Field reach private members by
 * walking the type hierarchy. Docx builds small .docx packages from paragraphs and tables.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security;
using System.Threading;
using System.Windows.Forms;
using TorneBex.DJTool;
using TorneBex.DJTool.forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the platform server stand-in on port 8090 (the port LoginConfig.xml names) with a
    /// fresh copy of stubs/data, and routes the update address to it as a proxy.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public static readonly string Repo = FindRepo();
        /// <summary>
        /// A unique directory per fixture, so the server's writes never touch stubs/data and
        /// separate runs cannot collide.
        /// </summary>
        public readonly string Data = Path.Combine(Path.GetTempPath(), "djtool-data-" + Guid.NewGuid().ToString("N"));
        private readonly Process server;

        public ServerFixture()
        {
            // Keeps the relative layout: stubs/data/a/b.xml becomes Data/a/b.xml, because the
            // Substring drops the source root plus one separator character.
            foreach (string file in Directory.GetFiles(Path.Combine(Repo, "stubs", "data"), "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(Data, file.Substring(Path.Combine(Repo, "stubs", "data").Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            server = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(Repo, "stubs", "server.py") + "\" 8090 \"" + Data + "\"") { UseShellExecute = false });
            // Waits for the port to accept a connection, for up to 100 tries about 100 ms apart,
            // or roughly ten seconds; the constructor carries on either way.
            for (int i = 0; i < 100; i++)
            {
                // A successful connect disposes the client and leaves the loop; a refused
                // connection throws SocketException and the loop sleeps and tries again.
                try { using (new TcpClient("127.0.0.1", 8090)) break; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            // Any WebRequest without its own proxy is sent to the server with the full remote URL;
            // the true argument makes local addresses bypass it.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:8090", true);
            log4net.Config.XmlConfigurator.Configure();
        }

        private static string FindRepo()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs", "server.py"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }

        public void Dispose()
        {
            // Runs pending finalizers before the server is killed and Data is deleted recursively.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            server.Kill();
            Directory.Delete(Data, true);
        }
    }

    /// <summary>
    /// xUnit creates one ServerFixture for every test class in this collection and passes it to
    /// their constructors.
    /// </summary>
    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<ServerFixture> { }

    /// <summary>
    /// A test of the running program: a shown MainForm, the settings as shipped, every message box
    /// recorded and answered OK, other modal dialogs handed to OnDialog.
    /// </summary>
    [Collection("app")]
    public abstract class AppTest : IDisposable
    {
        protected readonly List<string> Messages = new List<string>();
        /// <summary>
        /// Receives each modal dialog that is not a message box; returning true means it took the
        /// dialog, and the default declines all of them.
        /// </summary>
        protected Func<Form, bool> OnDialog = f => false;
        protected MainForm Main;
        protected readonly ServerFixture Server;
        /// <summary>
        /// A WinForms timer ticks on the UI thread, and also inside a modal dialog's message loop,
        /// so a dialog opened by a blocked click handler still gets answered.
        /// </summary>
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
        private readonly HashSet<Form> handled = new HashSet<Form>();

        protected AppTest(ServerFixture server)
        {
            Server = server;
            // Every test starts from the shipped LoginConfig.xml; true lets the copy overwrite the
            // file.
            File.Copy(Path.Combine(ServerFixture.Repo, "src", "LoginConfig.xml"), Application.StartupPath + "/LoginConfig.xml", true);
            // These static fields, like the browser's Scripts list, keep their values across tests
            // in one process, so each test clears them.
            PaperInfoForm.static_postpaperrequest = string.Empty;
            PaperInfoForm.static_userid = string.Empty;
            Mono.WebKit.WebBrowser.Scripts.Clear();
            timer.Tick += (s, e) =>
            {
                // A snapshot via ToList, since answering a dialog can close it and change
                // OpenForms during the loop.
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && !handled.Contains(f)).ToList())
                {
                    handled.Add(form);
                    // The type is matched by its name and its text is read through a private
                    // field, because neither of them is public.
                    if (form.GetType().Name == "MessageBoxForm")
                    {
                        Messages.Add((string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
                        // Setting DialogResult on a modal form closes it.
                        form.DialogResult = DialogResult.OK;
                    }
                    else if (!OnDialog(form))
                    {
                        // A declined dialog leaves the set, so later ticks offer it again, for
                        // example after Open has replaced OnDialog.
                        handled.Remove(form);
                    }
                }
            };
            // The timer starts before MainForm is created, so dialogs raised while it loads and
            // shows are answered too.
            timer.Start();
            Main = new MainForm();
            Main.Show();
            Pump();
        }

        /// <summary>
        /// Runs the message loop for ms milliseconds (300 by default), so timers and BeginInvoke
        /// callbacks get their turn.
        /// </summary>
        public static void Pump(int ms = 300)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public static object Call(object target, string method, params object[] args)
        {
            // Takes the first method that matches both name and parameter count, searching from
            // the most derived type upward.
            MethodInfo m = Types(target).SelectMany(t => t.GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance))
                .First(x => x.Name == method && x.GetParameters().Length == args.Length);
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        public static T Field<T>(object target, string name)
        {
            // GetField does not return private fields declared in base classes, so each type in
            // the chain is asked in turn; First throws if none declares the field.
            return (T)Types(target).Select(t => t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)).First(f => f != null).GetValue(target);
        }

        private static IEnumerable<Type> Types(object target)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType) yield return t;
        }

        public static Control Find(Control parent, string name)
        {
            return parent.Controls.Find(name, true).First();
        }

        protected void Click(string button)
        {
            // The argument names a click handler on MainForm, which is called with a null sender.
            Call(Main, button, null, EventArgs.Empty);
            Pump();
        }

        /// <summary>Runs action on the dialog once the tick that found it has returned.</summary>
        protected static bool Later(Form form, Action action)
        {
            // BeginInvoke queues the action, so it runs only after the Tick handler has returned;
            // returning true marks the dialog as handled.
            form.BeginInvoke(action);
            return true;
        }

        /// <summary>Fills the login dialog and presses 登录.</summary>
        protected static void Login(Form form, string account, string password)
        {
            Find(form, "textBoxAccount").Text = account;
            Find(form, "textBoxPassword").Text = password;
            ((Button)Find(form, "buttonLogin")).PerformClick();
        }

        /// <summary>打开word through the program's own file dialog, answered with path.</summary>
        protected void Open(string path)
        {
            OpenFileDialog dialog = Field<OpenFileDialog>(Main, "openFileDialog1");
            // OnDialog is wrapped only for this click; other dialogs still reach the previous
            // handler.
            Func<Form, bool> previous = OnDialog;
            OnDialog = form =>
            {
                if (form.GetType().Name != "DialogForm") return previous(form);
                // Fills the file name box of the dialog's form and presses its open button, the
                // same path a user's click would take.
                Field<ComboBox>(dialog, "fileNameComboBox").Text = path;
                Call(dialog, "OnClickOpenSaveButton", null, EventArgs.Empty);
                return true;
            };
            Click("buttonOpen_Click");
            // Restored only once Click has returned, by which time the file dialog has already
            // been answered inside the handler.
            OnDialog = previous;
        }

        protected Microsoft.Office.Interop.Word.Document Document
        {
            get { return Field<MainContent.MainContent>(Main, "mainContent").WordBrowers.document; }
        }

        protected List<TorneBex.DJTool.code.mode.Subject> Subjects
        {
            get { return Field<List<TorneBex.DJTool.code.mode.Subject>>(Main, "listSubject"); }
        }

        public virtual void Dispose()
        {
            // The timer stops first, so no dialog is answered while the forms close.
            timer.Stop();
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList()) form.Close();
            // Modal dialogs that the program closes but never disposes would otherwise be
            // finalized after the runner has shut the drawing library down.
            foreach (Form form in handled) form.Dispose();
            Main.Dispose();
            Pump(100);
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
    }

    /// <summary>Writes a .docx: a string is a paragraph, a string[][] a table, "IMG:text" a paragraph ending in a picture.</summary>
    public static class Docx
    {
        public static string Write(params object[] blocks)
        {
            // Each call writes a new file with a unique name in the temp directory.
            string path = Path.Combine(Path.GetTempPath(), "paper-" + Guid.NewGuid().ToString("N") + ".docx");
            string body = string.Concat(blocks.Select(b => b is string[][] rows
                ? "<w:tbl>" + string.Concat(rows.Select(r => "<w:tr>" + string.Concat(r.Select(c => "<w:tc>" + Paragraph(c) + "</w:tc>")) + "</w:tr>")) + "</w:tbl>"
                : Paragraph((string)b)));
            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                Entry(zip, "word/document.xml", "<w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"><w:body>" + body + "</w:body></w:document>");
                // Every package carries this relationship and the image, even without an IMG
                // block, so any blip can use rIdImg.
                Entry(zip, "word/_rels/document.xml.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rIdImg\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/image\" Target=\"media/image1.png\"/></Relationships>");
                // A blank 4×4 bitmap saved as PNG.
                using (Bitmap bitmap = new Bitmap(4, 4))
                using (Stream png = zip.CreateEntry("word/media/image1.png").Open())
                {
                    bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                }
            }
            return path;
        }

        private static string Paragraph(string text)
        {
            string picture = text.StartsWith("IMG:") ? "<w:r><w:drawing><a:blip xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" r:embed=\"rIdImg\"/></w:drawing></w:r>" : "";
            // The text is XML-escaped after the prefix is cut: "IMG:Fig a<b" becomes the text "Fig
            // a&lt;b" followed by the picture run.
            return "<w:p><w:r><w:t xml:space=\"preserve\">" + SecurityElement.Escape(text.StartsWith("IMG:") ? text.Substring(4) : text) + "</w:t></w:r>" + picture + "</w:p>";
        }

        private static void Entry(ZipArchive zip, string name, string xml)
        {
            // Disposing the writer flushes and closes the entry, which Create mode requires before
            // the next entry is opened.
            using (StreamWriter writer = new StreamWriter(zip.CreateEntry(name).Open()))
            {
                writer.Write(xml);
            }
        }

        /// <summary>Two sections: choices with answers, blanks with answers, question 4 without one.</summary>
        public static string Paper(params object[] tail)
        {
            // The tail blocks follow question 4, so a test can add more questions or tables after
            // it.
            return Write(new object[]
            {
                "期中测试卷",
                "一、单项选择题",
                "1. I ___ a student.",
                "A. am  B. is  C. are  D. be",
                "答案：A",
                "2. She ___ my sister.",
                "A. am  B. is  C. are  D. be",
                "答案：B",
                "二、填空题",
                "3. The sky is ____.",
                "答案：blue",
                "4. Two and two make ____.",
            }.Concat(tail).ToArray());
        }
    }
}
