/*
 * Converts a WAV file on disk into an MP3 file by reading the WAV in chunks and handing each chunk
 * to an Mp3Writer configured from the WAV's own format. SpeechTask.Run calls it after speech has
 * been rendered to WAV.
 */
using System;
using WaveLib;
using System.IO;
using Yeti.MMedia.Mp3;
using log4net;

namespace TorneBex.DJTool.code.tool
{
    public class MP3Engine
    {
        /// <summary>
        /// 日志
        /// </summary>
        private static ILog log = LogManager.GetLogger("Daily.Logging");
        /// <summary>
        /// wav文件转换为mp3
        /// </summary>
        /// <param name="InFile">wav文件全名</param>
        /// <param name="OutFile">mp3文件全名</param>
        public static void Wav2Mp3(string InFile, string OutFile)
        {
            // The input is opened outside the try blocks, so a missing or unreadable WAV reaches
            // the caller as an exception instead of being logged.
            WaveStream inStream = new WaveStream(InFile);
            Mp3WriterConfig oConfig = new Mp3WriterConfig(inStream.Format);
            try
            {
                // Failures while encoding are logged and the partial MP3 is deleted; the caller
                // gets no exception and finds no MP3.
                try
                {
                    //将wav文件保存为Mp3格式
                    Mp3Writer writer = new Mp3Writer(new FileStream(OutFile, FileMode.Create), oConfig);
                    try
                    {
                        // The buffer size comes from the writer; each read returns up to that many
                        // bytes, and only the count actually read is written, so a short final
                        // chunk is not padded.
                        byte[] data = new byte[writer.OptimalBufferSize];
                        int count = 0;
                        while ((count = inStream.Read(data, 0, data.Length)) > 0)
                        {
                            writer.Write(data, 0, count);
                        }
                    }
                    finally
                    {
                        writer.Close();
                    }
                }
                catch (Exception e)
                {
                    log.Error("-------------------------------wav转mp3-------------------------------");
                    log.Error("方法名：Wav2Mp3，时间：" + DateTime.Now.ToString());
                    log.Error(e.Message);
                    File.Delete(OutFile);
                }
            }
            finally
            {
                inStream.Close();
            }
        }
    }
}
