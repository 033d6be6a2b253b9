/*
 * Collects fixed ROM offsets, expected header values, counts and static lookup tables for
 * entities, levels and scenes, plus one method that picks which difficulty labels to show from
 * achievement flags. RomIntegrityChecker reads SizeInBytes, RomHeaderAddress, RomHeader,
 * ChecksumAddress, ChecksumInHeader, RomSizeAddress, RomSizeInHeader and RomBeginningAddress.
 * Static fields are initialized in textual order, and several tables read earlier ones while they
 * are built: entityGuides calls GetJetPalettes, which reads EnemyAltPaletteAddresses, and
 * SceneAltPaletteNames reads both. Moving a field above what it reads therefore changes its value
 * or throws during type initialization.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Sor2NewEra.Gameplay;

namespace Sor2NewEra.RomExtract
{
    /// <summary>
    /// Every member of RomGuide itself is a constant or static, so it is used without creating an
    /// instance.
    /// </summary>
    public class RomGuide
    {
        public const int SuperMania = 12;
        public const int MegaMania = 14;

        // AUDIO
        public const int NumVoices = 53;
        public const int NumSoundEffects = 53;
        public const int NumMusics = 26;

        /// <summary>
        /// 2097152 is 2 × 1024 × 1024; RomIntegrityChecker sets FileSizeIsNot2MB when the stream
        /// length differs.
        /// </summary>
        public const int SizeInBytes = 2097152;
        /// <summary>
        /// RomIntegrityChecker reads RomHeader.Length bytes from this offset and compares them with
        /// RomHeader.
        /// </summary>
        public const int RomHeaderAddress = 256;
        /// <summary>
        /// The computed checksum sums two-byte words from this offset to the end of the file, so
        /// the bytes before it, header included, are not counted.
        /// </summary>
        public const int RomBeginningAddress = 512;
        /// <summary>
        /// RomIntegrityChecker reads a signed two-byte value here and tests it both against
        /// ChecksumInHeader and against the computed sum.
        /// </summary>
        public const int ChecksumAddress = 398;
        /// <summary>
        /// A four-byte value is read here. Its expected value, RomSizeInHeader (2097151), is
        /// SizeInBytes minus 1, and the checker also compares the value with the stream length
        /// minus 1.
        /// </summary>
        public const int RomSizeAddress = 420;
        /// <summary>
        /// Held as short because it is compared with a signed two-byte read; 29767 is within the
        /// range of short.
        /// </summary>
        public const short ChecksumInHeader = 29767;
        public const int RomSizeInHeader = 2097151;
        /// <summary>
        /// Compared byte for byte with SequenceEqual, so any difference in length or content sets
        /// DoesntContainSOR2Header.
        /// </summary>
        public static readonly byte[] RomHeader = new byte[] { 0x53, 0x45, 0x47, 0x41, 0x20, 0x47, 0x45, 0x4E, 0x45, 0x53, 0x49, 0x53, 0x20, 0x20, 0x20, 0x20, 0x28, 0x43, 0x29, 0x53, 0x45, 0x47, 0x41, 0x20, 0x31, 0x39, 0x39, 0x32, 0x2E, 0x4F, 0x43, 0x54, 0x42, 0x41, 0x52, 0x45, 0x20, 0x4B, 0x4E, 0x55, 0x43, 0x4B, 0x4C, 0x45, 0x20, 0x32, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x53, 0x54, 0x52, 0x45, 0x45, 0x54, 0x53, 0x20, 0x4F, 0x46, 0x20, 0x52, 0x41, 0x47, 0x45, 0x20, 0x32, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x47, 0x4D, 0x20, 0x4D, 0x4B, 0x2D, 0x31, 0x30, 0x35, 0x34, 0x20, 0x2D, 0x30, 0x30 };

        public const int EnemiesLoadCuesAddress = 2028700;

        public const int EnemyNameSize = 8;

        public const int NumLevels = 8;
        public const int NumScenesAddress = 33222;
        public const int SceneEnterCodeIdsAddress = 33000;
        public const int SceneLeaveCodeIdsAddress = 33202;

        /// <summary>
        /// Unlike its neighbours, this is a static field rather than a constant, so it can be
        /// reassigned at run time. Its starting value of 64 equals the total number of entries over
        /// the rows of SceneMusicNames, and also over the rows of SceneAltPaletteNames.
        /// </summary>
        public static int NumScenes = 64;

        public const int WallLimitsAddress = 55440;
        public const int ScrollLimitsAddress = 14742;
        public const int BackgroundBlockIdsAddress = 15844;
        public const int ForegroundBlockIdsAddress = 15862;
        public const int BackgroundCompressedMappingsAddress = 38670;
        public const int BackgroundCompressedArtAddress = 38368;
        public const int ForegroundCompressedArtAddress = 38066;
        public const int StartOfSecondTiles = 280;

        public const int ScenePalettesAddress = 38972;
        public const int PaletteRotationIndexAddress = 2866;
        public const int ForegroundUpdateAddress = 12664;

        /// <summary>
        /// The outer array is sized by NumLevels, so its initializer must list exactly eight rows
        /// or it does not compile. The row lengths are 7, 7, 9, 12, 6, 6, 10 and 7, matching
        /// SceneAltPaletteNames row by row.
        /// </summary>
        public static readonly string[][] SceneMusicNames = new string[NumLevels][]
        {
            new string[] { "M0", "M0", "M0", "M0", "M3", "M3", "M16" },
            new string[] { "M7", "M7", "M7", "M7", "M21", "M7", "M7", },
            new string[] { "M14", "M14", "M14", "M14", "M20", "M14", "M18", "M18", "M18" },
            new string[] { "M15", "M15", "M15", "M15", "M15", "M8", "M8", "M8", "M8", "M8", "M8", "M2" },
            new string[] { "M6", "M6", "M6", "M6", "M6", "M2" },
            new string[] { "M12", "M12", "M5", "M5", "M5", "M2" },
            new string[] { "M24", "M24", "M24", "M19", "M19", "M19", "M19", "M19", "M19", "M2" },
            new string[] { "M10", "M10", "M10", "M10", "M10", "M10", "M17" },
        };

        /// <summary>
        /// Eight labels at positions 0 to 7. GetDifficultiesTextDependingOnPlayerPrefs slices them
        /// by position, so inserting, removing or reordering a label changes what every case
        /// returns.
        /// </summary>
        public static readonly string[] DifficultiesText = new string[] { "Very Easy", "Easy", "Normal", "Hard", "Hardest", "Mania", "Mania Plus", "MegaMania" };

        /// <summary>
        /// Checks run from most to least unlocked, and the first match wins. Anniversary with
        /// MegaMania gives all eight labels, anniversary with SuperMania gives seven, Mania gives
        /// six whatever isAniversary is, and any other case gives four.
        /// </summary>
        public static string[] GetDifficultiesTextDependingOnPlayerPrefs(bool isAniversary)
        {
            // Returns the static DifficultiesText array itself rather than a new one, so a caller
            // writing into the result changes it for later calls.
            if(isAniversary && AchievementsService.AchievedMegaMania)
                return DifficultiesText;

            // A List copy lets GetRange and ToArray build new arrays for the remaining cases.
            var diffs = new List<string>(DifficultiesText);

            // GetRange(0, 7) keeps Very Easy through Mania Plus, dropping only MegaMania.
            if(isAniversary && AchievementsService.AchievedSuperMania)
                return diffs.GetRange(0, diffs.Count - 1).ToArray();

            // GetRange(0, 6) keeps Very Easy through Mania.
            if(AchievementsService.AchievedMania)
                return diffs.GetRange(0, diffs.Count - 2).ToArray();

            // GetRange(1, 4) drops Very Easy and the last three labels, leaving Easy, Normal, Hard
            // and Hardest.
            return diffs.GetRange(1, diffs.Count - 4).ToArray();
        }

        /// <summary>
        /// This is the first palette address of each of the four playable entries in entityGuides,
        /// and the second address in Jet's list built by GetJetPalettes.
        /// </summary>
        public const int DefaultPaletteAddress = 42464;
        public const int AnimationsListAddress = 134828;
        public const int HitsListAddress = 18752;
        public const int WeaponsListAddress = 69668;
        public const int IconsListAddress = 27938;
        public const int SpeedIndexAddress = 49386;
        /// <summary>
        /// Matches the four playable entries that open entityGuides (Max, Axel, Blaze, Skate) and
        /// the four entries of CharacterPortraitsPlaneMapAddress.
        /// </summary>
        public const int NumPlayableEntities = 4;
        public const int ShadowArtAddress = 221352;
        public const int BlueHitArtAddress = 221480;
        public const int SmallHitArtAddress = 221736;
        public const int BigHitArtAddress = 221864;
        public const int DustArtAddress = 222280;
        public const int PickUpItemsArtAddress = 222664;

        public const int UiArtAddress = 204800;
        public const int UiArtLenght = 5600;

        public const int TitleScreenCompressedArtAddress = 233496;
        public const int TitleScreenPlaneMapAddress = 232340;
        public const int TitleScreenPaletteAddress = 23956;
        public const int TitleScreenPaletteRotationAddress = 23440;
        public const int TitleScreenPaletteRotationPalettesAddress = 23472;

        public const int CharacterPortraitsCompressedArtAddress =  215704;
        /// <summary>
        /// The dark and light palettes sit 32 bytes apart, as do the second palettes of the four
        /// playable entries (67866 to 67962). Thirty-two bytes is the size of one palette as
        /// PaletteLoader.Load reads it: 16 colors of two bytes each.
        /// </summary>
        public const int CharacterSelectDarkPaletteAddress =  30016;
        public const int CharacterSelectLightPaletteAddress =  30048;

        /// <summary>
        /// One address per playable entity, each 64 bytes after the previous one.
        /// </summary>
        public static readonly int[] CharacterPortraitsPlaneMapAddress = new int[] {215448, 215512, 215576, 215640};

        /// <summary>
        /// Six entries, each built from three values, in the order their trailing labels give.
        /// </summary>
        public static readonly EndingScreenData[] EndingScreens = new EndingScreenData[]
        {
            new EndingScreenData( 167766, 192198, 194694 ), //Pre intro
            new EndingScreenData( 171946, 192636, 194728 ), //Pre battle 1
            new EndingScreenData( 174596, 193058, 194762 ), //Pre battle 2
            new EndingScreenData( 179034, 193458, 194796 ), //Pre battle 3
            new EndingScreenData( 183104, 193828, 194830 ), //Ending 1
            new EndingScreenData( 187826, 194258, 194864 ), //Ending 2
        };

        public const int P1P2IconsArtAddress = 221096;
        public const int FrontGrabOffsetsIndexAddress = 22042;
        public const int BackGrabOffsetsIndexAddress = 22162;
        public const int QuakeForcesIndexAddress = 60174;
        public const int BlazeFrontSlamThrowPositionsAddress = 53718;
        public const int BlazeFrontSlamReleaseAddress = 54632;
        public const int MaxAirThrowPositionsAddress = 53722;
        public const int MaxAirThrowReleaseAddress = 54608;
        public const int frontThrowPositionsIndexAddress = 53726;
        public const int frontReleaseIndexAddress = 54368;
        public const int backThrowPositionsIndexAddress = 54248;
        public const int backReleaseIndexAddress = 54616;

        /// <summary>
        /// Six palette addresses, 34 bytes apart. SceneAltPaletteNames picks them by index 0 to 5,
        /// and GetJetPalettes appends all six to Jet's list. Because GetJetPalettes runs while
        /// entityGuides initializes, this field must stay declared above entityGuides.
        /// </summary>
        public static readonly int[] EnemyAltPaletteAddresses = new int[]
        {
            2030476, 2030510, 2030544,
            2030578, 2030612, 2030646
        };

        /// <summary>
        /// Position 4 of entityGuides is Galsia, the first entry after the four playable ones.
        /// AISettings entry k lines up with entityGuides entry k + 4 up to position 29. For
        /// example, Mingo's null at 14 matches the null at AISettings 10, and the last two nulls in
        /// AISettings match the unnamed entry at 28 and Vehelits at 29.
        /// </summary>
        public const int FirstEnemyCodeIndex = 4;
        /// <summary>
        /// Position 30 of entityGuides is Knife. With a ContainerableWeaponsCount of 5, ids 30 to
        /// 34 cover Knife, Pipe, Galsia (2), Sword and Kunai.
        /// </summary>
        public const int FirstItemCodeIndex = 30;
        /// <summary>
        /// Copies a constant, so its position among the static fields does not matter.
        /// </summary>
        public static readonly int ContainerableWeaponsBaseId = RomGuide.FirstItemCodeIndex;
        public static readonly int ContainerableWeaponsCount = 5;
        /// <summary>
        /// Position 70 of entityGuides is Cash Bag, the first of the nine entries that use
        /// PickUpItemsArtAddress.
        /// </summary>
        public static readonly int ContainerableGoodiesBaseId = 70;

        /// <summary>
        /// Statuses is a constant of the struct, so it adds no storage to each value; the four
        /// instance fields are copied whenever a value is assigned.
        /// </summary>
        public struct BoxItemSettings
        {
            public const int Statuses = 5;
            public int nextAnimation;
            public int objectMode;
            public bool isFacingRight;
            public BoundingBox collisionBox;
        }

        /// <summary>
        /// Template for entries 5 to 9 of containedItemsSettings: nextAnimation 0, objectMode 2, an
        /// 8 by 8 box of depth 8, and isFacingRight false by default. Each array slot holds its own
        /// copy of the struct's fields. It must stay declared above containedItemsSettings, because
        /// if it were declared below, those slots would copy its still-default value.
        /// </summary>
        private static readonly BoxItemSettings GoodiesBoxSettings = new BoxItemSettings()
        {
            nextAnimation = 0,
            objectMode = 2,
            collisionBox = new BoundingBox
            {
                rect = new IntRect2Model
                {
                    width = 8,
                    height = 8,
                },
                depth = 8
            }
        };

        /// <summary>
        /// Eleven entries at positions 0 to 10, numbered by their comments. Entry 2 is
        /// default(BoxItemSettings): every number is 0, isFacingRight is false and collisionBox is
        /// at its default.
        /// </summary>
        public static readonly BoxItemSettings[] containedItemsSettings = new BoxItemSettings[]
        {
            //0, Unknown
            new BoxItemSettings()
            {
                // Entries 0, 1, 3, 4 and 10 all use nextAnimation 12, objectMode 8 and
                // isFacingRight false, and differ only in box size. Entries 0 and 4 have width 2,
                // entries 1 and 3 width 6, and entry 10 width 4 with depth 2; all have height 8.
                nextAnimation = 12,
                objectMode = 8,
                isFacingRight = false,
                collisionBox = new BoundingBox
                {
                    rect = new IntRect2Model
                    {
                        width = 2,
                        height = 8,
                    },
                    depth = 1
                }
            },
            //1,
            new BoxItemSettings()
            {
                nextAnimation = 12,
                objectMode = 8,
                isFacingRight = false,
                collisionBox = new BoundingBox
                {
                    rect = new IntRect2Model
                    {
                        width = 6,
                        height = 8,
                    },
                    depth = 1
                }
            },
            //2, Unknown
            default(BoxItemSettings),
            //3,
            new BoxItemSettings()
            {
                nextAnimation = 12,
                objectMode = 8,
                isFacingRight = false,
                collisionBox = new BoundingBox
                {
                    rect = new IntRect2Model
                    {
                        width = 6,
                        height = 8,
                    },
                    depth = 1
                }
            },
            //4,
            new BoxItemSettings()
            {
                nextAnimation = 12,
                objectMode = 8,
                isFacingRight = false,
                collisionBox = new BoundingBox
                {
                    rect = new IntRect2Model
                    {
                        width = 2,
                        height = 8,
                    },
                    depth = 1
                }
            },
            //5
            GoodiesBoxSettings,
            //6,
            GoodiesBoxSettings,
            //7,
            GoodiesBoxSettings,
            //8,
            GoodiesBoxSettings,
            //9
            GoodiesBoxSettings,
            //10,
            new BoxItemSettings()
            {
                nextAnimation = 12,
                objectMode = 8,
                isFacingRight = false,
                collisionBox = new BoundingBox
                {
                    rect = new IntRect2Model
                    {
                        width = 4,
                        height = 8,
                    },
                    depth = 2
                }
            },
        };

        //This is an important resource
        public static readonly EntityGuide[] entityGuides = new EntityGuide[]
        {
            new EntityGuide("Max", 50, -1, -1, new int[] {DefaultPaletteAddress, 67866}),
            new EntityGuide("Axel", 50, -1, -1, new int[] {DefaultPaletteAddress, 67898}),
            new EntityGuide("Blaze", 50, -1, -1, new int[] {DefaultPaletteAddress, 67930}),
            new EntityGuide("Skate", 50, -1, -1, new int[] {DefaultPaletteAddress, 67962}),
            new EntityGuide("Galsia", 35, 1448848, -1),
            new EntityGuide("Donovan", 35, 1448848, -1),
            new EntityGuide("Jack", 33, -1, -1, new int[] {84662, 83490, 83524}),
            new EntityGuide("Barbon", 32, -1, -1, new int[] {86004, 86038, 86072}),
            new EntityGuide("Electra", 29, 1460170, -1),
            new EntityGuide("Signal", 28, 1470014, -1),
            new EntityGuide("Biker", 35, 1821192, -1),
            new EntityGuide("Ninja", 39, 1808172, -1),
            new EntityGuide("Bongo", 30, 1478584, -1),
            new EntityGuide("Hakuyo", 29, 1582540, -1),
            //Mingo is missing
            null,
            new EntityGuide("Kickboxer", 29, 1669558, -1),
            new EntityGuide("Jet", 28, 1680026, -1, GetJetPalettes()),
            new EntityGuide("Zamza", 31, -1, -1, new int[] {99386, 96250, 96216}),
            new EntityGuide("R.Bear", 32, -1, -1, new int[] {73688, 73722}),
            new EntityGuide("Abadede", 35, -1, -1, new int[] {76714, 76748}),
            //Diva
            null,
            //Syndicate
            null,
            new EntityGuide("Particle", 29, 1833372, -1),
            //Orange Particle
            null,
            new EntityGuide("Mr.X", 44, 1901032, -1, new int[] {124996}),
            new EntityGuide("Shiva", 36, -1, -1),
            new EntityGuide("Ninja (Kunai)", 39, 1808172, -1),
            new EntityGuide("Ninja (Sword)", 39, 1808172, -1),
            new EntityGuide("", 27, 1818240, -1),
            new EntityGuide("Vehelits", 25, 2007990, -1, new int[] {43232}),
            new EntityGuide("Knife", 12, 1311758, -1),
            new EntityGuide("Pipe", 12, 1311416, -1),
            new EntityGuide("Galsia (2)", 1, 1448848, -1),
            new EntityGuide("Sword", 12, 1817426, -1),
            new EntityGuide("Kunai", 12, 1816804, -1),
            new EntityGuide("Grenade", 12, 1817960, -1),
            new EntityGuide("Galsia (3)", 1, 1448848, -1),
            new EntityGuide("Barbon Jacket", 10, 1446616, -1, new int[] {86004}),
            
            new EntityGuide("Bin", 2, 1075936, -1),
            new EntityGuide("Manhole", 2, 1052664, -1, new int[] {42560}),
            new EntityGuide("Lamp", 1, 1052664, -1, new int[] {42656}),
            new EntityGuide("Menu", 2, 1052664, -1, new int[] {42624}),
            new EntityGuide("Table", 2, 1077352, -1, new int[] {42688}),
            new EntityGuide("Table (2)", 2, 1077352, -1, new int[] {42688}),
            new EntityGuide("Table (3)", 2, 1077352, -1, new int[] {42688}),
            new EntityGuide("Table (4)", 2, 1077352, -1, new int[] {42688}),
            new EntityGuide("Chair", 2, 1063176, -1, new int[] {42688}),
            new EntityGuide("Trash Can", 2, 1078392, -1, new int[] {42752}),
            new EntityGuide("Oil Barrel", 2, 1108088, -1),
            new EntityGuide("Truck door debris", 4, 1096848, -1),
            new EntityGuide("Truck door debris (2)", 4, 1096848, -1),
            new EntityGuide("Electric box", 2, 1096848, -1, new int[] {42880}),
            new EntityGuide("Electric box (2)", 2, 1096848, -1, new int[] {42880}),
            new EntityGuide("Barrier", 2, 1109352, -1),
            new EntityGuide("Light", 2, 1109352, -1),
            new EntityGuide("Arcade", 2, 1146776, -1, new int[] {43104}),
            new EntityGuide("Ship Pole", 1, 1132408, -1, new int[] {43136}),
            new EntityGuide("Obj 2", 2, 1470014, -1),
            new EntityGuide("Obj 3", 2, 1470014, -1),
            new EntityGuide("Obj 4", 2, 1470014, -1),
            new EntityGuide("Sandbag", 2, 1214864, -1, new int[] {43712}),
            new EntityGuide("Sandbag (2)", 2, 1214864, -1, new int[] {43712}),
            new EntityGuide("Sandbag (3)", 2, 1214864, -1, new int[] {43712}),
            new EntityGuide("Sandbag (4)", 2, 1214864, -1, new int[] {43712}),
            new EntityGuide("Crate", 2, 1048576, -1),
            new EntityGuide("Obj 5", 2, 1470014, -1),
            new EntityGuide("Vehelits (2)", 10, 2007990, -1, new int[] {43232}),
            new EntityGuide("Metal Crate", 2, 1050040, -1),
            new EntityGuide("Vase", 2, 1051424, -1),
            new EntityGuide("Alien Egg", 2, 1149136, -1),
            
            new EntityGuide("Cash Bag", 1, -1, PickUpItemsArtAddress),
            new EntityGuide("Gold Bars", 1, -1, PickUpItemsArtAddress),
            new EntityGuide("1UP", 1, -1, PickUpItemsArtAddress),
            new EntityGuide("Apple", 1, -1, PickUpItemsArtAddress),
            new EntityGuide("Chicken", 1, -1, PickUpItemsArtAddress),
            new EntityGuide("Arrow", 1, -1, PickUpItemsArtAddress),
            new EntityGuide("1P", 1, -1, PickUpItemsArtAddress),
            new EntityGuide("2P", 1, -1, PickUpItemsArtAddress),
            new EntityGuide("Go", 1, -1, PickUpItemsArtAddress),
            
            new EntityGuide("Sunset Alphabet", 58, 213472, -1),
        };

        /// <summary>
        /// Indexed by entity id minus 4 (SetupEntityAIData), so entry 0 is Galsia's. Null means
        /// there is no AI data for that slot, and callers must skip it.
        /// </summary>
        public static readonly AISettingsData[] AISettings = new AISettingsData[]
        {
            //Galsia
            new AISettingsData {address = 80970},

            //Donovan
            new AISettingsData {address = 80970},

            //Jack
            new AISettingsData {address = 83146, lines = 8},

            //Barbon
            new AISettingsData {address = 85634, lines = 6},

            //Electra
            new AISettingsData {address = 88524, lines = 7},

            //SIGNAL
            new AISettingsData {address = 91126},

            //BIKER
            new AISettingsData {address = 115104, lines = 10},

            //NINJA
            new AISettingsData {address = 109188},

            //BONGO
            new AISettingsData {address = 93216, lines = 10},

            //HAKUYO
            new AISettingsData {address = 99708},

            //MINGO
            null,

            //KICKBOXER
            new AISettingsData {address = 102708},

            //JET
            new AISettingsData {address = 105120, lines = 10},

            //ZAMZA
            new AISettingsData {address = 95760, lines = 7},

            //RISKY BEAR
            new AISettingsData {address = 73326, lines = 8},

            //ABADEDE
            new AISettingsData {address = 76352, lines = 8},

            //DIVA
            null,

            //SYNDICATE
            null,

            //PARTICLE
            new AISettingsData {address = 120380},

            //ORANGEPARTICLE
            null,

            //MR. X
            new AISettingsData {address = 124802, lines = 6},

            //SHIVA
            new AISettingsData {address = 128784, lines = 6, columns = 40},

            //NINJA (KUNAI)
            new AISettingsData {address = 109188},

            //NINJA (SWORD)
            new AISettingsData {address = 109188},

            null,

            null,
        };

        /// <summary>
        /// The row lengths 7, 7, 9, 12, 6, 6, 10 and 7 match SceneMusicNames row by row and sum to
        /// 64. Entries mix EnemyAltPaletteAddresses with addresses taken from entity palette lists
        /// in entityGuides. This field must therefore stay below both, and each PaletteAddresses
        /// index used must exist in that entity's list.
        /// </summary>
        public static readonly int[][] SceneAltPaletteNames = new int[][]
        {
            new int[]
            { //Level 1
                EnemyAltPaletteAddresses[1],
                EnemyAltPaletteAddresses[1],
                EnemyAltPaletteAddresses[1],
                entityGuides[(int)EntityType.Galsia].PaletteAddresses[0],
                EnemyAltPaletteAddresses[1],
                entityGuides[(int)EntityType.Donovan].PaletteAddresses[0],
                entityGuides[(int)EntityType.Donovan].PaletteAddresses[0],
            },
            new int[]
            {   //Level 2
                EnemyAltPaletteAddresses[2],
                EnemyAltPaletteAddresses[1],
                EnemyAltPaletteAddresses[0],
                EnemyAltPaletteAddresses[2],
                EnemyAltPaletteAddresses[1],
                EnemyAltPaletteAddresses[1],
                entityGuides[(int)EntityType.Hakuyo].PaletteAddresses[0],
            },
            new int[]
            {   //Level 3
                EnemyAltPaletteAddresses[2],
                EnemyAltPaletteAddresses[2],
                EnemyAltPaletteAddresses[1],
                EnemyAltPaletteAddresses[0],
                EnemyAltPaletteAddresses[1],
                entityGuides[(int)EntityType.Galsia].PaletteAddresses[1],
                EnemyAltPaletteAddresses[3],
                EnemyAltPaletteAddresses[3],
                entityGuides[(int)EntityType.Jack].PaletteAddresses[0],
            },
            new int[]
            {   //Level 4
                EnemyAltPaletteAddresses[0],
                EnemyAltPaletteAddresses[5],
                EnemyAltPaletteAddresses[0],
                EnemyAltPaletteAddresses[0],
                EnemyAltPaletteAddresses[0],
                EnemyAltPaletteAddresses[4],
                EnemyAltPaletteAddresses[4],
                EnemyAltPaletteAddresses[4],
                EnemyAltPaletteAddresses[2],
                EnemyAltPaletteAddresses[2],
                EnemyAltPaletteAddresses[2],
                entityGuides[(int)EntityType.Shiva].PaletteAddresses[0],
            },
            new int[]
            {   //Level 5
                EnemyAltPaletteAddresses[4],
                EnemyAltPaletteAddresses[4],
                entityGuides[(int)EntityType.Donovan].PaletteAddresses[1],
                EnemyAltPaletteAddresses[3],
                EnemyAltPaletteAddresses[2],
                entityGuides[(int)EntityType.Electra].PaletteAddresses[0],
            },
            new int[]
            {   //Level 6
                EnemyAltPaletteAddresses[0],
                EnemyAltPaletteAddresses[4],
                EnemyAltPaletteAddresses[0],
                EnemyAltPaletteAddresses[3],
                EnemyAltPaletteAddresses[3],
                entityGuides[(int)EntityType.Jack].PaletteAddresses[1],
            },
            new int[]
            {   //Level 7
                EnemyAltPaletteAddresses[5],
                EnemyAltPaletteAddresses[3],
                EnemyAltPaletteAddresses[4],
                EnemyAltPaletteAddresses[4],
                EnemyAltPaletteAddresses[1],
                EnemyAltPaletteAddresses[3],
                EnemyAltPaletteAddresses[0],
                entityGuides[(int)EntityType.Galsia].PaletteAddresses[2],
                EnemyAltPaletteAddresses[4],
                EnemyAltPaletteAddresses[4],
            },
            new int[]
            {   //Level 8
                entityGuides[(int)EntityType.Electra].PaletteAddresses[1],
                entityGuides[(int)EntityType.Donovan].PaletteAddresses[2],
                entityGuides[(int)EntityType.Jack].PaletteAddresses[2],
                entityGuides[(int)EntityType.Shiva].PaletteAddresses[1],
                entityGuides[(int)EntityType.Particle].PaletteAddresses[0],
                entityGuides[(int)EntityType.Particle].PaletteAddresses[0],
                entityGuides[(int)EntityType.Particle].PaletteAddresses[0],
            }
        };

        /// <summary>
        /// Sixteen ascending values: steps of 10 from 10 to 100, then steps of 50 up to 300, then
        /// steps of 100 up to 500.
        /// </summary>
        public static readonly int[] ScoreRanks = new int[]
	    {
            10,
            20,
            30,
            40,
            50,
            60,
            70,
            80,
            90,
            100,
            150,
            200,
            250,
            300,
            400,
            500
	    };

        /// <summary>
        /// Ten ascending thresholds: 20000, 50000, then every 100000 from 150000 to 850000.
        /// </summary>
        public static readonly int[] ScoreForLives = new int[]
        {
	        20000,
	        50000,
	        150000,
	        250000,
	        350000,
	        450000,
	        550000,
	        650000,
	        750000,
	        850000
        };

        /// <summary>
        /// Builds Jet's eight palette addresses in order: 105672, then DefaultPaletteAddress, then
        /// EnemyAltPaletteAddresses 0 to 5. It runs during the initialization of entityGuides.
        /// </summary>
        private static int[] GetJetPalettes()
        {
            var list = new List<int>();
            list.Add(105672);
            list.Add(DefaultPaletteAddress);
            // EnemyAltPaletteAddresses is declared earlier, so it is already assigned here. If it
            // were declared after entityGuides, it would still be null here, and AddRange would
            // throw ArgumentNullException, failing the type initialization of RomGuide.
            list.AddRange(EnemyAltPaletteAddresses);
            return list.ToArray();
        }
    }
}
