/*
 * Checks the rules scene by scene: which level Continue loads, how finishing, falling or the red
 * squad change progress or reload, the reset after the last level, exit from pause, the saved
 * sound setting, and the table's lives and white ball. Tests seed cur_level_contin first to set up
 * saved progress.
 */
using FalcoEngine;
using Xunit;

namespace Falco.Tests
{
    public class RuleTests : FalcoTest
    {
        [Fact]
        public void Continue_is_locked_without_progress()
        {
            Open("Scenes/Menu.scene");
            // Looking 20 degrees up aims at Continue; with no saved level the menu stays loaded.
            Look(0, 20);
            Click(0);

            Assert.Equal("Scenes/Menu.scene", SceneManager.loadedScene);
            Assert.Contains("continue: locked", Shown);
        }

        /// <summary>
        /// Saved level 1 loads Level.scene and level N loads Level_(N-1).scene, so 7 gives Level_6.
        /// </summary>
        [Theory]
        [InlineData(1, "Scenes/Level.scene")]
        [InlineData(7, "Scenes/Level_6.scene")]
        [InlineData(10, "Scenes/Level_9.scene")]
        public void Continue_loads_the_saved_level(int level, string scene)
        {
            PlayerPrefs.SetInt("cur_level_contin", level);
            Open("Scenes/Menu.scene");
            Look(0, 20);
            Click(0);

            Assert.Equal(scene, SceneManager.loadedScene);
        }

        [Fact]
        public void Finishing_level_6_loads_level_7()
        {
            PlayerPrefs.SetInt("cur_level_contin", 6);
            // Level_5.scene is level 6, so finishing it moves progress from 6 to 7.
            Open("Scenes/Level_5.scene");
            Look(0, -80);
            Click(0);
            Click(0);
            Host.Frame();

            Assert.Equal("Scenes/Level_6.scene", SceneManager.loadedScene);
            Assert.Equal(7, PlayerPrefs.GetInt("cur_level_contin"));
        }

        [Fact]
        public void Falling_below_the_limit_on_level_7_reloads_level_7()
        {
            PlayerPrefs.SetInt("cur_level_contin", 7);
            Open("Scenes/Level_6.scene");
            Look(0, -80);
            // A right click removes the block under the player; the 90 frames give the player time
            // to fall past the limit.
            Click(1);
            Host.Frames(90);

            Assert.Contains("[sound] die", Shown);
            // Splitting on the scene line and subtracting one counts its loads: 2 means the first
            // open plus one reload.
            Assert.Equal(2, output.ToString().Split("[scene] Scenes/Level_6.scene").Length - 1);
        }

        [Fact]
        public void The_red_squad_kills_when_it_comes_close()
        {
            Open("Scenes/Level.scene");
            // A right click while looking 50 degrees up removes the high block; within 60 frames
            // the red squad reaches the player, who dies, and the level reloads.
            Look(0, 50);
            Click(1);
            Host.Frames(60);

            Assert.Contains("[removed] high block", Shown);
            Assert.Contains("[sound] die", Shown);
            Assert.Equal(2, output.ToString().Split("[scene] Scenes/Level.scene").Length - 1);
        }

        [Fact]
        public void After_the_last_level_progress_resets()
        {
            // Progress 10 on Level_9.scene is the last level; finishing it sets progress to 0 and
            // logs win.
            PlayerPrefs.SetInt("cur_level_contin", 10);
            Open("Scenes/Level_9.scene");
            Look(0, -80);
            Click(0);
            Click(0);

            Assert.Equal(0, PlayerPrefs.GetInt("cur_level_contin"));
            Assert.Contains("[log] win", Shown);
        }

        [Fact]
        public void Exit_from_the_pause_menu_saves_progress_and_opens_the_menu()
        {
            PlayerPrefs.SetInt("cur_level_contin", 3);
            Open("Scenes/Level_2.scene");
            Key(ScanCode.Escape);
            // Exiting needs the confirming button as well; the menu then shows Continue open
            // because progress 3 was kept.
            Host.Click("Exit to menu");
            Host.Click("Yes, exit");
            Host.Frames(2);

            Assert.Equal("Scenes/Menu.scene", SceneManager.loadedScene);
            Assert.Contains("continue: open", Shown);
        }

        [Fact]
        public void Sound_off_is_applied_on_the_next_start_and_keeps_the_level_silent()
        {
            // Saving status_sfx as 1, then resetting the host and adding the scenes again, acts as
            // a new start that reads the saved setting. Output is set again after the reset.
            PlayerPrefs.SetInt("status_sfx", 1);
            PlayerPrefs.Save();
            Host.Reset();
            EntryPoint.AddScenes();
            Host.Output = output;
            Open("Scenes/Level.scene");
            Look(0, -80);
            Click(0);

            Assert.NotNull(GameObject.Find("cube"));
            Assert.DoesNotContain("[sound] cube", Shown);
            Assert.DoesNotContain("crosshair: add", Shown);
        }

        [Fact]
        public void Five_lost_balls_end_the_table_game_and_restart_reloads_it()
        {
            Open("Scenes/Table.scene");
            for (int i = 0; i < 5; i++)
            {
                // Each D shot, with its 60 frames, loses one ball, so five shots take lives from 5
                // to 0. Enter, pressed 60 frames later, reloads the table.
                Key(ScanCode.D, 40);
                Host.Frames(60);
            }
            Assert.Contains("[show] lives 0/5", Shown);
            Assert.Contains("[show] GAME OVER", Shown);
            Host.Frames(60);
            Key(ScanCode.Enter);
            Host.Frame();

            Assert.Equal(2, output.ToString().Split("[scene] Scenes/Table.scene").Length - 1);
        }

        [Fact]
        public void Potting_the_white_scores_nothing_and_brings_a_new_white()
        {
            Open("Scenes/Table.scene");
            Key(ScanCode.W, 40);
            Host.Frames(60);

            Assert.Contains("[sound] ball potted", Shown);
            Assert.Contains("[text] score: Record score: 0 Score: 0", Shown);
            Assert.DoesNotContain("Score: 1", Shown);
            Assert.NotNull(GameObject.Find("BoLL_white"));
        }
    }
}
