/*
 * Implements the game options screen. Awake reads GameSessionConfiguration into a list of menu
 * rows, change callbacks keep dependent rows consistent while the player edits, and SaveOptions
 * writes the rows back and persists them with SaveToPlayerPrefs. Some rows are found by computed
 * ids because STAGE, WAVE and CONTINUES exist only once custom mode is unlocked. The game-mode
 * labels are also reordered and trimmed by achievements, so displayed indices are mapped to
 * GameMode values separately. Audio, display and mechanics rows apply their setting as soon as
 * they change. Mode, difficulty, lives, continues, toggles and speedrun info are written only on
 * BACK or when entering the custom-mode editor.
 */
using System.Collections.Generic;

using Sor2NewEra.Menu;
using Sor2NewEra.Music;
using Sor2NewEra.RomExtract;

using UnityEngine;

namespace Sor2NewEra.Gameplay
{
#nullable enable
    public class RomOptionsUIBehaviour : RomGenericMenuUIBehaviour
    {
        // Options
        private MenuOption[] options;

        // GameObjects
        [SerializeField]
        private GameObject mainMenuObject;
        [SerializeField]
        private GameObject customOptionsObject;

        /// <summary>
        /// This is the source list for GetAvailableGameModes. Entry positions matter because that
        /// method removes entries by index: 2 for Ninpo and the last one for the editor entry.
        /// </summary>
        public static readonly string[] GameModesDescriptions = new string[]
        {
            "Classic",
            "30th Anniversary",
            "Ninpo Kage Bunshin",
            "PRESS START TO EDIT"
        };

        /// <summary>
        /// This is the index of the last game-mode choice, according to the row's MaxOption.
        /// OnGameModeEnter opens the custom editor only when this choice is selected.
        /// </summary>
        private int CustomGameModeOption => options[GameModeOptionId].MaxOption;
        /// <summary>
        /// With custom mode unlocked, LIVES sits at 6, just before STAGE (7). Without it, CONTINUES
        /// (5) is removed ahead of LIVES, which moves to 5.
        /// </summary>
        private int LivesOptionId
        {
            get
            {
                if (!AchievementsService.AchievedCustomMode)
                {
                    return LevelOptionId - 2;
                }
                else
                {
                    return LevelOptionId - 1;
                }
            }
        }

        /// <summary>
        /// These are counted from the end so they stay correct after the custom rows are removed.
        /// With 18 rows, VISUAL ADDS is 11, SCREEN 15 and SPEEDRUN INFO 16; with 15 rows they are
        /// 8, 12 and 13.
        /// </summary>
        private int BlinkOptionId => options.Length - 7;
        private int ResolutionOptionId => options.Length - 3;
        private int SpeedrunOptionId => options.Length - 2;

        protected override IntVector2Model OptionsTextOffset => new IntVector2Model(6, AchievementsService.AchievedCustomMode ? 4 : 8);

        protected override MenuOption[] Options => options;

        /// <summary>
        /// Rows 0 to 4 keep these indices in both layouts. Indices 5, 7 and 8 point at CONTINUES,
        /// STAGE and WAVE only in the full layout.
        /// </summary>
        private const int GameModeOptionId = 0;
        private const int DifficultyOptionId = 1;
        private const int ShareLivesOptionId = 2;
        private const int FriendlyFireOptionId = 3;
        private const int FightMechanicsOptionId = 4;
        private const int ContinuesOptionId = 5;
        private const int LevelOptionId = 7;
        private const int SceneOptionId = 8;

        private const int ninpoModeId = 2;
        /// <summary>
        /// This is the index of CLASSIC among the displayed game modes, after GetAvailableGameModes
        /// swaps the first two entries.
        /// </summary>
        private const int classicModeId = 1;

