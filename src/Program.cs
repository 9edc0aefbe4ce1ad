using System;
using System.Windows.Forms;
using TorneBex.DJTool.code.tool;

namespace TorneBex.DJTool
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            // The logger "Daily.Logging" writes to the file set in app.config.
            log4net.Config.XmlConfigurator.Configure();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
            // The speech queue runs on a foreground thread, so it is stopped for the process to end.
            SpeechProcessor.Instance.IsRunning = false;
        }
    }
}
