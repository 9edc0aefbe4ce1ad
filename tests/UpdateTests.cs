using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    public class UpdateTests : AppTest
    {
        public UpdateTests(ServerFixture server) : base(server) { }

        private string[] ShowUpdate()
        {
            // ShowUpdate records the two version labels, the message and whether Update is
            // enabled, then closes the dialog; seen stays null if the dialog never appears.
            string[] seen = null;
            OnDialog = form => form is TorneBex.DJTool.forms.Update && Later(form, () =>
            {
                seen = new[] { Find(form, "labelVersion").Text, Find(form, "labelServerVersion").Text, Find(form, "labelMsg").Text, Find(form, "buttonUpdate").Enabled.ToString() };
                form.Close();
            });
            Click("toolStripMenuItemUpdate_Click");
            return seen;
        }

        [Fact]
        public void Update_ComparesThisVersionWithTheServers()
        {
            // With equal versions, Update is disabled; with a newer server version, it is enabled.
            Assert.Equal(new[] { "当前版本：1.0.0.0", "最新版本：1.0.0.0", "当前已是最新版本。", "False" }, ShowUpdate());

            string serverVersion = Path.Combine(Server.Data, "tool", "DJToolSetup.txt");
            File.WriteAllText(serverVersion, "1.2.0.0");
            try
            {
                Assert.Equal(new[] { "当前版本：1.0.0.0", "最新版本：1.2.0.0", "有新版本，点击【更新】下载安装。", "True" }, ShowUpdate());
            }
            finally
            {
                File.WriteAllText(serverVersion, "1.0.0.0");
            }
        }

        [Fact]
        public void Start_WithANewerVersion_AsksAndShowsTheUpdateOnTheMainFormsThread()
        {
            bool? otherThread = null;
            OnDialog = form =>
            {
                if (!(form is TorneBex.DJTool.forms.Update)) return false;
                // False means the dialog's handle belongs to the thread running this handler,
                // which the assertion requires.
                otherThread = form.InvokeRequired;
                return Later(form, form.Close);
            };
            string serverVersion = Path.Combine(Server.Data, "tool", "DJToolSetup.txt");
            File.WriteAllText(serverVersion, "1.2.0.0");
            try
            {
                using (TorneBex.DJTool.MainForm started = new TorneBex.DJTool.MainForm())
                {
                    started.Show();
                    // Waits at most 50 × 200 ms = 10 seconds for the dialog to appear.
                    for (int i = 0; i < 50 && otherThread == null; i++) Pump(200);
                }
            }
            finally
            {
                File.WriteAllText(serverVersion, "1.0.0.0");
            }

            Assert.Contains("当前导卷工具并不是最新版本，是否更新为最新版本", Messages);
            Assert.False(otherThread);
        }
    }
}