        /// <summary>
        /// The volume rows run from 0 to this value, and GetContinuesForSelectedOption also returns
        /// it as the stored continues count of 10.
        /// </summary>
        private const int audioVolumeMultiplier = 10;

#nullable disable
        /// <summary>
        /// Builds the game-mode labels. With everything unlocked and the default swap, the result
        /// is 30th Anniversary, CLASSIC, Ninpo Kage Bunshin, PRESS START TO EDIT. With only custom
        /// mode unlocked, the editor entry moves to index 2. With neither unlocked, only the first
        /// two remain.
        /// </summary>
        public static string[] GetAvailableGameModes(bool includeCustom, bool switchPositionsOnMobile = true)
        {
            var values = new List<string>(GameModesDescriptions);
            if (!AchievementsService.AchievedCustomMode || !includeCustom)
            {
                values.RemoveAt(values.Count - 1); // Remove Press Start To Edit
            }
            if (!AchievementsService.AchievedNinpoKageBunshinMode)
            {
                values.RemoveAt(2); // Remove Ninpo Kage Bunshin
            }
            if (switchPositionsOnMobile)
            {
                // Switch order between 30th Anniversary and Classic
                values.RemoveAt(0);
                values.Insert(1, "CLASSIC");
            }

            return values.ToArray();
        }

        /// <summary>
        /// Maps the stored flags back to a row index by comparing the enum's numeric value against
        /// thresholds, highest first. A value at or above the combination of all three flags
        /// selects 3.
        /// </summary>
        private int GetOptionFromVisualEnhancements()
        {
            if (GameSessionConfiguration.visualEnhancements >= (GameSessionConfiguration.VisualEnhancements.ChargeBlink | GameSessionConfiguration.VisualEnhancements.RecoveryBlink | GameSessionConfiguration.VisualEnhancements.ColoredIcons))
            {
                return 3; // Enable blinks and icons
            }
            else if (GameSessionConfiguration.visualEnhancements >= (GameSessionConfiguration.VisualEnhancements.ChargeBlink | GameSessionConfiguration.VisualEnhancements.RecoveryBlink))
            {
                return 2; // Enable charge/recovery blinks only
            }
            else if (GameSessionConfiguration.visualEnhancements >= GameSessionConfiguration.VisualEnhancements.ChargeBlink)
            {
                return 1; // Enable charge blink only
            }
            else
            {
                return 0; // Disable all
            }
        }

        /// <summary>
        /// This is the inverse mapping. Options 0 and 1 pass through as the numeric value, option 2
        /// becomes 3, and option 3 becomes 15; the number is then cast to the flags enum.
        /// </summary>
        private GameSessionConfiguration.VisualEnhancements GetVisualEnhancementsFromOption(int option)
        {
            var v = (int)option;
            switch (option)
            {
                case 2:
                    v = 3; break;
                case 3:
                    v = 15; break;
            }
            return (GameSessionConfiguration.VisualEnhancements)v;
        }

        /// <summary>
        /// Always 0, the first displayed game mode; OnEnable resets the row to this every time the
        /// screen opens.
        /// </summary>
        private int GetInitialGameMode()
        {
            return 0;
        }

