/*
 * Shows personal-best and sum-of-gold split times for a chosen game mode, difficulty and category,
 * and starts replays of either the best run or the last recorded run. Changing game mode or
 * difficulty rescans the personal-best files through OnFolderChange, which refills the category
 * list and redraws the table via RedrawBestTimes. A replay stores file paths in
 * GameSessionConfiguration and loads GameScene once ExitScreen has faded out. Menu navigation,
 * drawing and input binding come from RomGenericMenuUIBehaviour.
 */
using Sor2NewEra.Menu;
using Sor2NewEra.Music;
using Sor2NewEra.RomExtract;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Sor2NewEra.Gameplay
{
    public class RomBestTimesUIBehaviour : RomGenericMenuUIBehaviour
    {
        /// <summary>
        /// Indices into options; they must match the order of the array built in Awake.
        /// </summary>
        private const int GameModeOptionId = 1;
        private const int DifficultyOptionId = 2;
        private const int CategoryOptionId = 3;
        private const int ReplayOptionId = 4;
        /// <summary>
        /// Level 1 sits on row 10 and each next level one row lower. DrawTimes also adds this value
        /// to a column's base x to get the right edge for aligning times.
        /// </summary>
        private const int SplitsTableHeaderOffsetY = 12;
        private const int SplitsTableRowsOffsetY = 10;

        private const int LevelOffsetX = 1;
        private const int PbOffsetX = 7;

        private const int GoldOffsetX = 23;

        private static readonly IntVector2Model NoDataTextOffset = new(17, SplitsTableRowsOffsetY);

        private MenuOption[] options;

        protected override IntVector2Model OptionsTextOffset => new(SplitsTableRowsOffsetY, 15);

        protected override MenuOption[] Options => options;

        [SerializeField]
        private GameObject mainMenuObject;

        private int Difficulty
        {
            get
            {
                // Maps the menu index to the stored difficulty value by adding one when Mania is
                // not achieved and doubling; index 1 without Mania gives 4.
                var result = (options[DifficultyOptionId].option + (AchievementsService.AchievedMania ? 0 : 1)) * 2;
                return result;
            }
        }

        private GameMode GameMode => (GameMode)options[GameModeOptionId].option;
        private MenuStringOption CategoryOption => (MenuStringOption)options[CategoryOptionId];

        void Awake()
        {
            // Inverse of Difficulty: a stored 4 without Mania becomes 4/2 - 1 = 1.
            var savedDifficulty = GameSessionConfiguration.difficulty / 2;
            if (!AchievementsService.AchievedMania)
                savedDifficulty--;

            // OnReplaySelected is also the enter action of the game mode, difficulty and category
            // rows, but it only acts on the REPLAY row.
            options = new MenuOption[] {
                new("REPLAY LAST RUN", OnLastRunReplaySelected),
                new MenuStringOption("GAME MODE   ", RomOptionsUIBehaviour.GetAvailableGameModes(false, false), OnReplaySelected, OnGameModeChanged, (int)GameSessionConfiguration.gameMode),
                new MenuStringOption("DIFFICULTY  ", RomGuide.GetDifficultiesTextDependingOnPlayerPrefs(GameSessionConfiguration.gameMode != GameMode.Classic), OnReplaySelected, OnFolderChange, savedDifficulty),
                new MenuStringOption("CATEGORY    ", null, OnReplaySelected, OnCategoryChanged),
                new MenuOption("REPLAY", OnReplaySelected),
                new MenuOption("BACK", OnBackSelected),
            };

            // Two tile rows between options and a touch adjustment of 1.5 for the base class touch
            // mapping.
            OnAwakeSetup(2, 1.5f);
        }

        private void OnGameModeChanged(int optionId, bool _)
        {
            var difficultyMenuOption = (options[DifficultyOptionId] as MenuStringOption);

            // optionId is the new game mode value; for value 0 a difficulty selection above 5 is
            // cleared, set to 5 and redrawn before the list is replaced.
            var mainGame = optionId != 0;

            if (!mainGame && difficultyMenuOption.option > 5)
            {
                ClearOptionOption(DifficultyOptionId);
                difficultyMenuOption.option = 5;
                DrawOptionOption(DifficultyOptionId);
            }

            difficultyMenuOption.options = RomGuide.GetDifficultiesTextDependingOnPlayerPrefs(mainGame);
            OnFolderChange(0);
        }

        private void OnFolderChange(int _, bool __ = false)
        {
            var categories = SpeedrunService.ListPBs(Difficulty, GameMode);
            if (categories != null)
            {
                for (var i = 0; i < categories.Length; i++)
                {
                    categories[i] = Path.GetFileName(categories[i]);
                    // Strips the 11-character " - Best.nep" suffix, so "Run - Best.nep" becomes
                    // "Run". The same name is later rebuilt into the Best, Gold and Best Replay
                    // file names.
                    categories[i] = categories[i].Substring(0, categories[i].Length - " - Best.nep".Length);
                }
            }

            // A null list is stored as is; RedrawBestTimes and OnReplaySelected treat a null
            // OptionStringValue as no data.
            CategoryOption.options = categories;
            CategoryOption.option = 0;
            OnCategoryChanged(0);
        }

        private void OnCategoryChanged(int _, bool __ = false)
        {
            RedrawBestTimes();
        }

        private void RedrawBestTimes()
        {
            // Redraw clears the whole tilemap, so the table is drawn afresh on each category
            // change.
            Redraw();

            var currentCategory = CategoryOption.OptionStringValue;
            if (currentCategory == null)
            {
                DrawNoData();
                return;
            }

            var basePath = SpeedrunService.GetBaseFilePath(Difficulty, GameMode);
            var file = Path.Combine(basePath, currentCategory + " - Best.nep");
            List<int> splits = null;

            // A failed personal-best read is reported and shown as NO DATA instead of propagating.
            try
            {
                splits = SpeedrunService.ReadSplits(file, false);
            }
            catch (Exception e)
            {
                ErrorDisplayBehaviour.LogError($"Failed to read splits from '{file}'", e);
            }

            if (splits == null)
            {
                DrawNoData();
                return;
            }

            DrawTableHeaders();
            // Personal-best times use base x 9, so they are right-aligned to end before x 19.
            DrawTimes(SplitsTableRowsOffsetY - 1, splits);

            // The gold file is optional: a read error is only logged as a warning, and a null
            // result leaves the gold column empty.
            var goldFilePath = Path.Combine(basePath, currentCategory + " - Gold.nep");

            try
            {
                splits = SpeedrunService.ReadSplits(goldFilePath, false);
            }
            catch (Exception e)
            {
                Debug.LogWarning("Failed to read gold splits from '" + goldFilePath + "': " + e);
            }

            if (splits == null)
                return;

            DrawTimes(GoldOffsetX + 2, splits);
        }

        private void DrawNoData()
        {
            DrawText(NoDataTextOffset.x, NoDataTextOffset.y, "NO DATA");
        }

        private void DrawTableHeaders()
        {
            DrawText(LevelOffsetX, SplitsTableHeaderOffsetY, "LEVEL - PERSONAL BEST - SUM OF GOLD");
            for (var i = 0; i < 8; i++)
            {
                // Level numbers 1 to 8 go on rows 10 down to 3, the rows DrawTimes writes to; the
                // total row is 0.
                DrawText(LevelOffsetX + 2, SplitsTableRowsOffsetY - i, (i + 1).ToString());
            }
            DrawText(LevelOffsetX, 0, "TOTAL");
        }

        /// <summary>
        /// Sums the per-scene frame splits into one time per level, draws each right-aligned to end
        /// before basePositionX + 10, and draws the overall sum on row 0.
        /// </summary>
        private void DrawTimes(int basePositionX, List<int> splits)
        {
            var splitsIndex = 0;
            var levelSegmentEnd = 0;

            var levels = ContentPacks.Original.Levels;

            for (var i = 0; i < 8; i++)
            {
                // Each level takes as many splits as it has scenes, and level index levels.Length
                // - 1 and later take all remaining splits. For example, with splits [100, 200,
                // 300] and a two-scene first level, row 1 sums 300 frames. Missing splits add
                // nothing.
                var endLevel = i < levels.Length - 1 ? levels[i].Scenes.Length : splits.Count - splitsIndex;
                var totalFrames = 0;
                for (var j = 0; j < endLevel && splitsIndex < splits.Count; j++)
                    totalFrames += splits[splitsIndex++];

                var frames = SpeedrunService.GetFullTimeText(totalFrames);
                // An 8-character time at base 9 starts at x 9 + 10 - 8 = 11.
                DrawText(basePositionX + SplitsTableRowsOffsetY - frames.Length, SplitsTableRowsOffsetY - i, frames);
                levelSegmentEnd += totalFrames;
            }

            var totalTime = SpeedrunService.GetFullTimeText(levelSegmentEnd);
            DrawText(basePositionX + SplitsTableRowsOffsetY - totalTime.Length, 0, totalTime);
        }

        private bool OnReplaySelected(int optionId, bool _)
        {
            // Returning false on other rows lets a touch release on a value row step that value
            // instead.
            if (SelectedOption != ReplayOptionId)
                return false;

            var currentCategory = CategoryOption.OptionStringValue;
            if (currentCategory == null)
            {
                PlaySound("SE35");
                ErrorDisplayBehaviour.LogWarning("No replay data for this category");
                return true;
            }

            var basePath = SpeedrunService.GetBaseFilePath(Difficulty, GameMode);

            PlaySound("SE24");
            // The input record and the splits file come from the same category in the same folder.
            GameSessionConfiguration.recordedInputFilePath = Path.Combine(basePath, currentCategory + " - Best Replay.ner");
            GameSessionConfiguration.recordedSplitsFilePath = Path.Combine(basePath, currentCategory + " - Best.nep");

            ExitScreen(() => SceneManager.LoadScene("GameScene"));
            return true;
        }

        private bool OnLastRunReplaySelected(int optionId, bool _)
        {
            var path = ReplayService.RecordFilePath;
            if (!File.Exists(path))
            {
                PlaySound("SE35");
                ErrorDisplayBehaviour.LogWarning("No last replay data found");
                return true;
            }

            PlaySound("SE24");
            GameSessionConfiguration.recordedInputFilePath = path;
            // Last-run replays use only the input record; the splits path is cleared.
            GameSessionConfiguration.recordedSplitsFilePath = null;

            ExitScreen(() => SceneManager.LoadScene("GameScene"));
            return true;
        }

        private bool OnBackSelected(int optionId, bool _)
        {
            // OnBack in the base class selects the last row before applying it, so the back input
            // also lands here.
            if (SelectedOption != Options.Length - 1)
                return false;

            PlaySound("SE24");

            ExitScreen(() =>
            {
                gameObject.SetActive(false);
                mainMenuObject.SetActive(true);
            });
            return true;
        }

        void OnEnable()
        {
            OnEnableSetup();
            // Runs after OnEnableSetup, whose Redraw clears the tilemap, so the table is drawn
            // again and the category list rescanned.
            OnFolderChange(0);
            MusicBehaviour.Instance.Stop();
        }

        private void Update()
        {
            OnUpdate();
        }
    }
}
