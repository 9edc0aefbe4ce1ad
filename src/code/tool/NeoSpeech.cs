/*
 * Builds a lookup from NeoSpeechVoiceType to the installed SAPI voice token, so speech tasks can
 * pick a voice by enum value rather than by name. InitNeoSpeechVoices asks SAPI for every
 * installed voice, keeps those whose description is in a fixed list of seven names, and maps each
 * to its enum value; GetVoice then reads that map. InitNeoSpeechVoices has to run before any
 * GetVoice call, since the property is null until then.
 */
namespace TorneBex.DJTool.code.tool
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using SpeechLib;
    using log4net;

    public class NeoSpeech
    {
        /// <summary>
        /// 日志
        /// </summary>
        private static ILog log = LogManager.GetLogger("Daily.Logging");
        /// <summary>
        /// 语音库数据字典
        /// </summary>
        public static Dictionary<NeoSpeechVoiceType, SpObjectToken> NeoSpeechVoices { get; set; }
        /// <summary>
        /// Throws KeyNotFoundException when the requested voice was not found during
        /// initialisation, and fails on a null map if initialisation never ran.
        /// </summary>
        public static SpObjectToken GetVoice(NeoSpeechVoiceType voicetype)
        {
            return NeoSpeechVoices[voicetype];
        }

        public static void InitNeoSpeechVoices()
        {
            // Set to an empty map first so that, if the scan below throws, callers see no voices
            // rather than a partial or stale map; the filled map is swapped in only after the loop
            // finishes.
            NeoSpeechVoices = new Dictionary<NeoSpeechVoiceType, SpObjectToken>();

            try
            {
                Dictionary<NeoSpeechVoiceType, SpObjectToken> dic = new Dictionary<NeoSpeechVoiceType, SpObjectToken>();

                SpVoice voice = new SpVoice();
                //获取语音引擎设置的所有语音库


                string[] voiceNames = new string[] { 
                     "VW Julie", 
                     "VW Kate", 
                     "VW Paul", 
                     "VW Liang", 
                     "VW Hui", 
                     "Microsoft Lili - Chinese (China)", 
                     "Microsoft Anna - English (United States)" 
                 };


                NeoSpeechVoiceType t = NeoSpeechVoiceType.Julie;

                ISpeechObjectTokens tokens = voice.GetVoices(string.Empty, string.Empty);
                string[] desc = new string[tokens.Count];
                for (int i = 0; i < tokens.Count; i++)
                {
                    // A description counts only if it matches a list entry exactly, character for
                    // character; voices with any other description are skipped.
                    desc[i] = tokens.Item(i).GetDescription(1033);
                    if (voiceNames.Contains(desc[i]))
                    {
                        switch (desc[i])
                        {
                            case "VW Julie":
                                t = NeoSpeechVoiceType.Julie;
                                break;
                            case "VW Kate":
                                t = NeoSpeechVoiceType.Kate;
                                break;
                            case "VW Paul":
                                t = NeoSpeechVoiceType.Paul;
                                break;
                            case "VW Liang":
                                t = NeoSpeechVoiceType.Liang;
                                break;
                            case "VW Hui":
                                t = NeoSpeechVoiceType.Hui;
                                break;
                            case "Microsoft Lili - Chinese (China)":
                                t = NeoSpeechVoiceType.Lili;
                                break;
                            case "Microsoft Anna - English (United States)":
                                t = NeoSpeechVoiceType.Anna;
                                break;

                            default:
                                t = NeoSpeechVoiceType.Julie;
                                break;
                        }

                        
                        // Add throws if two installed tokens map to the same enum value, which
                        // sends control to the catch and leaves the map empty.
                        dic.Add(t, tokens.Item(i));
                    }

                }
                NeoSpeechVoices = dic;
            }
            catch (Exception e)
            {
                log.Error("-------------------------------初始化语音识别-------------------------------");
                log.Error("方法名：InitNeoSpeechVoices，时间：" + DateTime.Now.ToString());
                log.Error(e.Message);
            }
        }
    }
}
