/*
 * Reads a local pack's sound from its WAV file when loaded, in a single step. Unload destroys the
 * clip, so a later load reads the file again.
 */
using System.Collections;
using Sor2NewEra.Gameplay;
using UnityEngine;

namespace Sor2NewEra.Music
{
    /// <summary>
    /// A sound of a local content pack, read from its WAV file when loaded.
    /// </summary>
    public class LocalAudioClipProvider : IAudioClipProvider
    {
        private readonly string filePath;
        private AudioClip audioClip;

        public LocalAudioClipProvider(string packName, string path)
        {
            filePath = LocalAudioClipsSetup.GetSoundPath(packName, path);
        }

        public AudioClip AudioClip => audioClip;

        public IEnumerator LoadEnumerator()
        {
            // A broken file leaves the clip null, so the next load tries the file again.
            if (audioClip == null)
            {
                audioClip = LocalAudioClipsSetup.LoadWav(filePath);
            }
            yield break;
        }

        public void Unload()
        {
            if (audioClip != null)
            {
                // Nulling the field lets LoadEnumerator make a new clip.
                Object.Destroy(audioClip);
                audioClip = null;
            }
        }
    }
}
