// Replacement for the lame_enc wrapper library (WaveLib.WaveStream, Yeti.MMedia.Mp3), outside code
// that no registry serves: WaveStream reads a RIFF WAV; Mp3Writer encodes its PCM to MP3 through
// Debian's libmp3lame.so.0.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace WaveLib
{
    public class WaveFormat
    {
        public short wFormatTag;
        public short nChannels;
        public int nSamplesPerSec;
        public int nAvgBytesPerSec;
        public short nBlockAlign;
        public short wBitsPerSample;
    }

    /// <summary>The PCM data of a RIFF WAV file.</summary>
    public class WaveStream
    {
        private readonly Stream stream;
        private readonly long dataStart, dataLength;

        public WaveStream(string fileName)
        {
            stream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            BinaryReader reader = new BinaryReader(stream);
            if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "RIFF") throw new InvalidDataException("Not a RIFF file");
            reader.ReadInt32();
            if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "WAVE") throw new InvalidDataException("Not a WAVE file");
            while (true)
            {
                string chunk = Encoding.ASCII.GetString(reader.ReadBytes(4));
                long size = reader.ReadUInt32();
                if (chunk == "fmt ")
                {
                    Format = new WaveFormat
                    {
                        wFormatTag = reader.ReadInt16(),
                        nChannels = reader.ReadInt16(),
                        nSamplesPerSec = reader.ReadInt32(),
                        nAvgBytesPerSec = reader.ReadInt32(),
                        nBlockAlign = reader.ReadInt16(),
                        wBitsPerSample = reader.ReadInt16(),
                    };
                    stream.Position += size - 16 + (size & 1);
                }
                else if (chunk == "data")
                {
                    dataStart = stream.Position;
                    dataLength = Math.Min(size, stream.Length - dataStart);
                    break;
                }
                else
                {
                    stream.Position += size + (size & 1);
                }
            }
        }

        public WaveFormat Format { get; private set; }
        /// <summary>
        /// The library's WaveStream is a Stream; this class is not, and offers only Read, Format
        /// and Close.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            return stream.Read(buffer, offset, (int)Math.Min(count, Math.Max(0, dataStart + dataLength - stream.Position)));
        }

        public void Close() { stream.Close(); }
    }
}

namespace Yeti.MMedia.Mp3
{
    public class Mp3WriterConfig
    {
        public Mp3WriterConfig(WaveLib.WaveFormat format, int bitRate = 128)
        {
            Format = format;
            BitRate = bitRate;
        }
        public WaveLib.WaveFormat Format { get; private set; }
        public int BitRate { get; private set; }
    }

    /// <summary>Encodes 16-bit PCM written to it into MP3 on the given stream.</summary>
    public class Mp3Writer
    {
        private const string Lame = "libmp3lame.so.0";
        [DllImport(Lame)] private static extern IntPtr lame_init();
        [DllImport(Lame)] private static extern int lame_set_in_samplerate(IntPtr gfp, int rate);
        [DllImport(Lame)] private static extern int lame_set_num_channels(IntPtr gfp, int channels);
        [DllImport(Lame)] private static extern int lame_set_brate(IntPtr gfp, int brate);
        [DllImport(Lame)] private static extern int lame_init_params(IntPtr gfp);
        [DllImport(Lame)] private static extern int lame_encode_buffer(IntPtr gfp, short[] left, short[] right, int samples, byte[] mp3buf, int size);
        [DllImport(Lame)] private static extern int lame_encode_buffer_interleaved(IntPtr gfp, short[] pcm, int samples, byte[] mp3buf, int size);
        [DllImport(Lame)] private static extern int lame_encode_flush(IntPtr gfp, byte[] mp3buf, int size);
        [DllImport(Lame)] private static extern int lame_close(IntPtr gfp);

        private readonly Stream output;
        private readonly int channels;
        private IntPtr lame;

        public Mp3Writer(Stream output, Mp3WriterConfig config)
        {
            if (config.Format.wBitsPerSample != 16) throw new ArgumentException("Only 16-bit PCM is encoded");
            this.output = output;
            channels = config.Format.nChannels;
            lame = lame_init();
            lame_set_in_samplerate(lame, config.Format.nSamplesPerSec);
            lame_set_num_channels(lame, channels);
            lame_set_brate(lame, config.BitRate);
            if (lame_init_params(lame) < 0) throw new InvalidOperationException("lame_init_params failed");
        }

        /// <summary>One second of 16-bit samples at 44.1 kHz, a whole number of sample frames.</summary>
        public int OptimalBufferSize { get { return 44100 * 2 * channels; } }

        public void Write(byte[] buffer, int index, int count)
        {
            short[] pcm = new short[count / 2];
            Buffer.BlockCopy(buffer, index, pcm, 0, pcm.Length * 2);
            int samples = pcm.Length / channels;
            byte[] mp3 = new byte[samples * 5 / 4 + 7200];
            int written = channels == 1 ? lame_encode_buffer(lame, pcm, pcm, samples, mp3, mp3.Length)
                : lame_encode_buffer_interleaved(lame, pcm, samples, mp3, mp3.Length);
            if (written < 0) throw new IOException("lame_encode_buffer failed: " + written);
            output.Write(mp3, 0, written);
        }

        public void Close()
        {
            if (lame == IntPtr.Zero) return;
            byte[] mp3 = new byte[7200];
            output.Write(mp3, 0, lame_encode_flush(lame, mp3, mp3.Length));
            lame_close(lame);
            lame = IntPtr.Zero;
            output.Close();
        }
    }
}
