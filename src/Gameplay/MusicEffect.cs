/*
 * Effects that drive the MusicBehaviour singleton. MusicEffect looks up a music player by content
 * pack and name and starts it; StopMusicEffect and FadeOutMusicEffect both call FadeOut with their
 * stored time. All of them have no reference entity, a 180-frame matching window and an empty
 * OnCancel, so cancellation never undoes music that was started or faded.
 */
using Sor2NewEra.Music;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class MusicEffect : AViewEffect
    {
        private readonly int contentPack;
        private readonly string musicName;
        private readonly bool ignoreIfPlaying;

        protected override int FramesToBeReused => 3 * 60;

        public MusicEffect(int audioPackage, string soundName, bool ignoreIfPlaying = true)
            : base(-1) //Music Effect does not refer to any entity.
        {
            this.ignoreIfPlaying = ignoreIfPlaying;
            this.contentPack = audioPackage;
            this.musicName = soundName;
        }

        protected override bool Equals(AViewEffect y)
        {
            if (!(y is MusicEffect))
                return false;

            var castedEffect = y as MusicEffect;
            // Equal only when the pack, name and flag all match.
            return contentPack == castedEffect.contentPack && musicName == castedEffect.musicName
                && ignoreIfPlaying == castedEffect.ignoreIfPlaying;
        }

        protected override void OnCancel(GameObject root)
        {
        }

        protected override void OnPlay(GameObject root, int skipFrames = 0)
        {
            ContentPacks.Get(contentPack).GetMusic(musicName);

            // Resolved at play time rather than at construction.
            AMusicPlayer musicPlayer = ContentPacks.Get(contentPack).GetMusic(musicName);
            MusicBehaviour.Instance.PlayAsync(musicPlayer, true, true);
        }
    }

    public class StopMusicEffect : AViewEffect
    {
        /// <summary>
        /// Default of 0 passed straight to FadeOut.
        /// </summary>
        private float fadeOutTime;

        protected override int FramesToBeReused => 3 * 60;

        public StopMusicEffect(float fadeOutTime = 0.0f)
            : base(-1) //Music Effect does not refer to any entity.
        {
            this.fadeOutTime = fadeOutTime;
        }

        protected override bool Equals(AViewEffect y)
        {
            if (!(y is StopMusicEffect))
                return false;

            // Exact float comparison, so only identical times match.
            return fadeOutTime == (y as StopMusicEffect).fadeOutTime;
        }

        protected override void OnCancel(GameObject root)
        {
        }

        protected override void OnPlay(GameObject root, int skipFrames = 0)
        {
            MusicBehaviour.Instance.FadeOut(fadeOutTime);
        }
    }

    public class FadeOutMusicEffect : AViewEffect
    {
        private float timeInSeconds;

        protected override int FramesToBeReused => 3 * 60;

        public FadeOutMusicEffect(float timeInSeconds)
            : base(-1) //Music Effect does not refer to any entity.
        {
            this.timeInSeconds = timeInSeconds;
        }

        protected override bool Equals(AViewEffect y)
        {
            // Exact float comparison of the fade times.
            return y is FadeOutMusicEffect && timeInSeconds == (y as FadeOutMusicEffect).timeInSeconds;
        }

        protected override void OnCancel(GameObject root)
        {
        }

        protected override void OnPlay(GameObject root, int skipFrames = 0)
        {
            MusicBehaviour.Instance.FadeOut(timeInSeconds);
        }
    }
}
