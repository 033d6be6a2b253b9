using System.Collections.Generic;
using Sor2NewEra.Gameplay;
using Sor2NewEra.Music;
using UnityEngine;

namespace Sor2NewEra
{
    /// <summary>
    /// Everything a game needs from one source: palettes, entities (the list index is the entity
    /// id), sounds, musics, levels, HUD, title and ending screens.
    /// </summary>
    public class ContentPack
    {
        public readonly string Name;

        /// <summary>
        /// 16x1 palette textures, keyed by their ROM address in decimal or by a custom key.
        /// </summary>
        public Dictionary<string, Texture2D> availablePalettes = new Dictionary<string, Texture2D>();
        public List<AEntityData> entities = new List<AEntityData>();
        public Dictionary<string, IAudioClipProvider> sounds = new Dictionary<string, IAudioClipProvider>();
        public Dictionary<string, AMusicPlayer> musics = new Dictionary<string, AMusicPlayer>();

        public LevelData[] Levels;
        public IHudProvider hudProvider;
        public IGameObjectProvider titleScreen;
        public List<IGameObjectProvider> endingScreens;

        public ContentPack(string name)
        {
            Name = name;
        }

        public Texture2D GetPalette(int address)
        {
            return GetPalette(address.ToString());
        }

        /// <summary>
        /// Null for an unknown key.
        /// </summary>
        public Texture2D GetPalette(string key)
        {
            availablePalettes.TryGetValue(key, out Texture2D palette);
            return palette;
        }

        /// <summary>
        /// Null for an id outside the list, or for an id the pack leaves empty.
        /// </summary>
        public AEntityData GetEntity(int entityId)
        {
            return entityId >= 0 && entityId < entities.Count ? entities[entityId] : null;
        }

        /// <summary>
        /// Null for an unknown or null name.
        /// </summary>
        public AMusicPlayer GetMusic(string name)
        {
            if (name == null)
                return null;
            musics.TryGetValue(name, out AMusicPlayer music);
            return music;
        }

        /// <summary>
        /// Null for an unknown name, which callers take as "don't play".
        /// </summary>
        public AudioClip GetSound(string name)
        {
            return sounds.TryGetValue(name, out IAudioClipProvider sound) ? sound.AudioClip : null;
        }

        public void SetupHud(Transform root, in GameModel game)
        {
            hudProvider.SetupHud(root, in game);
        }
    }
}
