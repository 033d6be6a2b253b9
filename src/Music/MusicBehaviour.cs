/*
 * Keeps one music player active for the whole game on a lazily created singleton that survives
 * scene loads and carries its own AudioSource. PlayAsync either replays a player that is already
 * loaded or starts a coroutine that loads it and then plays it. Loading and fading share a single
 * coroutine slot, and Stop and FadeOut cancel whatever is in that slot first. Playback volume is
 * taken from the session configuration each time a track starts.
 */
using Sor2NewEra.Gameplay;
using System.Collections;
using UnityEngine;

namespace Sor2NewEra.Music
{
    /// <summary>
    /// Handles the playing of a music resource.
    /// </summary>
    public class MusicBehaviour : MonoBehaviour
    {
        private static MusicBehaviour instance;
        private AudioSource audioSource;
        /// <summary>
        /// Reading this static property goes through Instance, so it creates the singleton and its
        /// AudioSource if they do not exist yet.
        /// </summary>
        internal static AudioSource AudioSource=> Instance.audioSource;

        private AMusicPlayer musicPlayer;
        /// <summary>
        /// Becomes true only after LoadEnumerator finishes for the current musicPlayer, and is
        /// reset whenever a different player is assigned.
        /// </summary>
        private bool musicLoaded;

        public void Stop()
        {
            // The pending coroutine is cancelled first so that a load finishing later cannot call
            // Play after the stop.
            StopMusicCoroutine();
            musicPlayer?.Stop();
            
            audioSource.Stop();
        }

        public void Pause()
        {
            musicPlayer?.Pause();
        }

        public void Resume()
        {
            musicPlayer?.Resume();
        }

        /// <summary>
        /// Holds the one running load or fade coroutine, or null when none is pending; PlayAsync
        /// treats a pending load of the same player as already playing.
        /// </summary>
        private Coroutine MusicCoroutine = null;

        private void StopMusicCoroutine()
        {
            if (MusicCoroutine != null)
            {
                StopCoroutine(MusicCoroutine);
            }

            MusicCoroutine = null;
        }

        public MusicBehaviour() { }

        public void PlayAsync(AMusicPlayer musicPlayer, bool loop = true, bool ignoreIfAlreadyPlaying = true)
        {
            if(ignoreIfAlreadyPlaying)
            {
                // We check that we are not already playing this music, otherwise we don't do anything. 
                if (this.musicPlayer == musicPlayer && (musicPlayer.IsPlaying || MusicCoroutine != null))
                    return;
            }

            Stop();

            // A player that is the same one and already loaded is replayed without reloading, for
            // example PlayAsync(a, ignoreIfAlreadyPlaying: false) while a is loaded simply
            // restarts a.
            if (this.musicPlayer != musicPlayer || !musicLoaded)
            {
                this.musicPlayer = musicPlayer;
                musicLoaded = false;
                MusicCoroutine = StartCoroutine(LoadAndPlayEnumerator(loop));
            }
            else
            {
                Play(loop);
            }
        }

        public void SetVolume(float volume)
        {
            musicPlayer.Volume = volume;
        }

        public void FadeOut(float timeInSeconds = 1f)
        {
            StopMusicCoroutine();
            if (musicPlayer == null || !musicPlayer.IsPlaying) return;

            // A zero or negative duration stops the music at once instead of fading.
            if (timeInSeconds <= 0f)
            {
                Stop();
            }
            else
            {
                MusicCoroutine = StartCoroutine(FadeOutEnumerator(timeInSeconds));
            }
        }

        private IEnumerator LoadAndPlayEnumerator(bool loop)
        {
            yield return musicPlayer.LoadEnumerator();
            musicLoaded = true;
            // The slot is cleared before Play so the stop and duplicate checks no longer see a
            // pending load.
            MusicCoroutine = null;
            Play(loop);
        }

        private IEnumerator FadeOutEnumerator(float timeInSeconds)
        {
            yield return musicPlayer.FadeOut(timeInSeconds);
            MusicCoroutine = null;
        }

        private void Play(bool loop)
        {
            // Volume is reapplied from the session setting on every play, so a value given earlier
            // through SetVolume does not carry over to the next track.
            musicPlayer.Volume = GameSessionConfiguration.musicVolume;
            musicPlayer.Play(loop);
        }

        public static MusicBehaviour Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new("MusicBehaviour");
                    instance = go.AddComponent<MusicBehaviour>();
                    instance.audioSource = go.AddComponent<AudioSource>();
                    // Keeps the music object, and so the playing track, alive across scene
                    // changes.
                    DontDestroyOnLoad(go);
                }
                return instance;
            }
        }
    }
}
