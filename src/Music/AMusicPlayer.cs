using System.Collections;
using UnityEngine;

namespace Sor2NewEra.Music
{
    /// <summary>
    /// A music track played through an AudioSource shared by all tracks. LoadEnumerator must have
    /// run before Play.
    /// </summary>
    public abstract class AMusicPlayer
    {
        protected readonly AudioSource source;
        protected AudioClip clip;

        protected AMusicPlayer(AudioSource source)
        {
            this.source = source;
        }

        public abstract IEnumerator LoadEnumerator();

        /// <summary>
        /// Only true while the shared source plays this track's clip; a paused track is not playing.
        /// </summary>
        public bool IsPlaying => clip != null && source.clip == clip && source.isPlaying;

        public float Volume
        {
            get => source.volume;
            set => source.volume = value;
        }

        public virtual void Play(bool loop)
        {
            source.clip = clip;
            source.loop = loop;
            source.Play();
        }

        public void Stop()
        {
            source.Stop();
        }

        public void Pause()
        {
            source.Pause();
        }

        public void Resume()
        {
            source.UnPause();
        }

        /// <summary>
        /// Lowers the volume linearly to zero over the given time, then stops.
        /// </summary>
        public IEnumerator FadeOut(float timeInSeconds)
        {
            float startVolume = Volume;
            for (float time = 0f; time < timeInSeconds; time += Time.deltaTime)
            {
                Volume = startVolume * (1f - time / timeInSeconds);
                yield return null;
            }
            Volume = 0f;
            Stop();
        }
    }
}
