using System.Collections;
using UnityEngine;

namespace Sor2NewEra.Music
{
    /// <summary>
    /// A music of a local content pack: a WAV file played whole, from the start again when looping.
    /// </summary>
    public class LocalMusicPlayer : AMusicPlayer
    {
        private readonly string filePath;

        public LocalMusicPlayer(string packName, string name, AudioSource source) : base(source)
        {
            filePath = LocalAudioClipsSetup.GetMusicPath(packName, name);
        }

        public override IEnumerator LoadEnumerator()
        {
            if (clip == null)
            {
                clip = LocalAudioClipsSetup.LoadWav(filePath);
            }
            yield break;
        }
    }
}
