/*
 * Reads text-to-speech settings from the tts-configuration section of the application
 * configuration, loaded once per instance.
 */
using System.Configuration;
using System.Collections.Specialized;

namespace TorneBex.DJTool.code.tool
{
    public class TTSConfig
    {
        private NameValueCollection TTSSection = (NameValueCollection)ConfigurationManager.GetSection("tts-configuration");
        public string GetMediaUrl()
        {
            return TTSSection["MediaUrl"];
        }
        public string GetSavePath()
        {
            return TTSSection["SavePath"];
        }
        public int GetRate()
        {
            // Throws if Rate is missing or is not an integer.
            return int.Parse(TTSSection["Rate"]);
        }
 

    }
}
