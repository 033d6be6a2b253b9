using System.Collections.Generic;
using Sor2NewEra.Gameplay;
using Sor2NewEra.Music;
using UnityEngine;

namespace Sor2NewEra
{
    /// <summary>
    /// Every registered content pack, keyed by its hash. The pack extracted from the ROM is kept
    /// under the fixed OriginalPackHash; local packs use GetHash of their folder name.
    /// </summary>
    public static class ContentPacks
    {
        /// <summary>
        /// Fixed key of the pack extracted from the ROM. Replays, saved configurations and
        /// session headers store pack hashes, so this value must never change.
        /// </summary>
        public const int OriginalPackHash = 0;

        public static Dictionary<int, ContentPack> packs = new Dictionary<int, ContentPack>();

        public static ContentPack Original => Get(OriginalPackHash);

        /// <summary>
        /// Null when no pack is registered under the hash.
        /// </summary>
        public static ContentPack Get(int packHash)
        {
            packs.TryGetValue(packHash, out ContentPack pack);
            return pack;
        }

        /// <summary>
        /// 32-bit FNV-1a over the name's characters. Unlike string.GetHashCode it gives the same
        /// value on every run and machine, which stored and networked pack hashes rely on.
        /// </summary>
        public static int GetHash(string packName)
        {
            uint hash = 2166136261;
            foreach (char c in packName)
            {
                hash ^= c;
                hash *= 16777619;
            }
            return (int)hash;
        }

        public static SceneData GetScene(in GameModel game)
        {
            return GetScene(game.pack, game.levelId, game.sceneId);
        }

        public static SceneData GetScene(int pack, int levelId, int sceneId)
        {
            return Get(pack).Levels[levelId].Scenes[sceneId];
        }

        public static SceneData GetNextScene(in GameModel game)
        {
            return GetScene(game.pack, game.levelId, game.sceneId + 1);
        }

        public static SceneData GetPreviousScene(in GameModel game)
        {
            return GetScene(game.pack, game.levelId, game.sceneId - 1);
        }

        public static IScrollableBackground GetBackground(in GameModel game)
        {
            return GetScene(in game).ScrollableBackground;
        }

        public static IScrollableBackground GetBackground(int pack, int levelId, int sceneId)
        {
            return GetScene(pack, levelId, sceneId).ScrollableBackground;
        }

        /// <summary>
        /// The music named by the scene, from the same pack.
        /// </summary>
        public static AMusicPlayer GetMusic(int pack, int levelId, int sceneId)
        {
            return Get(pack).GetMusic(GetScene(pack, levelId, sceneId).MusicName);
        }

        /// <summary>
        /// The palette the current scene names as its alternative one (palette line 1).
        /// </summary>
        public static Texture2D GetAlternativePalette(in GameModel game)
        {
            return Get(game.pack).GetPalette(GetScene(in game).alternativePalette);
        }

        /// <summary>
        /// The select screen always takes characters from the original pack, by entity id, so
        /// only its playable entities are listed, in entity order.
        /// </summary>
        public static List<AEntityData> GetPlayableEntities()
        {
            List<AEntityData> playableEntities = new List<AEntityData>();
            foreach (AEntityData entity in Original.entities)
            {
                if (entity != null && entity.GetLogicData().isPlayable)
                {
                    playableEntities.Add(entity);
                }
            }
            return playableEntities;
        }
    }
}
