// Stand-in for the dubbing back end behind src/Api/RequestApi.cs: the media it makes in place of real speech,
// video and QR codes (WAVs of silence, joined WAVs, small PNG placeholders).
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DubbingServer
{
    public static class Media
    {
        private const int Rate = 16000; // 16 kHz mono 16-bit PCM

        /// <summary>
        /// Seconds of speech the stand-in gives a text: 0.2 s a character, at least 0.5 s.
        /// </summary>
        public static double SpeechSeconds(string text) => Math.Max(0.5, 0.2 * (text ?? "").Length);

        public static byte[] Silence(double seconds)
        {
            return Wav(new byte[(int)(seconds * Rate) * 2]);
        }

        /// <summary>
        /// Joins WAVs made by Silence (44-byte header, same format) into one.
        /// </summary>
        public static byte[] Join(IEnumerable<byte[]> wavs)
        {
            var pcm = new MemoryStream();
            foreach (byte[] wav in wavs) pcm.Write(wav, 44, wav.Length - 44);
            return Wav(pcm.ToArray());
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
