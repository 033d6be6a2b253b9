using System.IO;
using Sor2NewEra.Gameplay;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Sor2NewEra.Tests
{
    /// <summary>
    /// What a play in the start's game scene leaves behind: achievements with their toasts, and the best times of a
    /// valid run. The pack's one scene is its last, so clearing it ends the game. The best-times folder is fixed on
    /// first use, so the files are looked for where the game puts them.
    /// </summary>
    public class ProgressTests
    {
        private static GameSessionBehavior Session => GameSessionBehavior.Instance;

        private static string Text(string name) => GameObject.Find(name).GetComponent<TMP_Text>().text;

        private static string BestTimesFile(string suffix) => Path.Combine(SpeedrunService.GetBaseFilePath(), "Max" + suffix);

        // Punches Galsia until the condition holds (the game-end trigger plays as the scene is cleared).
        private static void ClearTheGame(System.Func<bool> ended)
        {
            for (int i = 0; i < 400 && !ended(); i++)
            {
                FlowTests.Punch(Session);
            }
            Assert.True(TestPack.RunUntil(ended, 3000));
        }

        // Clearing the scene leaves for the ending, which closes the run.
        private static void StartGameToTheEnding(SpeedrunService.SpeedrunReferenceMode speedrunMode)
        {
            GameplayTests.StartGame(speedrunMode);
            ContentPacks.Original.Levels[0].Scenes[0].SceneExitCodeId = SceneExitController.SceneExitType.EndGame;
            File.Delete(BestTimesFile(SpeedrunService.SplitsPBFileSufix));
            File.Delete(BestTimesFile(SpeedrunService.SplitsGoldFileSufix));
            File.Delete(BestTimesFile(ReplayService.BestReplayFileSuffix));
        }

        [Fact]
        public void Clearing_the_last_scene_of_an_anniversary_play_earns_walkthrough_with_its_toast()
        {
            GameplayTests.StartGame();
            Assert.Equal(AchievementsService.AchievedDifficulty.NotAchieved, AchievementsService.ReadAllAchievedFromPlayerPrefs()[0]);

            ClearTheGame(() => PlayerPrefs.HasKey("Ach_0"));
            // Normal difficulty (4) is stored as 2; Max used no continue, so his one-credit clear counts too.
            Assert.Equal((int)AchievementsService.AchievedDifficulty.Normal, PlayerPrefs.GetInt("Ach_0"));
            Assert.Equal((int)AchievementsService.AchievedDifficulty.Normal, PlayerPrefs.GetInt("Ach_" + (int)AchievementsService.Achievement.Max1CC));
            Assert.True(TestPack.RunUntil(() => Text("Achievement text") == "Walkthrough", 60));
            Assert.True(AchievementsService.AchievedCustomMode);
        }

        [Fact]
        public void A_valid_run_shows_its_time_and_writes_its_best_and_gold_splits_and_best_replay()
        {
            StartGameToTheEnding(SpeedrunService.SpeedrunReferenceMode.PersonalBest);
            Assert.EndsWith(Path.Combine("Best Times", "Anniversary", "Normal"), SpeedrunService.GetBaseFilePath());
            TestPack.Frames(30);
            Assert.Equal(SpeedrunService.GetFullTimeText(Session.GameStateReadonly.globalTimer), Text("Total time"));

            int time = 0;
            ClearTheGame(() => (time = Session?.GameStateReadonly.globalTimer ?? time) > 0 && GameObject.Find("Ending screens") != null);
            int split = Assert.Single(SpeedrunService.ReadSplits(BestTimesFile(SpeedrunService.SplitsPBFileSufix), true));
            Assert.InRange(split, 60, time);
            Assert.Equal(new[] { split }, SpeedrunService.ReadSplits(BestTimesFile(SpeedrunService.SplitsGoldFileSufix), false));
            Assert.True(File.Exists(BestTimesFile(ReplayService.BestReplayFileSuffix)));
        }

        [Fact]
        public void A_run_after_a_loaded_state_writes_no_times_and_earns_nothing()
        {
            StartGameToTheEnding(SpeedrunService.SpeedrunReferenceMode.PersonalBest);
            TestPack.Press(Key.F5, 1);
            TestPack.Press(Key.F8, 1);
            Assert.True(GameSessionConfiguration.UsedSaveStates);
            Assert.Null(GameObject.Find("Total time"));

            ClearTheGame(() => GameObject.Find("Ending screens") != null);
            Assert.False(Directory.Exists(SpeedrunService.GetBaseFilePath()) && Directory.GetFiles(SpeedrunService.GetBaseFilePath(), "Max - *").Length > 0);
            Assert.False(PlayerPrefs.HasKey("Ach_0"));
        }
    }
}