        private void Awake()
        {
            // Options
            bool isClassicMode = GameSessionConfiguration.gameMode == GameMode.Classic;
            // Stored difficulty is twice the row index, capped at 5 in Classic, with one row fewer
            // when AchievedMania is false. For example, a stored 8 gives 4, or 3 without Mania.
            // SaveOptions reverses this: 3 + 1 = 4, and 4 × 2 = 8.
            int savedDifficulty = GameSessionConfiguration.difficulty / 2;
            if (isClassicMode && savedDifficulty > 5)
            {
                savedDifficulty = 5;
            }
            if (!AchievementsService.AchievedMania)
            {
                // Manic is non-existent if achievement is not achieved
                savedDifficulty--;
            }

            // Init as anniversary
            int initialGameModeOption = GetInitialGameMode();

            // The row order here defines the index constants above. Inserting or moving a row
            // shifts both those constants and the ids counted from the end.
            var optionsList = new List<MenuOption>();
            // CONTINUES stores one more than it shows (0 is stored as 1, 9 as 10, 99 as 100) and
            // stores STANDARD as 3. LIVES shows startingLives + 1, and the WAVE maximum comes from
            // the saved stage. Music volume 0 to 0.5 and sound volume 0 to 1 both appear on a 0 to
            // 10 scale, and scanlines use steps of 0.25.
            optionsList.AddRange(new MenuOption[]
            {
                // Base options
                new MenuStringOption("GAME MODE       ", GetAvailableGameModes(true), OnGameModeEnter, OnGameModeChanged, initialGameModeOption),
                new MenuStringOption("DIFFICULTY      ", RomGuide.GetDifficultiesTextDependingOnPlayerPrefs(!isClassicMode), OnBackSelected, OnDifficultyChanged, savedDifficulty),
                new MenuStringOption("SHARE LIVES     ", new string[]{ "NO", "YES" }, OnBackSelected, null, (GameSessionConfiguration.shareLivesOnGameOver ? 1 : 0)),
                new MenuStringOption("FRIENDLY FIRE   ", new string[]{ "NO", "YES" }, OnBackSelected, OnFriendlyFireChanged, (GameSessionConfiguration.HasFriendlyDamage ? 1 : 0)),
                GetSmoothOption(initialGameModeOption),
                new MenuStringOption("CONTINUES       ", new string[]{"0", "STANDARD", "9", "99"}, OnBackSelected, null, GetSelectedStartingContinuesOption()),
                new MenuNumberOption("LIVES           ", 1, GetMaxLivesForDifficultyOption(savedDifficulty), OnBackSelected, null, GameSessionConfiguration.startingLives + 1),

                // Custom options
                new MenuNumberOption("STAGE           ", 1, 8, OnBackSelected, OnStageChanged, GameSessionConfiguration.levelSelect + 1),
                new MenuNumberOption("WAVE            ", 1, GetNumScenes(GameSessionConfiguration.levelSelect), OnBackSelected, null, GameSessionConfiguration.sceneSelect + 1),

                // These ones are controlled in core too, so don't move them
                new MenuNumberOption("MUSIC VOLUME    ", 0, audioVolumeMultiplier, OnBackSelected, OnMusicVolumeChanged, Mathf.RoundToInt(GameSessionConfiguration.musicVolume * 2 * audioVolumeMultiplier)),
                new MenuNumberOption("SOUND VOLUME    ", 0, audioVolumeMultiplier, OnBackSelected, OnSoundVolumeChanged, Mathf.RoundToInt(GameSessionConfiguration.soundsVolume * audioVolumeMultiplier)),
                new MenuStringOption("VISUAL ADDS     ", new string[]{"NONE", "CHARGE BLINK", "CHARGE AND RECOVERY", "BLINKS AND ICONS"}, OnBackSelected, OnVisualAddsChanged, GameSessionConfiguration.gameMode == GameMode.Classic ? 0 : GetOptionFromVisualEnhancements()),

                new MenuStringOption("COLOR SCHEME    ", new string[]{"GENS", "FUSION"}, OnBackSelected, OnColorSchemeChanged, GameSessionConfiguration.useDarkerColors ? 1 : 0),
                new MenuStringOption("SCREEN FILTER   ", new string[]{"NONE", "PATTERN COMPOSITE", "VGA/SCART", "COMPOSITE"}, OnBackSelected, OnFilterChanged, (int)GameSessionConfiguration.filter),
                new MenuStringOption("SCANLINES       ", new string[]{"0", "25", "50", "75", "100"}, OnBackSelected, OnScanlinesChanged, (int)(GameSessionConfiguration.scanlines / 0.25f)),

                new MenuStringOption("SCREEN          ", new string[]{"WINDOWED", "FULL SCREEN"}, OnBackSelected, OnScreenOptionChanged, Screen.fullScreenMode == FullScreenMode.FullScreenWindow ? 1 : 0),

                new MenuStringOption("SPEEDRUN INFO   ", new string[]{"NO", "PERSONAL BEST", "REFERENCE"}, OnBackSelected, null, (int)GameSessionConfiguration.speedrunMode),

                new MenuOption("BACK", OnBackSelected)
            });
            // Rows are removed from the highest index down so the earlier indices stay valid.
            // Afterwards, LIVES and every later row shift left, which the computed ids account
            // for.
            if (!AchievementsService.AchievedCustomMode)
            {
                // Hide custom options
                optionsList.RemoveAt(SceneOptionId);
                optionsList.RemoveAt(LevelOptionId);
                optionsList.RemoveAt(ContinuesOptionId);
            }
            options = optionsList.ToArray();


            OnAwakeSetup(1, 0.25f);
        }

