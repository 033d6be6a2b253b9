// Stands in for UnityEngine.AudioClip and AudioSource with no sound device: clips hold their samples, and a
// source plays silently, its time advancing with the frames until the clip ends.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private float[] data;
        private int samplesValue;
        private int channelsValue;
        private int frequencyValue;

        private AudioClip()
        {
        }

        public float length => frequencyValue == 0 ? 0 : (float)samplesValue / frequencyValue;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip
            {
                name = name,
                samplesValue = lengthSamples,
                channelsValue = channels,
                frequencyValue = frequency,
                data = new float[lengthSamples * channels],
            };
        }

        public delegate void PCMReaderCallback(float[] data);

        private PCMReaderCallback reader;

        /// <summary>
        /// A streamed clip whose samples are asked of the reader as a source plays them.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback)
        {
            return new AudioClip
            {
                name = name,
                samplesValue = lengthSamples,
                channelsValue = channels,
                frequencyValue = frequency,
                reader = pcmreadercallback,
            };
        }

        internal void Read(float seconds)
        {
            // The reader gets one new buffer each frame, sized to that frame's samples, and
            // whatever it writes is dropped. For example, a 0.5 s frame of a 44100 Hz stereo clip
            // asks for (int)(0.5*44100)*2 = 44100 floats. Unity instead calls the reader whenever
            // it needs sample data.
            reader?.Invoke(new float[(int)(seconds * frequencyValue) * channelsValue]);
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            int start = offsetSamples * channelsValue;
            int count = Math.Min(data.Length, this.data.Length - start);
            if (count < 0)
            {
                return false;
            }
            Array.Copy(data, 0, this.data, start, count);
            return true;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        // Sources with a clip or one-shots playing; Engine.Frame advances them.
        internal static readonly List<AudioSource> playing = new List<AudioSource>();
        private readonly List<float> oneShotsLeft = new List<float>();
        private bool clipPlaying;
        private bool paused;

        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        public float time { get; set; }

        public bool loop { get; set; }

        public bool isPlaying => clipPlaying || oneShotsLeft.Count > 0;

        public void Play()
        {
            if (clip is null)
            {
                return;
            }
            time = 0;
            clipPlaying = true;
            paused = false;
            Track();
        }

        public void Pause()
        {
            if (clipPlaying)
            {
                clipPlaying = false;
                paused = true;
            }
        }

        public void UnPause()
        {
            if (paused)
            {
                paused = false;
                clipPlaying = true;
                Track();
            }
        }

        public void Stop()
        {
            clipPlaying = false;
            paused = false;
            time = 0;
            oneShotsLeft.Clear();
            playing.Remove(this);
        }

        /// <summary>
        /// volumeScale is ignored because no sound is made; the one-shot only keeps the source
        /// counted as playing for the clip's length.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip is not null)
            {
                oneShotsLeft.Add(clip.length);
                Track();
            }
        }

        private void Track()
        {
            if (!playing.Contains(this))
            {
                playing.Add(this);
            }
        }

        internal static void AdvanceAll(float seconds)
        {
            foreach (AudioSource source in playing.ToArray())
            {
                if (source.destroyed || !source.enabled || !source.gameObject.activeInHierarchy)
                {
                    source.Stop();
                    continue;
                }
                if (source.clipPlaying)
                {
                    source.time += seconds;
                    source.clip?.Read(seconds);
                    if (source.loop && source.clip is not null && source.clip.length > 0)
                    {
                        source.time %= source.clip.length;
                    }
                    else if (source.clip is null || source.time >= source.clip.length)
                    {
                        source.clipPlaying = false;
                        source.time = 0;
                    }
                }
                for (int i = source.oneShotsLeft.Count - 1; i >= 0; i--)
                {
                    source.oneShotsLeft[i] -= seconds;
                    if (source.oneShotsLeft[i] <= 0)
                    {
                        source.oneShotsLeft.RemoveAt(i);
                    }
                }
                if (!source.isPlaying)
                {
                    playing.Remove(source);
                }
            }
        }
    }
}
