using System;
using System.IO;
using System.Linq;
using System.Text;
using Sor2NewEra.Menu;
using Sor2NewEra.Realm;
using UnityEngine;

namespace Sor2NewEra.Music
{
    /// <summary>
    /// Sounds and musics of a local content pack are WAV files in its "Sounds" and "Musics"
    /// folders. A music is named by its file name without extension, e.g. "Musics/M1.wav" is "M1".
    /// </summary>
    public static class LocalAudioClipsSetup
    {
        private const string SoundsFolder = "Sounds";
        private const string MusicsFolder = "Musics";
        private const string WavPattern = "*.wav";

        /// <summary>
        /// File names of the pack's sounds, extension included; none when the folder is missing.
        /// </summary>
        public static string[] ListSoundsAtPack(string packName) =>
            ListWavFiles(packName, SoundsFolder).Select(Path.GetFileName).ToArray();

        public static string[] ListMusicsAtPack(string packName) =>
            ListWavFiles(packName, MusicsFolder).Select(Path.GetFileNameWithoutExtension).ToArray();

        private static string[] ListWavFiles(string packName, string folder)
        {
            string path = GetPackFolder(packName, folder);
            return Directory.Exists(path) ? Directory.GetFiles(path, WavPattern) : new string[0];
        }

        internal static string GetSoundPath(string packName, string fileName) =>
            Path.Combine(GetPackFolder(packName, SoundsFolder), fileName);

        internal static string GetMusicPath(string packName, string name) =>
            Path.Combine(GetPackFolder(packName, MusicsFolder), name + ".wav");

        private static string GetPackFolder(string packName, string folder) =>
            Path.Combine(LocalContentPackSetup.ContentPacksFolder, packName, folder);

        /// <summary>
        /// A sound or music of the pack. A broken file is logged and gives no clip, so it stays silent
        /// instead of stopping the load.
        /// </summary>
        internal static AudioClip LoadWav(string filePath)
        {
            try
            {
                return ReadWav(filePath);
            }
            catch (Exception error)
            {
                ErrorDisplayBehaviour.LogError($"Failed to load sound from '{filePath}'", error);
                return null;
            }
        }

        /// <summary>
        /// Reads a RIFF WAVE file of 8-bit (unsigned) or 16-bit (signed) PCM samples.
        /// </summary>
        private static AudioClip ReadWav(string filePath)
        {
            using var reader = new BinaryReader(File.OpenRead(filePath));
            if (ReadId(reader) != "RIFF")
                throw new InvalidDataException($"'{filePath}' is not a WAV file");
            reader.ReadInt32();
            if (ReadId(reader) != "WAVE")
                throw new InvalidDataException($"'{filePath}' is not a WAV file");

            int channels = 0, sampleRate = 0, bitsPerSample = 0;
            while (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                string chunkId = ReadId(reader);
                int chunkSize = reader.ReadInt32();
                long chunkEnd = reader.BaseStream.Position + chunkSize + (chunkSize & 1); // chunks are padded to even sizes

                if (chunkId == "fmt ")
                {
                    int format = reader.ReadInt16();
                    channels = reader.ReadInt16();
                    sampleRate = reader.ReadInt32();
                    reader.ReadInt32(); // byte rate
                    reader.ReadInt16(); // block align
                    bitsPerSample = reader.ReadInt16();
                    if (format != 1 || (bitsPerSample != 8 && bitsPerSample != 16))
                        throw new InvalidDataException($"'{filePath}' is not 8 or 16-bit PCM");
                }
                else if (chunkId == "data")
                {
                    byte[] bytes = reader.ReadBytes(chunkSize);
                    float[] samples = bitsPerSample == 8 ? new float[bytes.Length] : new float[bytes.Length / 2];
                    for (int i = 0; i < samples.Length; i++)
                    {
                        samples[i] = bitsPerSample == 8
                            ? (bytes[i] - 128) / 128f
                            : BitConverter.ToInt16(bytes, i * 2) / 32768f;
                    }

                    AudioClip clip = AudioClip.Create(Path.GetFileNameWithoutExtension(filePath), samples.Length / channels, channels, sampleRate, false);
                    clip.SetData(samples, 0);
                    return clip;
                }
                reader.BaseStream.Position = chunkEnd;
            }
            throw new InvalidDataException($"'{filePath}' has no data chunk");
        }

        private static string ReadId(BinaryReader reader) => Encoding.ASCII.GetString(reader.ReadBytes(4));
    }
}
