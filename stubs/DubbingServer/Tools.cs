// Stand-in for the dubbing back end behind src/Api/RequestApi.cs: the audio tools (smallTools, md5modify), done with
// NAudio's managed readers, writers and sample providers, NLayer for MP3, and ffmpeg (Media) for decoding the other
// formats, encoding the answers and taking the sound out of a video.
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using NLayer;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace DubbingServer
{
    public static class Tools
    {
        private static readonly string[] Formats = { "mp3", "wav", "aac", "flac", "m4a" };

        /// <summary>
        /// A smallTools answer in the format of extension: "type" names the tool, "value" its parameter, files the uploads
        /// in the order of "urls". Wrong input throws, with a message for the client.
        /// </summary>
        public static byte[] SmallTool(string type, string value, IList<byte[]> files, string extension)
        {
            if (type == "extract")
            {
                // the video's sound
                return Media.Ffmpeg("-i {in} -vn {out}", extension, files[0]);
            }
            if (type == "format" && !Formats.Contains(value))
            {
                throw new InvalidDataException("不支持的格式：" + value);
            }
            return Media.Encode(Edit(type, value, files), extension);
        }

        /// <summary>
        /// Seconds of audio in a file.
        /// </summary>
        public static double Seconds(byte[] file)
        {
            ISampleProvider samples = Open(file);
            return (double)Count(samples) / samples.WaveFormat.SampleRate / samples.WaveFormat.Channels;
        }

        /// <summary>
        /// The tool's work as a 16-bit WAV.
        /// </summary>
        private static byte[] Edit(string type, string value, IList<byte[]> files)
        {
            ISampleProvider audio = Open(files[0]);
            switch (type)
            {
                case "volume":
                    return Wav(new VolumeSampleProvider(audio) { Volume = (float)Number(value, 0, 200) / 100 });
                case "cut":
                    string[] range = value.Split(',');
                    double start = Number(range[0], 0, double.MaxValue), end = Number(range.Length > 1 ? range[1] : "", start, double.MaxValue);
                    // counted in samples of all channels, rounded (a TimeSpan of 0.2 s gives 0.19999… s)
                    int perSecond = audio.WaveFormat.SampleRate, channels = audio.WaveFormat.Channels;
                    return Wav(new OffsetSampleProvider(audio)
                    {
                        SkipOverSamples = (int)Math.Round(start * perSecond) * channels,
                        TakeSamples = (int)Math.Round((end - start) * perSecond) * channels
                    });
                case "splice":
                    return Wav(new ConcatenatingSampleProvider(files.Select(file => Conform(Open(file), audio.WaveFormat))));
                case "speed":
                    // resampled to rate / speed and played at the rate: the length divides by speed
                    int rate = audio.WaveFormat.SampleRate;
                    return Wav(new WdlResamplingSampleProvider(audio, (int)(rate / Number(value, 0.5, 2))), rate);
                case "addbgm":
                    return Wav(UnderMusic(files[0], files.Count > 1 ? files[1] : throw new InvalidDataException("请选择背景音乐")));
                case "format":
                    return Wav(audio);
                default:
                    throw new InvalidDataException("不支持的工具：" + type);
            }
        }

        /// <summary>
        /// The file with another MD5 and the same content: a WAV gets a JUNK chunk inside its RIFF size, any other file
        /// 16 trailing bytes.
        /// </summary>
        public static byte[] Md5Modified(byte[] file)
        {
            bool riff = file.Length >= 12 && file.Length % 2 == 0 && Encoding.ASCII.GetString(file, 0, 4) == "RIFF"
                && BitConverter.ToInt32(file, 4) == file.Length - 8;
            var stream = new MemoryStream();
            stream.Write(file, 0, file.Length);
            if (riff)
            {
                stream.Write(Encoding.ASCII.GetBytes("JUNK"), 0, 4);
                stream.Write(BitConverter.GetBytes(16), 0, 4);
            }
            // no 0xFF byte, so no MP3 reader takes them for the start of a frame
            stream.Write(Guid.NewGuid().ToByteArray().Select(b => (byte)(b & 0x7F)).ToArray(), 0, 16);
            byte[] modified = stream.ToArray();
            if (riff)
            {
                BitConverter.GetBytes(modified.Length - 8).CopyTo(modified, 4);
            }
            return modified;
        }

        /// <summary>
        /// The audio with the music mixed under it for its whole length, the music repeated when shorter.
        /// </summary>
        private static ISampleProvider UnderMusic(byte[] audioFile, byte[] musicFile)
        {
            ISampleProvider audio = Open(audioFile);
            long length = Count(Open(audioFile)), musicLength = Count(Conform(Open(musicFile), audio.WaveFormat));
            if (musicLength == 0)
            {
                return audio;
            }
            var music = new ConcatenatingSampleProvider(Enumerable.Range(0, (int)((length + musicLength - 1) / musicLength))
                .Select(_ => Conform(Open(musicFile), audio.WaveFormat)));
            var under = new OffsetSampleProvider(new VolumeSampleProvider(music) { Volume = 0.3f }) { TakeSamples = (int)length };
            return new MixingSampleProvider(new[] { audio, under });
        }

        /// <summary>
        /// The samples of an uploaded WAV (PCM or float), MP3, or other audio that ffmpeg decodes.
        /// </summary>
        private static ISampleProvider Open(byte[] file)
        {
            string head = Encoding.ASCII.GetString(file, 0, Math.Min(12, file.Length));
            // an MP3 frame sync has a layer; ADTS AAC's has none
            if (head.StartsWith("ID3") || file.Length > 1 && file[0] == 0xFF && (file[1] & 0xE0) == 0xE0 && (file[1] & 0x06) != 0)
            {
                return new Mp3Samples(new MpegFile(new MemoryStream(file)));
            }
            if (!head.StartsWith("RIFF") || !head.EndsWith("WAVE"))
            {
                file = Media.Ffmpeg("-i {in} {out}", ".wav", file);
            }
            var reader = new WaveFileReader(new MemoryStream(file));
            WaveFormat format = reader.WaveFormat;
            if (format.Encoding == WaveFormatEncoding.Extensible && format is WaveFormatExtraData extensible)
            {
                // WAVE_FORMAT_EXTENSIBLE (24-bit, multichannel): read as the PCM or float (tag 3) format its SubFormat names
                format = BitConverter.ToInt16(extensible.ExtraData, 6) == 3 ? WaveFormat.CreateIeeeFloatWaveFormat(format.SampleRate, format.Channels)
                    : new WaveFormat(format.SampleRate, format.BitsPerSample, format.Channels);
                return new RawSourceWaveStream(reader, format).ToSampleProvider();
            }
            return reader.ToSampleProvider();
        }

        /// <summary>
        /// The samples in the given format's rate and channels (channels repeated or dropped in turn).
        /// </summary>
        private static ISampleProvider Conform(ISampleProvider samples, WaveFormat format)
        {
            if (samples.WaveFormat.Channels != format.Channels)
            {
                samples = new MultiplexingSampleProvider(new[] { samples }, format.Channels);
            }
            return samples.WaveFormat.SampleRate == format.SampleRate ? samples : new WdlResamplingSampleProvider(samples, format.SampleRate);
        }

        private static long Count(ISampleProvider samples)
        {
            var buffer = new float[samples.WaveFormat.SampleRate * samples.WaveFormat.Channels];
            long count = 0;
            for (int read; (read = samples.Read(buffer, 0, buffer.Length)) > 0;)
            {
                count += read;
            }
            return count;
        }

        /// <summary>
        /// A 16-bit WAV of the samples, at their own rate unless another is given.
        /// </summary>
        private static byte[] Wav(ISampleProvider samples, int rate = 0)
        {
            var stream = new MemoryStream();
            var buffer = new float[samples.WaveFormat.SampleRate * samples.WaveFormat.Channels];
            using (var writer = new WaveFileWriter(stream, new WaveFormat(rate > 0 ? rate : samples.WaveFormat.SampleRate, 16, samples.WaveFormat.Channels)))
            {
                for (int read; (read = samples.Read(buffer, 0, buffer.Length)) > 0;)
                {
                    writer.WriteSamples(buffer.Take(read).Select(sample => Math.Max(-1f, Math.Min(1f, sample))).ToArray(), 0, read);
                }
            }
            return stream.ToArray();
        }

        /// <summary>
        /// A number written as "1.5", from min to max
        /// </summary>
        private static double Number(string value, double min, double max)
        {
            if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double number) || number < min || number > max)
            {
                throw new InvalidDataException("参数有误：" + value);
            }
            return number;
        }

        /// <summary>
        /// An MP3 decoded by NLayer, as samples.
        /// </summary>
        private class Mp3Samples : ISampleProvider
        {
            private readonly MpegFile file;

            public Mp3Samples(MpegFile file)
            {
                this.file = file;
                WaveFormat = WaveFormat.CreateIeeeFloatWaveFormat(file.SampleRate, file.Channels);
            }

            public WaveFormat WaveFormat { get; }

            public int Read(float[] buffer, int offset, int count) => file.ReadSamples(buffer, offset, count);
        }
    }
}
