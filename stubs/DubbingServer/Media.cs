// Stand-in for the dubbing back end behind src/Api/RequestApi.cs: the media it makes. Speech is spoken by Debian's
// espeak-ng and audio and video are decoded and encoded by Debian's ffmpeg, both run as processes
// (apt-get install espeak-ng ffmpeg). Plain placeholders: the catalogue's music is silence, QR codes and icons are small PNGs.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DubbingServer
{
    public static class Media
    {
        private const int Rate = 16000; // the placeholder music: 16 kHz mono 16-bit PCM

        /// <summary>
        /// A WAV (22.05 kHz mono 16-bit) of the SSML spoken by espeak-ng: voice such as "cmn-latn-pinyin+m3", rate in words
        /// a minute (175 normal), pitch 0 to 99, amplitude 0 to 200 (100 normal).
        /// </summary>
        public static byte[] Speak(string ssml, string voice, int rate, int pitch, int amplitude)
        {
            return Run("espeak-ng", "-m -v " + voice + " -s " + rate + " -p " + pitch + " -a " + amplitude + " -f {in} -w {out}",
                Encoding.UTF8.GetBytes(ssml), ".wav");
        }

        /// <summary>
        /// Runs ffmpeg with args, where {in} is the input (none when null) and {out} the file it writes, of that extension.
        /// </summary>
        public static byte[] Ffmpeg(string args, string extension, byte[] input = null)
        {
            return Run("ffmpeg", "-nostdin -y -loglevel error " + args, input, extension);
        }

        /// <summary>
        /// The WAV in the format its extension names (".mp3", ".m4a", ...); as it is for ".wav" or none.
        /// </summary>
        public static byte[] Encode(byte[] wav, string extension)
        {
            return extension == "" || extension == ".wav" ? wav : Ffmpeg("-i {in} {out}", extension, wav);
        }

        /// <summary>
        /// An MP4 (H.264 and AAC) of the audio over a plain background; with no audio, 3 s of silence.
        /// </summary>
        public static byte[] Video(byte[] audio)
        {
            return Ffmpeg("-f lavfi -i color=c=0x4a6fa5:s=640x360:r=10 " + (audio == null ? "-f lavfi -t 3 -i anullsrc" : "-i {in}") +
                " -shortest -fflags +shortest -max_interleave_delta 100M -c:v libx264 -pix_fmt yuv420p -c:a aac {out}", ".mp4", audio);
        }

        /// <summary>
        /// Runs a program on files in a folder of its own; a failure throws with a message for the client.
        /// </summary>
        private static byte[] Run(string program, string args, byte[] input, string extension)
        {
            string folder = Path.Combine(Path.GetTempPath(), "DubbingServer-" + Guid.NewGuid().ToString("N"));
            string inPath = Path.Combine(folder, "in"), outPath = Path.Combine(folder, "out" + extension);
            Directory.CreateDirectory(folder);
            try
            {
                if (input != null) File.WriteAllBytes(inPath, input);
                var start = new ProcessStartInfo(program, args.Replace("{in}", "\"" + inPath + "\"").Replace("{out}", "\"" + outPath + "\""))
                {
                    UseShellExecute = false, RedirectStandardError = true, CreateNoWindow = true
                };
                Process process;
                try { process = Process.Start(start); }
                catch (Win32Exception) { throw new InvalidOperationException("处理服务缺少 " + program + "，请先安装 espeak-ng 和 ffmpeg"); }
                using (process)
                {
                    string error = process.StandardError.ReadToEnd();
                    process.WaitForExit();
                    if (process.ExitCode != 0 || !File.Exists(outPath))
                    {
                        Console.Error.WriteLine(program + ": " + error);
                        throw new InvalidDataException("文件无法处理，格式不支持或已损坏");
                    }
                }
                return File.ReadAllBytes(outPath);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        public static byte[] Silence(double seconds)
        {
            return Wav(new byte[(int)(seconds * Rate) * 2]);
        }

        /// <summary>
        /// Joins WAVs of one format with 44-byte headers (espeak-ng's) into one.
        /// </summary>
        public static byte[] Join(IEnumerable<byte[]> wavs)
        {
            var joined = new MemoryStream();
            foreach (byte[] wav in wavs) joined.Write(wav, joined.Length == 0 ? 0 : 44, joined.Length == 0 ? wav.Length : wav.Length - 44);
            byte[] bytes = joined.ToArray();
            BitConverter.GetBytes(bytes.Length - 8).CopyTo(bytes, 4);
            BitConverter.GetBytes(bytes.Length - 44).CopyTo(bytes, 40);
            return bytes;
        }

        private static byte[] Wav(byte[] pcm)
        {
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + pcm.Length); w.Write(Encoding.ASCII.GetBytes("WAVE"));
            w.Write(Encoding.ASCII.GetBytes("fmt ")); w.Write(16); w.Write((short)1); w.Write((short)1);
            w.Write(Rate); w.Write(Rate * 2); w.Write((short)2); w.Write((short)16);
            w.Write(Encoding.ASCII.GetBytes("data")); w.Write(pcm.Length); w.Write(pcm);
            return stream.ToArray();
        }

        /// <summary>
        /// A 64×64 grey PNG of 8×8 black and white cells taken from the MD5 of seed (a QR code placeholder).
        /// </summary>
        public static byte[] Png(string seed)
        {
            byte[] bits = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(seed));
            const int size = 64;
            var raw = new byte[size * (size + 1)];
            for (int y = 0; y < size; y++)
                for (int x = 0; x < size; x++)
                {
                    int cell = y / 8 * 8 + x / 8;
                    bool dark = (bits[cell / 8] >> (cell % 8) & 1) == 1;
                    raw[y * (size + 1) + 1 + x] = dark ? (byte)0 : (byte)255;
                }
            // zlib stream of one stored deflate block, then its Adler-32
            var z = new MemoryStream();
            z.WriteByte(0x78); z.WriteByte(0x01); z.WriteByte(1);
            z.WriteByte((byte)raw.Length); z.WriteByte((byte)(raw.Length >> 8));
            z.WriteByte((byte)~raw.Length); z.WriteByte((byte)(~raw.Length >> 8));
            z.Write(raw, 0, raw.Length);
            uint a = 1, b = 0;
            foreach (byte v in raw) { a = (a + v) % 65521; b = (b + a) % 65521; }
            WriteBE(z, b << 16 | a);

            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new MemoryStream();
            WriteBE(header, size); WriteBE(header, size);
            header.Write(new byte[] { 8, 0, 0, 0, 0 }, 0, 5); // 8-bit greyscale
            Chunk(png, "IHDR", header.ToArray());
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void Chunk(Stream png, string type, byte[] data)
        {
            byte[] typed = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type).CopyTo(typed, 0);
            data.CopyTo(typed, 4);
            WriteBE(png, (uint)data.Length);
            png.Write(typed, 0, typed.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte v in typed)
            {
                crc ^= v;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            WriteBE(png, ~crc);
        }

        private static void WriteBE(Stream s, uint v)
        {
            s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }, 0, 4);
        }
    }
}
