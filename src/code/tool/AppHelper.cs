/*
 * Reports the running assembly's file version and compares it with a version string downloaded
 * from the update server to decide whether an update is needed.
 */
using System;
using System.Reflection;
using System.Diagnostics;
using System.Net;

namespace TorneBex.DJTool.code.tool
{
    public class AppHelper
    {

        public static String AppVersion
        {
            get
            {
                // FileVersion is read from the assembly file on disk, and IsUpdateSoft later
                // parses this string as a System.Version.
                return FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion.ToString();
            }
        }

        static WebClient webClient = new WebClient();
        /// <summary>
        /// 验证软件是否更新(同步服务器版本)
        /// </summary>
        public static Boolean IsUpdateSoft 
        {
            get
            {
                try
                {
                    Version serverVersion = new Version(webClient.DownloadString("http://updates.example/examination/tool/DJToolSetup.txt").Trim());
                    Version currentVerion = new Version(AppVersion);
                    if (currentVerion >= serverVersion)
                    {
                        return false;//软件不需要更新
                    }
                    else
                    {
                        return true;//需要更新
                    }
                }
                catch
                {
                    return false;//不更新
                }
            }
        }
     }
}
