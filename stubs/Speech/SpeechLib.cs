// Stand-in for Windows speech (SAPI COM, SpeechLib): a host these machines lack. It offers the
// voices "Microsoft Anna - English (United States)" (espeak-ng en-us) and "Microsoft Lili -
// Chinese (China)" (espeak-ng cmn); Speak into an SpFileStream runs espeak-ng to write that WAV.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace SpeechLib
{
    public enum SpeechVoiceSpeakFlags { SVSFDefault = 0, SVSFlagsAsync = 1 }

    public enum SpeechStreamFileMode { SSFMOpenForRead = 0, SSFMOpenReadWrite = 1, SSFMCreate = 2, SSFMCreateForWrite = 3 }

    public enum SpeechAudioFormatType { SAFTDefault = -1, SAFT22kHz16BitMono = 22, SAFT48kHz16BitStereo = 39 }

    public class SpObjectToken
    {
        internal readonly string Description, EspeakVoice;
        internal SpObjectToken(string description, string espeakVoice)
        {
            Description = description;
            EspeakVoice = espeakVoice;
        }
        public string GetDescription(int Locale = 0) { return Description; }
    }

    public class ISpeechObjectTokens
    {
        private readonly SpObjectToken[] tokens;
        internal ISpeechObjectTokens(SpObjectToken[] tokens) { this.tokens = tokens; }
        public int Count { get { return tokens.Length; } }
        public SpObjectToken Item(int Index) { return tokens[Index]; }
    }

    public class SpAudioFormat
    {
        public SpeechAudioFormatType Type { get; set; }
    }

    public class SpFileStream
    {
        internal string FileName;
        public SpFileStream() { Format = new SpAudioFormat(); }
        public SpAudioFormat Format { get; set; }
        /// <summary>
        /// Only the name is kept: the file is made when Speak runs espeak-ng, not on Open as in
        /// SAPI, and Close does nothing.
        /// </summary>
        public void Open(string FileName, SpeechStreamFileMode FileMode = SpeechStreamFileMode.SSFMOpenForRead, bool DoEvents = false)
        {
            this.FileName = FileName;
        }
        public void Close() { }
    }

    public class SpVoice
    {
        private static readonly SpObjectToken[] voices =
        {
            new SpObjectToken("Microsoft Anna - English (United States)", "en-us"),
            new SpObjectToken("Microsoft Lili - Chinese (China)", "cmn"),
        };
        private Process process;

        public SpVoice() { Voice = voices[0]; }
        public SpObjectToken Voice { get; set; }
        /// <summary>SAPI's rate, -10 to 10; 0 is espeak-ng's 175 words a minute.</summary>
        public int Rate { get; set; }
        public SpFileStream AudioOutputStream { get; set; }

        /// <summary>
        /// Both attribute filters are ignored and both voices are returned, where SAPI returns only
        /// the matching tokens.
        /// </summary>
        public ISpeechObjectTokens GetVoices(string RequiredAttributes = "", string OptionalAttributes = "")
        {
            return new ISpeechObjectTokens(voices);
        }

        public int Speak(string Text, SpeechVoiceSpeakFlags Flags = SpeechVoiceSpeakFlags.SVSFDefault)
        {
            string textFile = Path.GetTempFileName();
            File.WriteAllText(textFile, Text, new UTF8Encoding(false));
            // The stream's Format.Type is not passed on, so the WAV is in espeak-ng's own format,
            // not the one SAPI would write.
            ProcessStartInfo info = new ProcessStartInfo("espeak-ng",
                string.Format("-v {0} -s {1} -w \"{2}\" -f \"{3}\"", Voice.EspeakVoice, 175 + Rate * 15, AudioOutputStream.FileName, textFile));
            info.UseShellExecute = false;
            info.CreateNoWindow = true;
            process = Process.Start(info);
            process.EnableRaisingEvents = true;
            process.Exited += (s, e) => File.Delete(textFile);
            if ((Flags & SpeechVoiceSpeakFlags.SVSFlagsAsync) == 0) WaitUntilDone(-1);
            return 1;
        }

        public bool WaitUntilDone(int msTimeout)
        {
            return process == null || process.WaitForExit(msTimeout < 0 ? int.MaxValue : msTimeout);
        }
    }
}
