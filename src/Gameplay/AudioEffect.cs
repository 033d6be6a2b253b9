using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class AudioEffect : AViewEffect
    {
        /// <summary>
        /// The enum value is used as the index of the AudioSource on the object, so reordering it
        /// changes which source each channel uses.
        /// </summary>
        public enum Channel
        {
            sfx, //sound effect (is muteable by the bgm button)
            sfxBgm, //long sound effect (is muteable by the bgm button)
            voice, //voice effects are stronger (for warning purposes)
            prioritary // sound cannot interrupted by other sounds (used for level transitions)
        }

        //Optimization purposes: do not refresh references in every frame.
        private AudioSource audioSource;

        private readonly int contentPack;
        private readonly string soundName;

        //Defines whether the sound created should override other sounds playing at the same channel
        private readonly Channel channel;
        private readonly bool ignoreIfPlaying;

        /// <summary>
        /// An equal sound fired within 1 frame is treated as the same effect.
        /// </summary>
        protected override int FramesToBeReused => 1;

        public AudioEffect(int referenceEntityId, int audioPackageHash, string soundName,
            Channel channel = Channel.sfx, bool ignoreIfPlaying = false)
            : base(referenceEntityId)
        {
            this.channel = channel;
            this.ignoreIfPlaying = ignoreIfPlaying;

            //IMPORTANT: this class name suggests that it plays sound from ANY package.
            //However, since we assume it will play from the current package, we should interpret it as it.
            this.contentPack = audioPackageHash;

            this.soundName = soundName;
        }

        /// <summary>
        /// Equality covers the pack and the name only. Channel and the ignore flag are not
        /// compared.
        /// </summary>
        protected override bool Equals(AViewEffect y)
        {
            if (!(y is AudioEffect))
                return false;

            var castedEffect = y as AudioEffect;
            return contentPack == castedEffect.contentPack && soundName == castedEffect.soundName;
        }

        protected override void OnCancel(GameObject root)
        {
            audioSource = null;
        }

        /// <summary>
        /// The source cached from the first play blocks replays of this same instance until
        /// OnCancel clears it.
        /// </summary>
        protected override void OnPlay(GameObject root, int skipFrames = 0)
        {
            if (audioSource != null) // Already playing
                return;

            audioSource = PlaySound(soundName, ignoreIfPlaying, root, this.audioSource, channel, contentPack, -1, skipFrames);
        }

        /// <summary>
        /// Returns null when there is no root, when the owning entity is not on screen, when the
        /// clip is missing, or when the call is skipped. A contentPack of -1 means the original
        /// pack.
        /// </summary>
        public static AudioSource PlaySound(string soundName, bool ignoreIfPlaying = false, GameObject root = null,
            AudioSource audioSource = null, Channel channel = Channel.prioritary, int contentPack = -1,
            int AudioOwnerEntityId = -1, int skipFrames = 0)
        {
            if (root == null)
            {
                root = GameSessionBehavior.Instance?.gameObject;
                if (root == null)
                    return null;
            }

            if (contentPack == -1)
                contentPack = ContentPacks.OriginalPackHash;

            if (audioSource == null)
            {
                GameObject relativeEntity = root;
                if (AudioOwnerEntityId >= 0)
                    relativeEntity = GameSessionBehavior.Instance.GetViewObject(AudioOwnerEntityId);

                if (relativeEntity == null) //Maybe the object has exited the screen
                    return null;

                audioSource = SetupAudioSource(relativeEntity, channel);
            }

            AudioClip ad = ContentPacks.Get(contentPack).GetSound(soundName);

            //If the sound should not interrupt another sound that still has a long part left to play
            if (ad == null ||
                (ignoreIfPlaying && audioSource.isPlaying && audioSource.clip != ad
                    && audioSource.clip.length - audioSource.time > ad.length * 0.66f))
            {
                //Don't play
                return null;
            }

            audioSource.clip = ad;
            audioSource.volume = GameSessionConfiguration.soundsVolume;
            audioSource.Stop();
            audioSource.Play();

            return audioSource;
        }

        /// <summary>
        /// Adds AudioSources until one exists at the channel index. For example, the voice channel
        /// makes sure there are at least 3 sources.
        /// </summary>
        private static AudioSource SetupAudioSource(GameObject relativeEntity, Channel channel)
        {
            var sources = relativeEntity.GetComponents<AudioSource>();

            int index = (int)channel;
            while (sources.Length <= index)
            {
                relativeEntity.AddComponent<AudioSource>();
                sources = relativeEntity.GetComponents<AudioSource>();
            }

            return sources[index];
        }
    }
}
