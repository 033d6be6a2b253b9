// Stands in for FalcoEngine's sound and video: AudioClip, AudioSource, Texture, Material, VideoPlayer.
// Nothing is heard or drawn; what would be heard is printed.
using System.Collections.Generic;

namespace FalcoEngine
{
    public class AudioClip
    {
        public AudioClip(string name)
        {
            this.name = name;
        }

        public string name { get; }
    }

    public class AudioSource : Component
    {
        bool playing;

        public AudioClip audioClip { get; set; }

        public float volume { get; set; } = 1f;

        public void Play()
        {
            playing = true;
            if (audioClip != null)
            {
                Host.Print("[sound] " + audioClip.name);
            }
        }

        public void Stop()
        {
            if (playing && audioClip != null)
            {
                Host.Print("[sound] " + audioClip.name + " stopped");
            }
            playing = false;
        }
    }

    public class Texture
    {
    }

    public class Material
    {
        readonly Dictionary<string, Texture> parameters = new Dictionary<string, Texture>();

        public void SetParameter(string name, Texture value)
        {
            parameters[name] = value;
        }
    }

    public delegate void VideoPlayerEvent(VideoPlayer sender);

    /// <summary>Plays from the scene's start for length seconds; at the end it starts over if it loops.</summary>
    public class VideoPlayer : Component
    {
        float time;
        bool ended;

        public Texture texture { get; } = new Texture();

        public bool loop { get; set; }

        public float length { get; set; } = 1f;

        public event VideoPlayerEvent onEnded;

        internal void Advance(float dt)
        {
            if (ended)
            {
                return;
            }
            time += dt;
            if (time >= length)
            {
                Host.Print("[video] " + gameObject.name + " ended" + (loop ? ", playing again" : ""));
                time = 0f;
                ended = !loop;
                onEnded?.Invoke(this);
            }
        }
    }
}
