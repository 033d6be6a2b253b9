/*
 * Declares a tile spec and the interfaces that set up graphics and that load, update and unload
 * scrolling backgrounds and audio.
 */
namespace Sor2NewEra.Gameplay
{
    public struct TileSpecification
    {
        public int tileIndex;
        public bool flipX;
        public bool flipY;
    }

    public interface IGameObjectProvider
    {
        void Setup(UnityEngine.GameObject root, UnityEngine.Texture2D palette = null);
    }

    public interface IScrollableBackground
    {
        bool IsLoaded { get; }
        void Load();
        void Activate();
        /// <summary>
        /// Takes the background that will follow this one, null by default.
        /// </summary>
        void Unload(IScrollableBackground nextBackground = null);
        void Update(UnityEngine.Vector2 cameraPosition, in GameModel game, bool isRunning);
    }

    public interface IAudioClipProvider
    {
        /// <summary>
        /// Returns an enumerator, so a coroutine can step through the loading.
        /// </summary>
        System.Collections.IEnumerator LoadEnumerator();
        void Unload();
        UnityEngine.AudioClip AudioClip { get; }
    }
}
