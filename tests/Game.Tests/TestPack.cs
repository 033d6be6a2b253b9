using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sor2NewEra.Gameplay;
using Sor2NewEra.RomExtract;
using Sor2NewEra.Menu;
using Sor2NewEra.Music;
using Sor2NewEra.Start;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace Sor2NewEra.Tests
{
    /// <summary>
    /// A small content pack built in code and registered as the original one, as after a successful extraction:
    /// palettes, the player Max (id 0), the enemy Galsia (id 4), one level of one scene, the HUD and one ending.
    /// With it, the start's scenes and helpers to step frames and press keys.
    /// </summary>
    public static class TestPack
    {
        public const int Player = 0;
        public const int Enemy = 4;
        public const int EnemyHealth = 20;

        /// <summary>
        /// The scene's background; it keeps the camera position it was last updated with.
        /// </summary>
        public static Backdrop Background { get; private set; }

        /// <summary>
        /// A fresh engine and data folder, the start's scenes, and the pack registered.
        /// </summary>
        public static ContentPack Register()
        {
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));
            Engine.Reset();
            // The game fixes the replay's path on first use (a player's data folder never moves): an earlier test's
            // last run is not this one's.
            if (File.Exists(ReplayService.RecordFilePath))
            {
                File.Delete(ReplayService.RecordFilePath);
            }
            Start.Scenes.RegisterAll();
            var pack = new ContentPack("Test pack");
            var keys = RomGuide.entityGuides.Where(g => g != null).SelectMany(g => g.PaletteAddresses).Concat(RomGuide.EnemyAltPaletteAddresses)
                .Concat(new[] { 0xA5E0, 30016, 30048 }).Select(a => a.ToString()).Append("Scene");
            foreach (string key in keys.Distinct())
            {
                pack.availablePalettes[key] = PaletteLoader.Create(Enumerable.Range(0, 16).Select(i => new Color(i / 15f, i / 15f, i / 15f)).ToArray());
            }

            // The four players (ids 0 to 3, Max first) punch in front of them (animations 0x3A to 0x40).
            foreach (string name in new[] { "Max", "Axel", "Blaze", "Skate" })
            {
                var player = new Entity(name, pack.entities.Count, 64, 0x180, true);
                LogicData logic = player.GetLogicData();
                for (int i = 0x3A >> 1; i <= 0x40 >> 1; i++)
                {
                    logic.animationsLogic[i].hitboxes = new[] { new HitboxData { duration = logic.animationsLogic[i].duration, damage = 8, hitBox = new IntRect2Model { y = 40, width = 40, height = 30 } } };
                }
                pack.entities.Add(player);
            }
            pack.entities.Add(new Entity("Galsia", Enemy, 35, 0x100, false));
            // The other enemies, items and effects (the stage banner's letters, shadow, hit sparks and dust are entities 79 to 84) are blank.
            while (pack.entities.Count <= 84)
            {
                pack.entities.Add(new Entity("Entity " + pack.entities.Count, pack.entities.Count, 64, 0, false));
            }

            // Every track is one second of silence.
            byte[] silence = new byte[0x44];
            BitConverter.GetBytes(0x206D6756).CopyTo(silence, 0x00);
            BitConverter.GetBytes(silence.Length - 0x04).CopyTo(silence, 0x04);
            BitConverter.GetBytes(0x150).CopyTo(silence, 0x08);
            BitConverter.GetBytes(44100).CopyTo(silence, 0x18);
            BitConverter.GetBytes(0x40 - 0x34).CopyTo(silence, 0x34);
            new byte[] { 0x61, 0x44, 0xAC, 0x66 }.CopyTo(silence, 0x40);
            for (int i = 0; i <= 25; i++)
            {
                pack.musics["M" + i] = new VgmMusicPlayer(new MemoryStream(silence), MusicBehaviour.Instance.GetComponent<AudioSource>());
            }

            var galsia = new CharacterLoadcueData
            {
                pack = ContentPacks.OriginalPackHash, entityId = Enemy, triggerType = EnemyTriggerType.Immediately, health = EnemyHealth,
                position_A_C = new IntVector2Model(220, 180), displayName = "GALSIA", deathScore = 100,
                collisionBox_3_4_5 = new BoundingBox { rect = new IntRect2Model { x = -8, width = 16, height = 60 }, depth = 8 },
            };
            var scene = new SceneData
            {
                MusicName = "M0", SceneEnterCodeId = 1, SceneExitCodeId = SceneExitController.SceneExitType.None,
                WallLimitsData = new[] { 144, 144, 0, 0, 0, 0 }, alternativePalette = "Scene", ScrollableBackground = Background = new Backdrop(),
                Loadcues = new SceneLoadcuesData
                {
                    enemies1 = new[] { galsia }, enemies2 = new CharacterLoadcueData[0], items = new ItemLoadcueData[0],
                    extraEnemies1 = new CharacterLoadcueData[0], extraEnemies2 = new CharacterLoadcueData[0], extraItems = new ItemLoadcueData[0],
                },
            };
            pack.Levels = new[] { new LevelData { Scenes = new[] { scene } } };
            pack.hudProvider = new RomHudProvider(new BinaryReaderBigEndian(new MemoryStream(new byte[0x32000 + 0x15E0])));
            pack.endingScreens = new List<IGameObjectProvider> { new Picture() };

            ContentPacks.packs.Clear();
            ContentPacks.packs[ContentPacks.OriginalPackHash] = pack;
            for (int line = 0; line < 8; line++)
            {
                PaletteLines.SetPaletteLine(line, pack.GetPalette(0xA5E0));
            }
            return pack;
        }

        /// <summary>
        /// Puts another enemy type in the pack at its code id (which is its entity id), with that many animations.
        /// </summary>
        public static AEntityData AddEnemy(ContentPack pack, int codeId, int animations)
        {
            while (pack.entities.Count <= codeId)
            {
                pack.entities.Add(null);
            }
            return pack.entities[codeId] = new Entity("Enemy " + codeId, codeId, animations, 0x100, false);
        }

        /// <summary>
        /// Builds the boot scene's lasting objects, loads the settings as the intro does, and starts a one-player
        /// game of Max in the game scene, run for that many frames.
        /// </summary>
        public static void StartGame(int frames)
        {
            SceneManager.LoadScene(0);
            Engine.Frame();
            GameSessionConfiguration.LoadFromPlayerPrefs();
            GlobalInput.Instance.LoadControls();
            GameSessionConfiguration.data = GameModes.GetGameSessionDataForGameMode(GameSessionConfiguration.gameMode);
            GameSessionConfiguration.playersId = new[] { Player, -1, -1, -1 };
            GameSessionConfiguration.playersPaletteId = new[] { 0, 0, 0, 0 };
            SceneManager.LoadScene("GameScene");
            Frames(frames);
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Engine.Frame();
            }
        }

        /// <summary>
        /// Holds a key for some frames, then lets it go for one.
        /// </summary>
        public static void Press(Key key, int frames = 4)
        {
            Keyboard.current.SetKey(key, true);
            Frames(frames);
            Keyboard.current.SetKey(key, false);
            Frames(1);
        }

        /// <summary>
        /// Steps frames until the condition holds; false if it still does not after that many frames.
        /// </summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !condition(); i++)
            {
                Engine.Frame();
            }
            return condition();
        }

        /// <summary>
        /// A 2 MiB image with the header, sizes and checksum the integrity check wants, and nothing else.
        /// </summary>
        public static string WriteSyntheticRom()
        {
            byte[] rom = new byte[2 * 1024 * 1024];
            RomGuide.RomHeader.CopyTo(rom, RomGuide.RomHeaderAddress);
            rom[RomGuide.ChecksumAddress] = 0x74;
            rom[RomGuide.ChecksumAddress + 1] = 0x47;
            new byte[] { 0x00, 0x1F, 0xFF, 0xFF }.CopyTo(rom, RomGuide.RomSizeAddress);
            // The words from 0x200 on must add up to the checksum: one filler word makes them.
            rom[RomGuide.RomBeginningAddress] = 0x74;
            rom[RomGuide.RomBeginningAddress + 1] = 0x47;
            string path = Path.Combine(Application.dataPath, "synthetic.bin");
            File.WriteAllBytes(path, rom);
            return path;
        }

        // An entity of one blank 8x8 frame a animation, 8 ticks long.
        private sealed class Entity : SimplerEntityData
        {
            public Entity(string name, int codeId, int animations, int walkSpeed, bool playable)
                : base(name, new SimplerCharacter(0, false, Enumerable.Range(0, animations).Select(_ => new[] { new CustomFrameMapping { width = 1, height = 1, delay = 8 } }).ToArray()), new MemoryStream(new byte[animations * 64]))
            {
                logicData.codeId = codeId;
                logicData.isPlayable = playable;
                logicData.walkSpeed = walkSpeed;
                logicData.frontGrabOffset = 24;
                logicData.backGrabOffset = 24;
                foreach (AnimationLogicData animation in logicData.animationsLogic)
                {
                    animation.hitboxes = new HitboxData[0];
                }
                // The enemies' AI table (8 aggressiveness rows of 40 values), all 16.
                if (!playable)
                {
                    logicData.aiData = new int[8, 40];
                    for (int i = 0; i < logicData.aiData.Length; i++)
                    {
                        logicData.aiData[i / 40, i % 40] = 16;
                    }
                }
                iconSprite = new RomSpriteProvider(Sor2NewEra.RomExtract.Sprite.Read(new MemoryStream(new byte[64]), new CustomFrameMapping { width = 1, height = 1, delay = 1 }));
                largeIconSprite = new Picture();
            }
        }

        private sealed class Picture : IGameObjectProvider
        {
            public void Setup(GameObject root, Texture2D palette = null) => root.AddComponent<SpriteRenderer>();
        }

        public sealed class Backdrop : IScrollableBackground
        {
            public Vector2 CameraPosition { get; private set; }

            public bool IsLoaded => true;

            public void Load()
            {
            }

            public void Activate()
            {
            }

            public void Unload(IScrollableBackground nextBackground = null)
            {
            }

            public void Update(Vector2 cameraPosition, in GameModel game, bool isRunning)
            {
                CameraPosition = cameraPosition;
            }
        }
    }
}
