/*
 * Builds a content pack on disk under relative paths in the constructor: two entity folders with
 * JSON settings and PNG images, a WAV sound and a WAV music. Each test then loads the local packs
 * the way LoadLocalPacks does, and reads the result back through
 * ContentPacks.Get(ContentPacks.GetHash("MyPack")). Load errors are read from the TMP_Text on an
 * ErrorDisplayBehaviour object that is created before loading. WriteEntity and WritePng write the
 * entity files, and Wav builds the RIFF bytes that the sound and music files hold.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Text;
using Sor2NewEra.Gameplay;
using Sor2NewEra.Menu;
using Sor2NewEra.Music;
using Sor2NewEra.Realm;
using StbImageWriteSharp;
using TMPro;
using UnityEngine;
using Xunit;

namespace Sor2NewEra.Tests
{
    /// <summary>
    /// A local content pack made in ./Data/ContentPacks/MyPack with two entities,
    /// a sound and a music, found and registered as the loading screen does it (beside a broken sound and a second pack
    /// in the first test).
    /// </summary>
    public class LocalContentPackTests : TempGameFolder
    {
        /// <summary>
        /// Relative, so every file goes under the current working directory.
        /// </summary>
        private static readonly string PackFolder = Path.Combine("Data", "ContentPacks", "MyPack");

        public LocalContentPackTests()
        {
            // Hero gets two frame images and Thug gets one, so Thug's animation reuses image 0 for
            // both of its frames.
            WriteEntity("Hero", 2, "{\"walkSpeed\": 3, \"codeId\": 0, \"isPlayable\": true}");
            WriteEntity("Thug", 1, "{\"walkSpeed\": 2, \"codeId\": 4}");
            Directory.CreateDirectory(Path.Combine(PackFolder, "Sounds"));
            Directory.CreateDirectory(Path.Combine(PackFolder, "Musics"));
            // 0.1 s of 16-bit mono at 8000 Hz.
            File.WriteAllBytes(Path.Combine(PackFolder, "Sounds", "hit.wav"), Wav(1, 8000, 16, new byte[1600], false));
            // 2 s of 8-bit stereo at 4000 Hz, after a chunk of odd size.
            File.WriteAllBytes(Path.Combine(PackFolder, "Musics", "theme.wav"), Wav(2, 4000, 8, new byte[16000], true));
        }

        [Fact]
        public void LocalPacksAreFoundAndRegisteredWithTheirEntitiesAndSoundsABrokenSoundLoggedAndSilent()
        {
            TMP_Text errorText = new GameObject("Error text").AddComponent<ErrorDisplayBehaviour>().GetComponent<TMP_Text>();
            string broken = Path.Combine(PackFolder, "Sounds", "broken.wav");
            File.WriteAllText(broken, "not a WAV file");
            // OtherPack is an empty folder, and the last assert checks that it is still
            // registered.
            Directory.CreateDirectory(Path.Combine("Data", "ContentPacks", "OtherPack"));

            LoadLocalPacks();

            ContentPack pack = ContentPacks.Get(ContentPacks.GetHash("MyPack"));
            // Sorted so the assert does not depend on the order in which entities are found.
            Assert.Equal(new[] { "Hero", "Thug" }, pack.entities.Select(e => e.Name).OrderBy(n => n));
            AEntityData hero = pack.entities.Single(e => e.Name == "Hero");
            Assert.Equal((3, true), (hero.GetLogicData().walkSpeed, hero.GetLogicData().isPlayable));
            // The first frame lasts 4 ticks (0 to 3), so tick 4 falls in the second frame, whose
            // imageId is frames-1 = 1 for Hero.
            Assert.Equal(1, hero.GetFrameData(0, 4).imageId);
            UnityEngine.Sprite frame = hero.GetSpriteFrames()[1].GetSprite();
            Assert.Equal((2f, 3f), (frame.rect.width, frame.rect.height));
            // Sprite.pivot is in pixels, so it equals the (1, 0) written in spriteSettings.json.
            Assert.Equal(new Vector2(1, 0), frame.pivot);
            Assert.Equal(50f, frame.pixelsPerUnit);
            Assert.Equal(4f, hero.GetIconSprite().GetSprite().rect.width);
            // The unreadable file is still registered under its file name, but with a null clip,
            // as the next asserts show.
            Assert.Equal(new[] { "broken", "hit" }, pack.sounds.Keys.OrderBy(n => n));
            Assert.Equal(0.1f, pack.sounds["hit"].AudioClip.length, 4);
            Assert.Null(pack.sounds["broken"].AudioClip);
            Assert.Equal("Failed to load sound from '" + broken + "'", errorText.text);
            Assert.True(ContentPacks.packs.ContainsKey(ContentPacks.GetHash("OtherPack")));
        }

        [Fact]
        public void MissingFrameFileShowsAnErrorAndTheRedTextureInItsPlace()
        {
            TMP_Text errorText = new GameObject("Error text").AddComponent<ErrorDisplayBehaviour>().GetComponent<TMP_Text>();
            string missing = Path.Combine(PackFolder, "Entities", "Thug", "1.png");
            // Two pivots while only 0.png exists, so frame 1 has no image file on disk.
            File.WriteAllText(Path.Combine(PackFolder, "Entities", "Thug", "spriteSettings.json"), "{\"pivots\": [{\"x\": 1, \"y\": 0}, {\"x\": 1, \"y\": 0}], \"scale\": 2}");

            LoadLocalPacks();

            AEntityData thug = ContentPacks.Get(ContentPacks.GetHash("MyPack")).entities.Single(e => e.Name == "Thug");
            ASpriteProvider[] frames = thug.GetSpriteFrames();
            // The frame count follows the pivots list, not the number of PNG files.
            Assert.Equal(2, frames.Length);
            Assert.Equal(2f, frames[0].GetSprite().rect.width);
            // Same checks that it is the exact shared redTexture instance, not a copy with the
            // same colour.
            Assert.Same(Texture2D.redTexture, frames[1].GetSprite().texture);
            Assert.Equal("Failed to load texture from '" + missing + "'", errorText.text);
            Assert.True(errorText.gameObject.activeSelf);
        }

        [Fact]
        public void LocalWavSoundAndMusicAreListedLoadedAndPlayed()
        {
            // Sounds are listed with their extension and musics without it.
            Assert.Equal(new[] { "hit.wav" }, LocalAudioClipsSetup.ListSoundsAtPack("MyPack"));
            Assert.Equal(new[] { "theme" }, LocalAudioClipsSetup.ListMusicsAtPack("MyPack"));
            LoadLocalPacks();
            int hash = ContentPacks.GetHash("MyPack");
            ContentPack pack = ContentPacks.Get(hash);

            // The clip is loaded before PlaySound is called.
            Run(pack.sounds["hit"].LoadEnumerator());
            AudioSource sound = AudioEffect.PlaySound("hit", root: new GameObject("Entity"), contentPack: hash);
            Assert.Equal(0.1f, sound.clip.length, 4);
            Assert.True(sound.isPlaying);

            MusicBehaviour.Instance.PlayAsync(pack.GetMusic("theme"));
            // Gives the asynchronous start two frames to assign the clip and begin playing.
            TestPack.Frames(2);
            Assert.True(pack.GetMusic("theme").IsPlaying);
            Assert.Equal(2f, MusicBehaviour.Instance.GetComponent<AudioSource>().clip.length, 4);
        }

        // What the loading screen does once the ROM's pack is in place.
        private static void LoadLocalPacks()
        {
            // Each returned value is passed to Setup as a pack name.
            foreach (string name in LocalContentPackSetup.GetLocalContentpackHashs())
            {
                LocalContentPackSetup.Setup(name);
            }
        }

        private static void Run(IEnumerator routine)
        {
            // Drives the routine to its end on the calling thread, ignoring each yielded value.
            while (routine.MoveNext())
            {
            }
        }

        // An entity of one animation of two frames (4 and 6 ticks) over its frame images 0..frames-1, each 2x3
        // pixels with its pivot at (1, 0), drawn at scale 2; a 4x4 icon.
        private static void WriteEntity(string name, int frames, string logic)
        {
            string folder = Path.Combine(PackFolder, "Entities", name);
            Directory.CreateDirectory(folder);
            // One pivot per frame image, so the pivots list is as long as the number of frame
            // files.
            string pivots = string.Join(", ", Enumerable.Repeat("{\"x\": 1, \"y\": 0}", frames));
            File.WriteAllText(Path.Combine(folder, "spriteSettings.json"), "{\"pivots\": [" + pivots + "], \"scale\": 2}");
            // The second animation frame uses image frames-1: Hero plays images 0 and 1, Thug
            // plays image 0 twice.
            File.WriteAllText(Path.Combine(folder, "animations.json"),
                "{\"animations\": [{\"frames\": [{\"duration\": 4, \"imageId\": 0}, {\"duration\": 6, \"imageId\": " + (frames - 1) + "}]}]}");
            File.WriteAllText(Path.Combine(folder, "logic.json"), logic);
            WritePng(Path.Combine(folder, "icon.png"), 4, 4);
            for (int i = 0; i < frames; i++)
            {
                WritePng(Path.Combine(folder, i + ".png"), 2, 3);
            }
        }

        private static void WritePng(string path, int width, int height)
        {
            using var file = File.Create(path);
            // Every RGBA byte is 200, which gives width*height*4 bytes of pixel data.
            new ImageWriter().WritePng(Enumerable.Repeat((byte)200, width * height * 4).ToArray(), width, height, ColorComponents.RedGreenBlueAlpha, file);
        }

        private static byte[] Wav(int channels, int sampleRate, int bits, byte[] samples, bool oddChunkFirst)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write(Encoding.ASCII.GetBytes("RIFF"));
            // The RIFF size field is patched once the total length is known.
            writer.Write(0);
            writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            writer.Write(16);
            // Format tag 1 is uncompressed PCM, and 16 above is the size of its fmt chunk.
            writer.Write((short)1);
            writer.Write((short)channels);
            writer.Write(sampleRate);
            // Byte rate: hit.wav gives 8000*1*16/8 = 16000 bytes/s, so 1600 bytes last 0.1 s;
            // theme.wav gives 4000*2*8/8 = 8000 bytes/s, so 16000 bytes last 2 s.
            writer.Write(sampleRate * channels * bits / 8);
            writer.Write((short)(channels * bits / 8));
            writer.Write((short)bits);
            if (oddChunkFirst)
            {
                // A LIST chunk declared as 3 bytes is followed by 4, because RIFF pads odd-sized
                // chunks to an even length. A reader must skip the pad byte to find the data
                // chunk.
                writer.Write(Encoding.ASCII.GetBytes("LIST"));
                writer.Write(3);
                writer.Write(new byte[] { 1, 2, 3, 0 });
            }
            writer.Write(Encoding.ASCII.GetBytes("data"));
            writer.Write(samples.Length);
            writer.Write(samples);
            writer.Flush();
            byte[] bytes = stream.ToArray();
            // The RIFF size counts everything after the 'RIFF' tag and the size field itself, so
            // it is the length minus 8, written at offset 4.
            System.BitConverter.GetBytes(bytes.Length - 8).CopyTo(bytes, 4);
            return bytes;
        }
    }
}
