using System.Collections;
using Sor2NewEra.Gameplay;
using UnityEngine;

namespace Sor2NewEra.Music
{
    /// <summary>
    /// A sound whose clip was made when the pack was set up (the ROM's sounds).
    /// </summary>
    public class PreloadedAudioClipProvider : IAudioClipProvider
    {
        private readonly AudioClip audioClip;

        public PreloadedAudioClipProvider(AudioClip clip)
        {
            audioClip = clip;
        }

        public AudioClip AudioClip => audioClip;

        public IEnumerator LoadEnumerator()
        {
            // Already loaded.
            yield break;
        }

        /// <summary>
        /// The clip stays: it was made from data that is not read again.
        /// </summary>
        public void Unload()
        {
        }
    }
}