        /// <summary>
        /// Any stored value other than 1, 10 or 100, including the standard 3, shows as STANDARD.
        /// </summary>
        private int GetSelectedStartingContinuesOption()
        {
            switch (GameSessionConfiguration.startingContinues)
            {
                case 1:
                    return 0;
                case 10:
                    return 2;
                case 100:
                    return 3;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Reads row 5 directly, which is CONTINUES only in the full layout. SaveOptions calls this
        /// only when custom mode is unlocked. Unknown indices give 0.
        /// </summary>
        private int GetContinuesForSelectedOption()
        {
            switch (options[5].option)
            {
                case 0: // 0
                    return 1;
                case 1: // STANDARD
                    return 3;
                case 2: // 9
                    return audioVolumeMultiplier;
                case 3: // 99
                    return 99 + 1;
                default: // ?
                    return 0;
            }
        }

        /// <summary>
        /// Pressing enter on a normal mode delegates to OnBackSelected, which returns false because
        /// the cursor is on row 0, not BACK. The editor entry alone saves the current settings
        /// first and then swaps this screen for the custom options object.
        /// </summary>
        private bool OnGameModeEnter(int optionId, bool pressed)
        {
            if (!AchievementsService.AchievedCustomMode || optionId != CustomGameModeOption)
            {
                return OnBackSelected(optionId, pressed);
            }

            SaveOptions();
            PlaySound("SE24");
            ExitScreen(() =>
            {
                gameObject.SetActive(false);
                customOptionsObject.SetActive(true);
            });
            return true;
        }

        /// <summary>
        /// Difficulty rows 0 to 4 allow up to 5 lives; higher rows allow up to 9.
        /// </summary>
        private int GetMaxLivesForDifficultyOption(int optionId)
        {
            if (optionId < 5)
            {
                return 5;
            }
            else
            {
                return 9;
            }
        }

        /// <summary>
        /// While row 0 is on CLASSIC, any change to VISUAL ADDS is reverted to NONE. The value is
        /// set between ClearOptionOption and DrawOptionOption, as every change made by code on this
        /// screen is.
        /// </summary>
        private void OnVisualAddsChanged(int optionId, bool _)
        {
            if (options[0].option == 1) // Classic
            {
                ClearOptionOption(BlinkOptionId);
                options[BlinkOptionId].option = 0;
                DrawOptionOption(BlinkOptionId);
            }
            return;
        }

        /// <summary>
        /// Writes the FIGHT MECHANICS / CLASSIC LAG row into the configuration immediately.
        /// </summary>
        private void OnFluidControlsChanged(int optionId, bool _)
        {
            UpdateSmoothControls();
        }

        /// <summary>
        /// Friendly fire is locked in two modes. A change made while CLASSIC is selected snaps back
        /// to YES, and one made while entry 2 is selected snaps back to NO.
        /// </summary>
        private void OnFriendlyFireChanged(int optionId, bool _)
        {
            if (options[0].option == 1) // Classic
            {
                ClearOptionOption(FriendlyFireOptionId);
                options[FriendlyFireOptionId].option = 1;
                DrawOptionOption(FriendlyFireOptionId);
            }
            else if (options[0].option == 2) // Ninpo Kage Bunshin
            {
                ClearOptionOption(FriendlyFireOptionId);
                options[FriendlyFireOptionId].option = 0;
                DrawOptionOption(FriendlyFireOptionId);
            }
        }

        /// <summary>
        /// Called with the new game-mode index whenever the mode changes, and also from
        /// ResetGameModeSelection. It re-derives every row that depends on the mode. Difficulty is
        /// capped at 5 and its labels swapped for Classic, and VISUAL ADDS becomes NONE for Classic
        /// or the saved setting otherwise. Friendly fire is forced or restored, and the mechanics
        /// row is rebuilt.
        /// </summary>
        private void OnGameModeChanged(int optionId, bool _)
        {
            var difficulty = (MenuStringOption)options[DifficultyOptionId];
            bool isClassic = optionId == classicModeId;
            if (isClassic && difficulty.option > 5)
            {
                ClearOptionOption(DifficultyOptionId);
                difficulty.option = 5;
                DrawOptionOption(DifficultyOptionId);
            }
            difficulty.options = RomGuide.GetDifficultiesTextDependingOnPlayerPrefs(!isClassic);


            ClearOptionOption(BlinkOptionId);
            options[BlinkOptionId].option = optionId == 1 ? 0 : GetOptionFromVisualEnhancements();
            DrawOptionOption(BlinkOptionId);

            ClearOptionOption(FriendlyFireOptionId);
            switch (optionId)
            {
                case classicModeId:
                    options[FriendlyFireOptionId].option = 1;
                    break;
                case 2:
                    options[FriendlyFireOptionId].option = 0;
                    break;
                default:
                    options[FriendlyFireOptionId].option = GameSessionConfiguration.hasFriendlyDamage ? 1 : 0;
                    break;
            }
            DrawOptionOption(FriendlyFireOptionId);
            // The mechanics row is replaced by a new option object with a different label. The
            // whole row is therefore cleared, and both its label and its value are redrawn, not
            // just the value.
            ClearOptionFully(FightMechanicsOptionId);

            options[FightMechanicsOptionId] = GetSmoothOption(optionId);
            DrawOptionText(FightMechanicsOptionId, 0, options[FightMechanicsOptionId].optionName);

            DrawOptionOption(FightMechanicsOptionId);
        }

        /// <summary>
        /// Classic gets a CLASSIC LAG toggle backed by emulateClassicLag; other modes get FIGHT
        /// MECHANICS backed by useSmoothControls. The current value is read from the configuration
        /// each time the row is built.
        /// </summary>
        private MenuStringOption GetSmoothOption(int optionId)
        {
            if (optionId == classicModeId)
            {
                return new MenuStringOption("CLASSIC LAG     ", new string[]{ "NO", "YES" }, OnBackSelected, OnFluidControlsChanged, GameSessionConfiguration.emulateClassicLag ? 1 : 0);
            }
            else
            {
                return new MenuStringOption("FIGHT MECHANICS ", new string[]{ "CLASSIC", "NEW ERA" }, OnBackSelected, OnFluidControlsChanged, GameSessionConfiguration.useSmoothControls ? 1 : 0);
            }
        }

        /// <summary>
        /// optionId is the new difficulty row. Lives are clamped when above the new maximum, and a
        /// value of exactly 5 is raised to 9 when moving to row 5 or higher. So lives 5 at row 4
        /// becomes 9 at row 5, while lives 9 at row 5 becomes 5 at row 4.
        /// </summary>
        private void OnDifficultyChanged(int optionId, bool _)
        {
            var lives = (MenuNumberOption)options[LivesOptionId];
            lives.maxValue = GetMaxLivesForDifficultyOption(optionId);
            if (lives.option > lives.maxValue ||
                (lives.option == 5 && optionId >= 5))
            {
                ClearOptionOption(LivesOptionId);
                lives.option = lives.maxValue;
                DrawOptionOption(LivesOptionId);
            }
        }

        /// <summary>
        /// stageId is zero-based. The eighth stage (7) is fixed at 5 waves, and the others count
        /// their entries in SceneMusicNames.
        /// </summary>
        private static int GetNumScenes(int stageId)
        {
            if (stageId == 7)
            {
                return 5;
            }
            return RomGuide.SceneMusicNames[stageId].Length;
        }

        /// <summary>
        /// The STAGE row shows 1 to 8, so optionId - 1 is the zero-based stage. The WAVE maximum
        /// follows it and the current wave is clamped down. The early return keeps this from
        /// indexing SceneOptionId when the custom rows are absent.
        /// </summary>
        private void OnStageChanged(int optionId, bool _)
        {
            if (!AchievementsService.AchievedCustomMode)
            {
                return;
            }
            var waves = (MenuNumberOption)options[SceneOptionId];
            waves.maxValue = GetNumScenes(optionId - 1);
            if (waves.option > waves.maxValue)
            {
                // Normalize castle stuff
                ClearOptionOption(SceneOptionId);
                waves.option = waves.maxValue;
                DrawOptionOption(SceneOptionId);
            }
        }

        private void OnMusicVolumeChanged(int optionId, bool _)
        {
            // The 0 to 10 row maps to half-scale volume: 7 gives 7 / 2 / 10 = 0.35, so the maximum
            // is 0.5. Track M1 from the original pack is played and the new volume applied to it.
            GameSessionConfiguration.musicVolume = (float)optionId / 2 / audioVolumeMultiplier;
            MusicBehaviour.Instance.PlayAsync(ContentPacks.Original.GetMusic("M1"), true, true);
            MusicBehaviour.Instance.SetVolume(GameSessionConfiguration.musicVolume);
        }

        private void OnSoundVolumeChanged(int optionId, bool _)
        {
            // The 0 to 10 row maps to 0.0 to 1.0; for example, 4 gives 0.4.
            GameSessionConfiguration.soundsVolume = (float)optionId / audioVolumeMultiplier;
        }

        private void OnColorSchemeChanged(int optionId, bool _)
        {
            // Index 1 (FUSION) turns on useDarkerColors, and the display is refreshed straight
            // away.
            GameSessionConfiguration.useDarkerColors = optionId != 0;
            Darkener.UpdateDarkeness();
            PostEffects.UpdatePostEffects();
        }

        private void OnFilterChanged(int optionId, bool _)
        {
            // The row index is cast directly to Filter, so the label order has to match the enum
            // values.
            GameSessionConfiguration.filter = (Filter)optionId;
            Darkener.UpdateDarkeness();
            PostEffects.UpdatePostEffects();
            Smoother.UpdateSmoothness();
        }

        private void OnScanlinesChanged(int optionId, bool _)
        {
            // Index 0 to 4 gives 0, 0.25, 0.5, 0.75 or 1. Awake reverses this, so a stored 0.5
            // shows as index 2 (50).
            GameSessionConfiguration.scanlines = ((float)optionId) * 0.25f;
            Sor2NewEra.Gameplay.Scanlines.UpdateScanlines();
        }

        private void OnScreenOptionChanged(int optionId, bool _)
        {
            // Toggles based on the current screen mode rather than optionId, flipping between
            // FullScreenWindow and Windowed.
            Screen.fullScreenMode = Screen.fullScreenMode == FullScreenMode.FullScreenWindow ? FullScreenMode.Windowed : FullScreenMode.FullScreenWindow;
        }

        protected override void OnOptionChanged(int optionId, bool playSound = true)
        {
            // After the base handling, every change on this screen stops the music.
            base.OnOptionChanged(optionId, playSound);
            MusicBehaviour.Instance.Stop();
        }

        /// <summary>
        /// Displayed indices 0 (30th Anniversary) and 1 (CLASSIC) are swapped back with XOR 1
        /// before casting, so 1 becomes 0 and 0 becomes 1. Indices from 2 up pass through
        /// unchanged.
        /// </summary>
        private GameMode GetSelectedGameMode()
        {
            int gameModeOption = options[GameModeOptionId].option;
            if (gameModeOption < 2)
            {
                gameModeOption ^= 1; // First two need to be switched
            }
            return (GameMode)gameModeOption;
        }

        private void SaveOptions()
        {
            // Selected mode
            var gameMode = GetSelectedGameMode();
            // When Ninpo is locked, its label is gone and index 2 holds the editor entry. A
            // selection that casts to NinpoKageBunshin is then replaced by Custom, or by
            // Anniversary if custom mode is also locked, and the session data's Ninpo flag is
            // cleared.
            if (gameMode == GameMode.NinpoKageBunshin && !AchievementsService.AchievedNinpoKageBunshinMode)
            {
                gameMode = AchievementsService.AchievedCustomMode ? GameMode.Custom : GameMode.Anniversary;
                GameSessionConfiguration.data.hasNinpoKageBunshin = false;
            }
            GameSessionConfiguration.gameMode = gameMode;

            // Difficulty
            int difficulty = options[DifficultyOptionId].option;
            if (!AchievementsService.AchievedMania)
            {
                // Mania is non-existent if achievement is not achieved
                difficulty++;
            }
            GameSessionConfiguration.difficulty = difficulty * 2;

            // Lives
            GameSessionConfiguration.startingLives = options[LivesOptionId].option - 1;

            // Continues
            if (AchievementsService.AchievedCustomMode)
            {
                GameSessionConfiguration.startingContinues = GetContinuesForSelectedOption();
                GameSessionConfiguration.levelSelect = options[LevelOptionId].option - 1;
                GameSessionConfiguration.sceneSelect = options[SceneOptionId].option - 1;
            }
            else
            {
                // Without custom mode, continues go back to 3 (STANDARD) and play starts at the
                // first stage and wave.
                GameSessionConfiguration.startingContinues = 3;
                GameSessionConfiguration.levelSelect = 0;
                GameSessionConfiguration.sceneSelect = 0;
            }
            // The speedrun row index is cast directly to SpeedrunReferenceMode. NO, at index 0, is
            // the enum default, which the main menu checks for its best-times layout.
            GameSessionConfiguration.speedrunMode = (SpeedrunService.SpeedrunReferenceMode)options[SpeedrunOptionId].option;
            GameSessionConfiguration.visualEnhancements = GetVisualEnhancementsFromOption(options[BlinkOptionId].option);
            GameSessionConfiguration.shareLivesOnGameOver = options[ShareLivesOptionId].option == 1;
            GameSessionConfiguration.hasFriendlyDamage = options[FriendlyFireOptionId].option == 1;
            UpdateSmoothControls();

            GameSessionConfiguration.SaveToPlayerPrefs();
        }

        /// <summary>
        /// The same row index means a different setting per mode, so the choice is stored in
        /// emulateClassicLag for Classic and in useSmoothControls otherwise.
        /// </summary>
        private void UpdateSmoothControls()
        {
            if (GetSelectedGameMode() == GameMode.Classic)
            {
                GameSessionConfiguration.emulateClassicLag = options[FightMechanicsOptionId].option == 1;
            }
            else
            {
                GameSessionConfiguration.useSmoothControls = options[FightMechanicsOptionId].option == 1;
            }
        }

        /// <summary>
        /// Used as the enter handler for most rows. It acts only when the cursor is on the last
        /// row, BACK, and returns false otherwise. On BACK it saves, plays SE24 and returns to the
        /// main menu object.
        /// </summary>
        private bool OnBackSelected(int optionId, bool _)
        {
            if (SelectedOption != options.Length - 1)
            {
                return false;
            }

            SaveOptions();
            PlaySound("SE24");
            ExitScreen(() =>
            {
                gameObject.SetActive(false);
                mainMenuObject.SetActive(true);
            });
            return true;
        }

        /// <summary>
        /// Unity runs Awake before OnEnable, so options already exists here. Each opening resets
        /// the game-mode row and reapplies the rows that depend on it.
        /// </summary>
        private void OnEnable()
        {
            OnEnableSetup();
            MusicBehaviour.Instance.Stop();
            ResetGameModeSelection();
        }

        private void ResetGameModeSelection()
        {
            var initialGameModeOption = GetInitialGameMode();
            var gameMode = options[0] as MenuStringOption;
            ClearOptionOption(0);
            gameMode.option = initialGameModeOption;
            DrawOptionOption(0);
            // Passing the reset index through OnGameModeChanged makes difficulty, visual adds,
            // friendly fire and the mechanics row match the mode.
            OnGameModeChanged(gameMode.option, true);
        }

        private void Update()
        {
            OnUpdate();
        }
    }
}
