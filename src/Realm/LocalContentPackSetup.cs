/*
 * Registers content packs from Data/ContentPacks, where each subfolder name is a pack name. Setup
 * builds each pack once per hash, loads its entities, sounds and music players, and only then adds
 * it to ContentPacks.packs.
 */
using System.IO;
using Sor2NewEra.Gameplay;
using Sor2NewEra.Music;
using System.Linq;

namespace Sor2NewEra.Realm
{
    public static class LocalContentPackSetup
    {
        internal const string DataFolder = "Data";
        internal static readonly string ContentPacksFolder = Path.Combine(DataFolder, "ContentPacks");

        public static string[] GetLocalContentpackHashs()
        {
            // A missing folder yields an empty array rather than an exception.
            if (!Directory.Exists(ContentPacksFolder)) return new string[0];
            return new DirectoryInfo(ContentPacksFolder).GetDirectories().Select(info => info.Name).ToArray();
        }

        public static void Setup(string packName)
        {
            int hash = ContentPacks.GetHash(packName);
            // A pack whose hash is already registered is not loaded again. Because registration is
            // the last step, a failure during setup leaves nothing registered.
            if (ContentPacks.packs.ContainsKey(hash)) return;

            var pack = new ContentPack(packName);
            SetupEntities(pack);
            SetupAudio(pack);

            ContentPacks.packs.Add(hash, pack);
        }

        private static void SetupEntities(ContentPack pack)
        {
            var hashs = LocalEntityData.ListEntitiesAtPack(pack.Name);
            for (int i = 0; i < hashs.Length; i++)
            {
                pack.entities.Add(new LocalEntityData(pack.Name, hashs[i]));
            }
        }

        private static void SetupAudio(ContentPack pack)
        {
            var paths = LocalAudioClipsSetup.ListSoundsAtPack(pack.Name);
            var names = LocalAudioClipsSetup.ListMusicsAtPack(pack.Name);

            for (int i = 0; i < paths.Length; i++)
            {
                string path = paths[i];
                IAudioClipProvider provider = new LocalAudioClipProvider(pack.Name, path);
                // Drains the load enumerator on the spot, so each sound loads fully before the
                // next one starts.
                for (System.Collections.IEnumerator load = provider.LoadEnumerator(); load.MoveNext();) { }
                // Sounds are keyed by file name without extension, and musics by their listed
                // name.
                pack.sounds.Add(Path.GetFileNameWithoutExtension(path), provider);
            }

            for (int i = 0; i < names.Length; i++)
            {
                AMusicPlayer provider = new LocalMusicPlayer(pack.Name, names[i], MusicBehaviour.AudioSource);
                pack.musics.Add(names[i], provider);
            }
        }
    }
}
