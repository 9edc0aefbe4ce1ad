/*
 * Renders one piece of text to speech into FileName plus ".wav", converts that to FileName plus
 * ".mp3" and deletes the WAV, so FileName is a path without an extension. The voice comes from
 * NeoSpeech, so its voice map must be filled first.
 */
namespace TorneBex.DJTool.code.tool
{
    using System;
    using System.Runtime.InteropServices;
    using SpeechLib;
    using System.IO;

    public class SpeechTask
    {
        public string FileName { get; set; }
        public string Text { get; set; }
        public NeoSpeechVoiceType VoiceType { get; set; }
        public int Rate { get; set; }
        public void Run()
        {
            //初始化语音引擎对象
            SpVoice voice = new SpVoice();
            voice.Voice = NeoSpeech.GetVoice(VoiceType);
            voice.Rate = Rate;
            //创建输出文件流对象
            SpFileStream fileStream = new SpFileStream();
            try
            {
                //设置输出文件流的声音格式
                fileStream.Format.Type = SpeechAudioFormatType.SAFT48kHz16BitStereo;
                //打开一个输出文件流
                fileStream.Open(FileName + ".wav", SpeechStreamFileMode.SSFMCreateForWrite, true);
                //让语音引擎把语音输出到文件流中
                voice.AudioOutputStream = fileStream;
                //开始朗读
                voice.Speak(Text, SpeechVoiceSpeakFlags.SVSFlagsAsync);
                //等待朗读结束
                voice.WaitUntilDone(-1);
                //关闭文件流
                fileStream.Close();

                System.Threading.Thread.Sleep(100);

                // Wav2Mp3 logs and swallows its own failures, so the WAV is deleted below even
                // when no MP3 was produced.
                MP3Engine.Wav2Mp3(FileName + ".wav", FileName + ".mp3");

                File.Delete(FileName + ".wav");
            }
            catch (COMException e)
            {
                // On a COM error the output stream is closed before the exception goes on to
                // SpeechProcessor's worker, which logs it.
                fileStream.Close();
                throw e;
            }
        }
    }
}
