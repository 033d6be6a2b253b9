/*
 * Runs the music and sound-effect code through frames of the engine. A pack with generated VGM
 * tracks and preloaded clips is registered under the original pack's hash, so lookups by scene and
 * by name resolve to it. Every VgmMusicPlayer here renders into the single AudioSource on
 * MusicBehaviour.Instance, so each PlayAsync takes that source over. The sound-effect tests attach
 * one source per channel to a new GameObject and check which clip each source holds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Sor2NewEra.Gameplay;
using Sor2NewEra.Music;
using UnityEngine;
using Xunit;

namespace Sor2NewEra.Tests
{
    /// <summary>
    /// Music from VGM streams the test makes, and sound effects of a pack.
    /// </summary>
    public class AudioTests : TempGameFolder
    {
        /// <summary>
        /// VGM sample counts are at this rate, so 44100 samples is one second of track.
        /// </summary>
        private const int SamplesPerSecond = 44100;

        private readonly ContentPack pack = new ContentPack("Audio");
        private readonly AudioSource musicSource;

        public AudioTests()
        {
            musicSource = MusicBehaviour.Instance.GetComponent<AudioSource>();
            // One level with one scene naming M1, so the lookup for level 0, scene 0 gives the M1
            // player.
            pack.Levels = new[] { new LevelData { Scenes = new[] { new SceneData { MusicName = "M1" } } } };
            ContentPacks.packs[ContentPacks.OriginalPackHash] = pack;
        }

        [Fact]
        public void SceneTrackStartsOnceIsReplacedPausedResumedAndFadedOut()
        {
            pack.musics["M1"] = new VgmMusicPlayer(Vgm(), musicSource);
            pack.musics["M2"] = new VgmMusicPlayer(Vgm(), musicSource);
            GameSessionConfiguration.musicVolume = 0.4f;
            MusicBehaviour music = MusicBehaviour.Instance;

            // What a scene does when it starts: the track its scene names.
            music.PlayAsync(ContentPacks.GetMusic(ContentPacks.OriginalPackHash, 0, 0));
            TestPack.Frames(30);
            Assert.True(pack.musics["M1"].IsPlaying);
            Assert.Equal(0.4f, musicSource.volume);
            // Asking again for the track already playing keeps it going, so the source time
            // advances instead of starting over.
            float time = musicSource.time;
            music.PlayAsync(pack.GetMusic("M1"));
            TestPack.Frames(1);
            Assert.True(musicSource.time > time);

            music.PlayAsync(pack.GetMusic("M2"));
            TestPack.Frames(1);
            Assert.False(pack.musics["M1"].IsPlaying);
            Assert.True(pack.musics["M2"].IsPlaying);

            music.Pause();
            // While paused, the source time stays frozen across the following 10 frames.
            time = musicSource.time;
            TestPack.Frames(10);
            Assert.False(pack.musics["M2"].IsPlaying);
            Assert.Equal(time, musicSource.time);
            music.Resume();
            TestPack.Frames(1);
            Assert.True(pack.musics["M2"].IsPlaying);

            // The volume option sets the music volume on the track playing.
            music.SetVolume(0.8f);
            Assert.Equal(0.8f, pack.musics["M2"].Volume);
            music.FadeOut(1);
            TestPack.Frames(30);
            // The range brackets 0.4, which is half of the 0.8 set above, for a fade about half
            // done after 30 frames.
            Assert.InRange(musicSource.volume, 0.3f, 0.5f);
            TestPack.Frames(40);
            Assert.False(pack.musics["M2"].IsPlaying);
            // After 70 frames the fade has finished, so the track has stopped and the volume is at
            // 0.
            Assert.Equal(0f, musicSource.volume);
            // The scene's track asked for again after its fade-out starts again.
            music.PlayAsync(pack.GetMusic("M2"));
            TestPack.Frames(1);
            Assert.True(pack.musics["M2"].IsPlaying);
            Assert.DoesNotContain("VGM command", Log.ToString());
        }

        [Fact]
        public void VgmTrackEndsAfterItsSamplesOrLoopsFromItsLoopPoint()
        {
            var once = new VgmMusicPlayer(Vgm(), musicSource);
            var looping = new VgmMusicPlayer(Vgm(), musicSource);
            MusicBehaviour.Instance.PlayAsync(once, loop: false);
            TestPack.Frames(2);
            // The clip length is the header's total samples over the rate: (44100 + 1 + 735) /
            // 44100 ≈ 1.0167 s, checked to four decimals.
            Assert.Equal((SamplesPerSecond + 736f) / SamplesPerSecond, musicSource.clip.length, 4);
            TestPack.Frames(70);
            Assert.False(once.IsPlaying);

            MusicBehaviour.Instance.PlayAsync(looping);
            // Five seconds is several times the track's length, so only the loop keeps it playing.
            TestPack.Frames(5 * 60);
            Assert.True(looping.IsPlaying);
            // A wrong data or loop offset, or a command read at the wrong length, lands on bytes that are not
            // commands: the player says so and ends the track there.
            Assert.DoesNotContain("VGM command", Log.ToString());

            var broken = Vgm();
            // GetBuffer works because Vgm() makes the stream publicly visible. A 0xFF on the first
            // command byte makes the player log that byte and its offset.
            broken.GetBuffer()[0x80] = 0xFF;
            MusicBehaviour.Instance.PlayAsync(new VgmMusicPlayer(broken, musicSource), loop: false);
            TestPack.Frames(2);
            Assert.Contains("VGM command 0xFF at 0x80 is not played", Log.ToString());
        }

        [Fact]
        public void AudioEffectPlaysANamedPackSoundAtTheSoundVolume()
        {
            // One second of mono audio at 22050 Hz.
            AudioClip clip = AudioClip.Create("SE8", 22050, 1, 22050, false);
            pack.sounds["SE8"] = new PreloadedAudioClipProvider(clip);
            GameSessionConfiguration.soundsVolume = 0.7f;
            var root = new GameObject("Entity");

            AudioSource source = AudioEffect.PlaySound("SE8", root: root, channel: AudioEffect.Channel.sfx);

            Assert.Same(clip, source.clip);
            Assert.Equal(0.7f, source.volume);
            Assert.True(source.isPlaying);
            Assert.Null(AudioEffect.PlaySound("SE99", root: root, channel: AudioEffect.Channel.voice));
            // The AudioSource components on the root are indexed by the channel's enum value.
            Assert.False(root.GetComponents<AudioSource>()[(int)AudioEffect.Channel.voice].isPlaying);
        }

        [Fact]
        public void IgnoreIfPlayingKeepsALongSoundAndEachChannelHasItsOwnSource()
        {
            // Long lasts 3 s and Short lasts 0.1 s (2205 / 22050), so Long is still playing when
            // Short is asked for.
            pack.sounds["Long"] = new PreloadedAudioClipProvider(AudioClip.Create("Long", 3 * 22050, 1, 22050, false));
            pack.sounds["Short"] = new PreloadedAudioClipProvider(AudioClip.Create("Short", 2205, 1, 22050, false));
            var root = new GameObject("Entity");

            AudioSource voice = AudioEffect.PlaySound("Long", root: root, channel: AudioEffect.Channel.voice);
            Assert.Same(root.GetComponents<AudioSource>()[(int)AudioEffect.Channel.voice], voice);
            // With the flag set, a source that is still playing keeps its clip and the call
            // returns null. The unflagged call that follows replaces the clip.
            Assert.Null(AudioEffect.PlaySound("Short", true, root, voice));
            Assert.Equal("Long", voice.clip.name);
            Assert.Same(voice, AudioEffect.PlaySound("Short", false, root, voice));
            Assert.Equal("Short", voice.clip.name);

            AudioSource sfx = AudioEffect.PlaySound("Long", root: root, channel: AudioEffect.Channel.sfx);
            Assert.NotSame(voice, sfx);
            Assert.True(voice.isPlaying && sfx.isPlaying);
        }

        /// <summary>
        /// A VGM 1.50 stream whose data starts at 0x80 (the bytes before it are not commands): a YM2612 write and a
        /// PCM data block, a second's wait, then the loop: a PSG write, a bank seek, a DAC byte (1 sample) and a 60 Hz
        /// frame's wait.
        /// </summary>
        private static MemoryStream Vgm()
        {
            // 0x52 writes YM2612 register 0x2B. 0x67 0x66 0x00 opens a data block whose 32-bit
            // length, 4, comes before its 4 bytes. 0x61 waits 0xAC44 = 44100 samples.
            var data = new List<byte> { 0x52, 0x2B, 0x80, 0x67, 0x66, 0x00, 4, 0, 0, 0, 1, 2, 3, 4, 0x61, 0x44, 0xAC };
            // 0x80 + 17 = 0x91 is the first byte of the loop commands.
            int loop = 0x80 + data.Count;
            // 0x50 is a PSG write, 0xE0 seeks the data bank to offset 2, 0x81 writes one DAC byte
            // and waits 1 sample, 0x62 waits 735 samples, and 0x66 ends the stream.
            data.AddRange(new byte[] { 0x50, 0x9F, 0xE0, 2, 0, 0, 0, 0x81, 0x62, 0x66 });
            byte[] vgm = new byte[0x80 + data.Count];
            // Fills 0x40 to 0x7F with 0xFF, so a read that starts before 0x80 lands on bytes the
            // player reports.
            Array.Fill(vgm, (byte)0xFF, 0x40, 0x40);
            data.CopyTo(vgm, 0x80);
            Encoding.ASCII.GetBytes("Vgm ").CopyTo(vgm, 0);
            // Header fields are 32-bit values in BitConverter's byte order. The offsets at 0x04,
            // 0x1C and 0x34 count from their own field's position.
            void Put(int offset, int value) => BitConverter.GetBytes(value).CopyTo(vgm, offset);
            Put(0x04, vgm.Length - 0x04);
            Put(0x08, 0x150);
            // 44100 + 1 + 735 = 44836 samples, which is the introduction plus one pass of the
            // loop.
            Put(0x18, SamplesPerSecond + 1 + 735);
            // 0x91 - 0x1C = 0x75.
            Put(0x1C, loop - 0x1C);
            // 1 + 735 = 736 samples for each pass of the loop.
            Put(0x20, 1 + 735);
            // 0x80 - 0x34 = 0x4C, which puts the commands at 0x80.
            Put(0x34, 0x80 - 0x34);
            // The stream is writable and publicly visible, so the broken-stream case can reach its
            // array through GetBuffer.
            return new MemoryStream(vgm, 0, vgm.Length, true, true);
        }
    }
}
