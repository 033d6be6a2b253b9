using System.IO;
using System.Linq;
using Sor2NewEra.Realm;
using UnityEngine;
namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Entity data read from a local content pack folder.
    /// </summary>
    public class LocalEntityData : AEntityData
    {
        /// <summary>
        /// Name of the entities folder inside a pack.
        /// </summary>
        private const string EntitiesFolder = "Entities";
        /// <summary>
        /// JSON file name for the entity's sprite settings, if present.
        /// </summary>
        private const string SpriteSettingsJsonFile = "spriteSettings.json";
        /// <summary>
        /// JSON file name for the entity's animations, if present.
        /// </summary>
        private const string AnimationsJsonFile = "animations.json";
        /// <summary>
        /// JSON file name for the entity's logic, if present.
        /// </summary>
        private const string LogicJsonFile = "logic.json";
        /// <summary>
        /// PNG file name for the entity's icon, if present.
        /// </summary>
        private const string IconFile = "icon.png";

        /// <summary>
        /// Path to the entity's base directory.
        /// </summary>
        private readonly string entityPath;
        /// <summary>
        /// Cached <see cref="SpriteSettingsData"/> object.
        /// </summary>
        private SpriteSettingsData spriteSettingsData;

        /// <summary>
        /// List all available entities inside the given content pack, by their path name.
        /// </summary>
        /// <param name="packHash">Pack to list entities.</param>
        /// <returns>All entities found.</returns>
        public static string[] ListEntitiesAtPack(string packHash)
        {
            // Pack folders are keyed by the raw pack hash string, unlike the constructor's base
            // call, which passes it through ContentPacks.GetHash.
            string packPath = Path.Combine(LocalContentPackSetup.ContentPacksFolder, packHash, EntitiesFolder);
            if (!Directory.Exists(packPath))
                return new string[0];

            // Each subdirectory name is an entity name; loose files in the folder are ignored.
            return new DirectoryInfo(packPath).GetDirectories().Select(info => info.Name).ToArray();
        }

        /// <summary>
        /// The base receives the converted hash while the folder path below keeps the raw string,
        /// so both forms must refer to the same pack.
        /// </summary>
        public LocalEntityData(string packHash, string entityName) : base(ContentPacks.GetHash(packHash), entityName)
        {
            entityPath = Path.Combine(LocalContentPackSetup.ContentPacksFolder, packHash, EntitiesFolder, entityName);
        }

        protected override ASpriteProvider SetupIconSprite()
        {
            // A default pivot puts the icon's origin at its bottom-left corner, at 100 pixels per
            // unit.
            return new LocalSpriteProvider(Path.Combine(entityPath, IconFile), default, 100);
        }

        protected ASpriteProvider SetupSprite(int frameIndex, Vector2 pivotInPixels, float pixelsPerUnit)
        {
            // Frame images are expected as "0.png", "1.png" and so on, one per pivot entry in the
            // sprite settings.
            return new LocalSpriteProvider(Path.Combine(entityPath, $"{frameIndex}.png"), pivotInPixels, pixelsPerUnit);
        }

        protected override SpriteSettingsData SetupSpriteSettingsData()
        {
            return ReadJson<SpriteSettingsData>(SpriteSettingsJsonFile);
        }

        protected override AnimationsSetData SetupAnimationsData()
        {
            return ReadJson<AnimationsSetData>(AnimationsJsonFile);
        }

        protected override LogicData SetupLogicsData()
        {
            return ReadJson<LogicData>(LogicJsonFile);
        }

        /// <summary>
        /// A missing file yields null rather than an error, so callers must treat each JSON part as
        /// optional.
        /// </summary>
        private T ReadJson<T>(string jsonFileName)
            where T : class
        {
            string jsonPath = Path.Combine(entityPath, jsonFileName);
            if (!File.Exists(jsonPath))
                return null;

            return UnityEngine.JsonUtility.FromJson<T>(File.ReadAllText(jsonPath));
        }

        protected override void UnloadProtectedFields()
        {
            base.UnloadProtectedFields();
            // Clear the cached settings too, so a reload after unloading re-reads the JSON from
            // disk.
            spriteSettingsData = null;
        }

        protected override void SetupSpriteFrames()
        {
            // Frames are built once per load; UnloadProtectedFields is what lets them be rebuilt.
            if (spriteFrames != null)
                return;

            var spriteSettings = GetSpriteSettingsData();
            // The number of frames comes from the pivot count, not from the PNG files present, so
            // a missing frame image only surfaces when that frame loads.
            int count = spriteSettings.pivots.Length;
            spriteFrames = new LocalSpriteProvider[count];
            float scale = spriteSettings.scale;
            // A larger scale means fewer pixels per unit and a bigger sprite; for example, a scale
            // of 2 gives 50 pixels per unit. A scale of zero yields infinity.
            var pixelsPerUnitMultiplier = 100f / scale;
            for (int i = 0; i < count; i++)
            {
                var pivot = spriteSettings.pivots[i];
                spriteFrames[i] = SetupSprite(i, pivot, pixelsPerUnitMultiplier);
            }
        }

        private SpriteSettingsData GetSpriteSettingsData()
        {
            // The settings are read lazily and cached until unload.
            return spriteSettingsData ??= SetupSpriteSettingsData();
        }
    }
}
