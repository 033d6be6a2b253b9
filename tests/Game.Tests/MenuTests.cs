/*
 * Drives the start's scenes with simulated key presses and frame steps, then checks which named
 * objects exist and what the static GameSessionConfiguration, PlayerPrefs and GlobalInput hold
 * afterwards. Most tests begin through Fresh or Boot, which register the pack and put the shared
 * static settings back to Defaults, so no test depends on what an earlier one left behind. Boot
 * loads the boot scene for its lasting objects, reads the saved settings and controls, then
 * switches to the scene asked for. Tap presses a key and waits out the menu's debounce, WaitShown
 * steps frames until an object of that name is active, and Shows reads tile text off a screen's
 * Tilemap children. Restart resets the engine so a test can check what a saved setting does on the
 * next start.
 */
using System.IO;
using System.Text;
using Sor2NewEra.Gameplay;
using Sor2NewEra.Menu;
using Sor2NewEra.RomExtract;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using Xunit;

namespace Sor2NewEra.Tests
{
    /// <summary>
    /// The intro, title and menus of the start's scenes, driven by key presses: what each screen shows, where
    /// each key leads and what is saved for the next start.
    /// </summary>
    [Collection("Engine")]
    public class MenuTests
    {
        /// <summary>
        /// Engine output for the current test; xUnit builds a new instance per test, so each test
        /// has its own log, and assertions print it as their failure message.
        /// </summary>
        private readonly StringWriter log = new StringWriter();

        [Fact]
        public void Intro_loads_the_settings_shows_the_logo_and_any_key_skips_to_the_disclaimer()
        {
            // Saves difficulty 8, then sets 4 in memory only, so finding 8 once the intro has run
            // proves the intro read the saved settings.
            Fresh();
            GameSessionConfiguration.difficulty = 8;
            GameSessionConfiguration.SaveToPlayerPrefs();
            GameSessionConfiguration.difficulty = 4;

            SceneManager.LoadScene(0);
            // Seventy frames is also what Restart waits for the boot scene to get past its loading
            // of the settings.
            TestPack.Frames(70);
            Assert.True(Shown("Logo"));
            Assert.Equal(8, GameSessionConfiguration.difficulty);
            Assert.Equal("Up Arrow", GlobalInput.Instance.GetPlayerControlName(0, 0));

            // Well before the three seconds after which the intro goes on by itself.
            Tap(Key.Space);
            // The disclaimer must appear within 100 frames of the key, far sooner than the intro
            // would move on by itself.
            Assert.True(TestPack.RunUntil(() => Shown("Disclaimer"), 100), log.ToString());
            Assert.False(Shown("Logo"));
        }

        [Fact]
        public void Every_main_menu_entry_opens_its_screen_and_back_returns_credits_scroll()
        {
            Boot("MainMenu");
            // The main menu's entries below PLAY MODE, in order, so the entry number is also how
            // many Down presses reach each one.
            string[] screens = { "Options", "Controls", "Achievements", "Best times", "Credits" };
            // Starts at 1 because entry 0 is PLAY MODE; each pass presses Down from the top, which
            // relies on the cursor being back at the top after every return.
            for (int entry = 1; entry <= screens.Length; entry++)
            {
                Tap(Key.DownArrow, entry);
                Tap(Key.Enter);
                WaitShown(screens[entry - 1]);
                if (screens[entry - 1] == "Credits")
                {
                    // The credits are checked by their position: after 180 frames the y must have
                    // grown, and the main menu must still be hidden, so the credits do not close
                    // on their own within that time.
                    Transform credits = GameObject.Find("Credits").transform;
                    float y = credits.localPosition.y;
                    TestPack.Frames(180);
                    Assert.True(credits.localPosition.y > y);
                    Assert.False(Shown("Main menu"));
                }
                // Each screen gets time after it opens before Escape is pressed, and the menu gets
                // time before the next entry is chosen.
                TestPack.Frames(30);
                Tap(Key.Escape);
                WaitShown("Main menu");
                TestPack.Frames(30);
            }

            // PLAY MODE: JOIN GAME asks for a code, back returns; LOCAL goes to the select screen, back returns.
            Tap(Key.RightArrow, 3);
            // Three steps right on PLAY MODE reach JOIN GAME, which asks for a lobby code instead
            // of opening the select screen.
            Tap(Key.Enter);
            WaitShown("Lobby code");
            TestPack.Frames(30);
            Tap(Key.Escape);
            WaitShown("Main menu");
            TestPack.Frames(30);
            // One more step right goes from JOIN GAME round to LOCAL, the choice that Enter opens
            // when no step is taken at all.
            Tap(Key.RightArrow);
            Tap(Key.Enter);
            WaitShown("Select screen");
            TestPack.Frames(30);
            Tap(Key.Escape);
            WaitShown("Main menu");

            // The select screen's players are the menu's again: one entry down is OPTIONS.
            TestPack.Frames(30);
            // One Down and Enter must land on OPTIONS, which only works if the select screen
            // handed the keys back to the main menu.
            OpenOptions();
        }

        [Fact]
        public void After_a_game_over_the_main_menu_takes_the_players_keys_again()
        {
            GameplayTests.StartGame();
            Engine.Output = log;
            // With no lives left and a short time limit, player 1 runs out and reaches the
            // continue-or-over choice within 600 frames.
            ViewTests.EditGame((ref GameModel g) => { g.players.player1.characterModel.lives = 0; g.timeLimit = 2; });
            Assert.True(TestPack.RunUntil(() => GameSessionBehavior.Instance.GameStateReadonly.players.player1.characterModel.itemModel.subItemModel.objectMode == ObjectMode.SELECTCONTINUEOROVER, 600));
            TestPack.Frames(30);
            // Down moves to the second choice; Enter confirms it and the game must go back to the
            // main menu within 1200 frames.
            Tap(Key.DownArrow);
            Tap(Key.Enter);
            Assert.True(TestPack.RunUntil(() => Shown("Main menu"), 1200), log.ToString());
            TestPack.Frames(60);
            // Opening OPTIONS proves the main menu takes the player's keys again after the game.
            OpenOptions();
        }

        [Fact]
        public void Options_change_each_setting_save_it_in_config_and_apply_it_on_the_next_start()
        {
            Boot("MainMenu");
            OpenOptions();
            // Kept so the test can show the screen row changes the live screen mode right away,
            // not only the saved value.
            FullScreenMode screen = Screen.fullScreenMode;
            // Rows without the custom-mode unlock: difficulty, share lives, friendly fire, fight mechanics, lives,
            // music, sound, visual adds, colours, filter, scanlines, screen, speedrun info.
            Key[] steps = { Key.RightArrow, Key.RightArrow, Key.RightArrow, Key.RightArrow, Key.LeftArrow, Key.LeftArrow,
                Key.LeftArrow, Key.RightArrow, Key.RightArrow, Key.RightArrow, Key.RightArrow, Key.RightArrow, Key.RightArrow };
            // Each row is reached with one Down and changed with one step; for example difficulty
            // 4 becomes 6, lives 4 becomes 3, music 0.5 becomes 0.45 and sound 1 becomes 0.9, the
            // values asserted after the restart.
            foreach (Key step in steps)
            {
                Tap(Key.DownArrow);
                Tap(step);
            }
            Assert.NotEqual(screen, Screen.fullScreenMode);
            Tap(Key.Escape);
            WaitShown("Main menu");
            // Leaving the options writes the whole configuration under the "config" key.
            Assert.True(PlayerPrefs.HasKey("config"));

            // Defaults wipes the in-memory values first, so anything asserted after Restart can
            // only come from the saved config.
            Defaults();
            Restart();
            Assert.Equal(6, GameSessionConfiguration.difficulty);
            Assert.True(GameSessionConfiguration.shareLivesOnGameOver);
            Assert.True(GameSessionConfiguration.hasFriendlyDamage);
            Assert.False(GameSessionConfiguration.useSmoothControls);
            Assert.Equal(3, GameSessionConfiguration.startingLives);
            Assert.Equal(0.45f, GameSessionConfiguration.musicVolume, 3);
            Assert.Equal(0.9f, GameSessionConfiguration.soundsVolume, 3);
            // A single Right step on the visual adds row turns the default of ChargeBlink plus
            // RecoveryBlink into the value 15.
            Assert.Equal((GameSessionConfiguration.VisualEnhancements)15, GameSessionConfiguration.visualEnhancements);
            Assert.False(GameSessionConfiguration.useDarkerColors);
            Assert.Equal(Filter.SelectiveComposite, GameSessionConfiguration.filter);
            Assert.Equal(0.25f, GameSessionConfiguration.scanlines);
            Assert.Equal(SpeedrunService.SpeedrunReferenceMode.PersonalBest, GameSessionConfiguration.speedrunMode);
        }

        [Fact]
        public void Locked_modes_and_options_stay_locked_until_their_achievement()
        {
            Boot("MainMenu");
            OpenOptions();
            GameObject options = GameObject.Find("Options");
            // Without the unlock the options screen has no CONTINUES row.
            Assert.False(Shows(options, "CONTINUES"));
            // Only two modes: the second step wraps back to the first, and Start edits nothing.
            Tap(Key.RightArrow, 2);
            // With two modes, two Right steps wrap back to the first one; after Enter and 100
            // frames the options must still be showing and no editor must have opened.
            Tap(Key.Enter);
            TestPack.Frames(100);
            Assert.True(Shown("Options"));
            Assert.False(Shown("Custom game mode"));

            // Walkthrough on Normal unlocks the custom mode and its options.
            PlayerPrefs.SetInt("Ach_0", (int)AchievementsService.AchievedDifficulty.Normal);
            // The main menu is loaded again so the options screen is rebuilt with the achievement
            // now set.
            SceneManager.LoadScene("MainMenu");
            TestPack.Frames(60);
            OpenOptions();
            // The walkthrough on Normal makes the CONTINUES row appear, and the third mode the two
            // steps now reach opens the editor.
            Assert.True(Shows(GameObject.Find("Options"), "CONTINUES"));
            Tap(Key.RightArrow, 2);
            Tap(Key.Enter);
            WaitShown("Custom game mode");
        }

        [Fact]
        public void Custom_game_mode_editor_saves_and_reloads_its_file()
        {
            Boot("MainMenu");
            // The unlock is set before the options open, so the custom mode is among the choices.
            PlayerPrefs.SetInt("Ach_0", (int)AchievementsService.AchievedDifficulty.Normal);
            // The edits start from Classic's data, so each changed value below differs from a
            // known starting point.
            GameSessionData.LocalCustomGameData = GameModes.GetGameSessionDataForGameMode(GameMode.Classic);
            OpenOptions();
            Tap(Key.RightArrow, 2);
            Tap(Key.Enter);
            WaitShown("Custom game mode");
            // Opening the editor switches the configured game mode to Custom.
            Assert.Equal(GameMode.Custom, GameSessionConfiguration.gameMode);
            TestPack.Frames(60);

            Tap(Key.RightArrow);            // widescreen: yes
            Tap(Key.DownArrow, 2);
            Tap(Key.LeftArrow);             // enemies health: very low
            Tap(Key.DownArrow, 4);
            Tap(Key.RightArrow, 3);         // randomizer: swaps 2
            Tap(Key.Escape);
            WaitShown("Options");

            // Kept as a snapshot, then the in-memory data is cleared and reloaded from its file;
            // the equality proves the edits made the round trip.
            GameSessionData saved = GameSessionData.LocalCustomGameData;
            Assert.True(saved.hasWideScreen);
            Assert.Equal(GameSessionData.EnemiesHealth.VeryLow, saved.enemiesHealth);
            Assert.Equal(GameSessionData.RandomizerMode.SpawnSwaps2, saved.enemiesRandomizerMode);
            GameSessionData.LocalCustomGameData = default;
            GameSessionData.LoadLocalCustomGameData();
            Assert.Equal(saved, GameSessionData.LocalCustomGameData);

            // Played with no pack set in its data, the custom mode plays the original pack.
            GameSessionData.LocalCustomGameData.gamePackHash = -1;
            // With the pack hash set to -1 and the mode set to Custom, reaching the select screen
            // must fill in the original pack's hash.
            Tap(Key.Escape);
            WaitShown("Main menu");
            GameSessionConfiguration.gameMode = GameMode.Custom;
            Tap(Key.Enter);
            WaitShown("Select screen");
            Assert.Equal(ContentPacks.OriginalPackHash, GameSessionConfiguration.data.gamePackHash);
        }

        [Fact]
        public void Controls_rebind_a_player_key_a_ui_key_and_the_layout_saved_reloaded_and_reset()
        {
            Boot("MainMenu");
            Tap(Key.DownArrow, 2);
            Tap(Key.Enter);
            WaitShown("Controls");
            TestPack.Frames(30);

            // Player 1: UP becomes W; the layout turns CLASSIC.
            Tap(Key.DownArrow, 2);
            // Enter starts listening for a new key on the UP row; the ten frames let it begin
            // listening before W arrives.
            Tap(Key.Enter);
            TestPack.Frames(10);
            Tap(Key.W);
            Assert.Equal("W", GlobalInput.Instance.GetPlayerControlName(0, 0));
            // Up to the layout row and one step right turn it to CLASSIC, which clears player 1's
            // advanced-controls flag.
            Tap(Key.UpArrow);
            Tap(Key.RightArrow);
            Assert.False(GameSessionConfiguration.playersUseAdvancedControls[0]);

            // The user interface page: CHAT becomes Y; DONE saves.
            Tap(Key.UpArrow);
            // Left switches to the user interface page, where two Down steps reach CHAT.
            Tap(Key.LeftArrow);
            Tap(Key.DownArrow, 2);
            Tap(Key.Enter);
            TestPack.Frames(10);
            Tap(Key.Y);
            Assert.Equal("Y", GlobalInput.Instance.GetUIControlName(6));
            // Four Down steps from CHAT reach DONE, which saves the binds and goes back to the
            // main menu.
            Tap(Key.DownArrow, 4);
            Tap(Key.Enter);
            WaitShown("Main menu");

            // Set back to true in memory only, so the false after Restart has to come from what
            // was saved.
            GameSessionConfiguration.playersUseAdvancedControls[0] = true;
            Restart();
            Assert.Equal("W", GlobalInput.Instance.GetPlayerControlName(0, 0));
            Assert.Equal("Y", GlobalInput.Instance.GetUIControlName(6));
            Assert.False(GameSessionConfiguration.playersUseAdvancedControls[0]);

            // RESET ALL CONTROLS brings back the defaults and forgets the saved ones.
            SceneManager.LoadScene("MainMenu");
            TestPack.Frames(60);
            Tap(Key.DownArrow, 2);
            Tap(Key.Enter);
            WaitShown("Controls");
            TestPack.Frames(30);
            // Left, Down and Enter on the controls screen reach RESET ALL CONTROLS.
            Tap(Key.LeftArrow);
            Tap(Key.DownArrow);
            Tap(Key.Enter);
            // The defaults are back at once: Up Arrow for player 1's first control and T for CHAT.
            Assert.Equal("Up Arrow", GlobalInput.Instance.GetPlayerControlName(0, 0));
            Assert.Equal("T", GlobalInput.Instance.GetUIControlName(6));
            // The reset also deletes the saved "UI" and "Keyboard" entries, so a later start loads
            // the defaults too.
            Assert.False(PlayerPrefs.HasKey("UI") || PlayerPrefs.HasKey("Keyboard"));
            // An online game unbinds the seats it does not play, which the reset left without binds.
            GlobalInput.Instance.Bind(1, null);
        }

        [Fact]
        public void Achievements_list_shows_what_was_achieved_and_any_key_closes_it()
        {
            Boot("MainMenu");
            // The walkthrough is stored as reached on Hard before the list opens, so the list
            // reads it.
            PlayerPrefs.SetInt("Ach_0", (int)AchievementsService.AchievedDifficulty.Hard);
            Tap(Key.DownArrow, 3);
            Tap(Key.Enter);
            WaitShown("Achievements");
            GameObject list = GameObject.Find("Achievements");
            Assert.True(Shows(list, "WALKTHROUGH"));
            Assert.True(Shows(list, "* HARD"));
            Assert.True(Shows(list, "ANNIVERSARY ACHIEVEMENTS 1/30 (HARD)"));
            Assert.True(Shows(list, "CONTENT UNLOCKED 1/5"));
            TestPack.Frames(30);
            // X is not a menu key here, which shows that any key closes the list.
            Tap(Key.X);
            WaitShown("Main menu");
        }

        [Fact]
        public void Best_times_show_the_best_and_gold_splits_and_replay_the_last_run()
        {
            // A short game leaves its replay.
            TestPack.Register();
            // The replay folder must exist before the game starts, so its run can be recorded
            // there.
            Directory.CreateDirectory(Path.GetDirectoryName(ReplayService.RecordFilePath));
            Defaults();
            TestPack.StartGame(120);
            Engine.Output = log;
            string folder = SpeedrunService.GetBaseFilePath(4, GameMode.Anniversary);
            Directory.CreateDirectory(folder);
            // The table totals each file's frames: 3000 + 600 = 3600 for the best, and 2400 + 540
            // = 2940 for the gold, which is 49 seconds at 60 frames a second.
            WriteSplits(Path.Combine(folder, "MAX - Best.nep"), 3000, 600);
            WriteSplits(Path.Combine(folder, "MAX - Gold.nep"), 2400, 540);
            SceneManager.LoadScene("MainMenu");
            TestPack.Frames(60);

            Tap(Key.DownArrow, 4);
            Tap(Key.Enter);
            WaitShown("Best times");
            TestPack.Frames(30);
            GameObject table = GameObject.Find("Best times");
            Assert.True(Shows(table, "MAX"));
            Assert.True(Shows(table, "LEVEL - PERSONAL BEST - SUM OF GOLD"));
            Assert.True(Shows(table, "01.00"));   // 3600 frames: one minute
            Assert.True(Shows(table, "49.00"));   // 2940 frames

            // The first entry replays the run recorded by the short game above, in recorded-input
            // mode.
            Tap(Key.Enter);                        // REPLAY LAST RUN
            WaitShown("Game session");
            Assert.True(GameSessionConfiguration.UseRecordedInput);
            Assert.True(GameSessionBehavior.Instance?.IsInitialized == true, log.ToString());
        }

        [Fact]
        public void Select_screen_player_joins_picks_a_palette_readies_and_the_game_starts_with_it_saved()
        {
            Boot("MainMenu");
            Tap(Key.Enter);
            WaitShown("Select screen");
            TestPack.Frames(60);
            // The local player has joined by himself.
            Tap(Key.RightArrow);                   // the next fighter, then back to Max
            Tap(Key.LeftArrow);
            Tap(Key.DownArrow);                    // next palette
            Tap(Key.Enter);                        // ready: everyone is
            WaitShown("Game session");

            // Ready from Max leaves player 1's pick as the pack's player, with palette 1 from the
            // one Down step.
            Assert.Equal(TestPack.Player, GameSessionConfiguration.playersId[0]);
            Assert.Equal(1, GameSessionConfiguration.playersPaletteId[0]);
            // The palette is cleared in memory and then reloaded, so the 1 that comes back proves
            // the choice was saved when the game started.
            GameSessionConfiguration.playersPaletteId[0] = 0;
            GameSessionConfiguration.LoadFromPlayerPrefs();
            Assert.Equal(1, GameSessionConfiguration.playersPaletteId[0]);
            Assert.True(GameSessionBehavior.Instance.IsInitialized);
        }

        [Fact]
        public void Between_stages_shows_the_stage_then_tallies_the_clear_bonuses_into_score_and_lives()
        {
            TestPack.Register();
            Directory.CreateDirectory(Path.GetDirectoryName(ReplayService.RecordFilePath));
            // A two-frame start leaves the banner showing STAGE 1 and the game not yet running.
            TestPack.StartGame(2);
            BetweenStagesBehavior banner = BetweenStagesBehavior.Instance;
            Assert.True(banner.HasClearInformation);     // "STAGE 1" comes in
            Assert.False(GameSessionBehavior.Instance.IsGameRunning);
            // Three hundred frames let the stage banner finish before the clear is shown.
            TestPack.Frames(300);
            // Player 1 only; the other seats hold -1 and no lives.
            int[] scores = { 19000, -1, -1, -1 };
            int[] lives = { 2, 0, 0, 0 };
            bool ended = false;
            GameSessionBehavior.Instance.IsGameRunning = false;   // as StageClearEffect does: a running game clears the banner
            // Bonuses of 3000, 2000 and 1000 add 6000 to 19000, giving 25000; crossing 20000 on
            // the way raises lives from 2 to 3.
            banner.ShowStageClear(0, 3000, 2000, 1000, () => ended = true, scores, lives);
            Assert.True(TestPack.RunUntil(() => Shown("Left text") && Shows(GameObject.Find("Left text"), "CLEAR BONUS"), 600));
            Tap(Key.Space);                        // skips the count
            // After the skip, the callback must run within 900 frames, and only then are the two
            // arrays read.
            Assert.True(TestPack.RunUntil(() => ended, 900));
            Assert.Equal(25000, scores[0]);
            Assert.Equal(3, lives[0]);             // 20000 passed: one more life
        }

        [Fact]
        public void Ending_skipped_early_goes_to_the_credits_then_the_title()
        {
            // Boot with the EndGame scene, which opens on its first end screen.
            Boot("EndGame");
            Assert.True(Shown("End screen 0"));
            Tap(Key.Space);
            WaitShown("Credits");
            // The skip must go straight to the credits with no ending screens left active.
            Assert.False(Shown("Endings"));
            TestPack.Frames(60);
            Tap(Key.Space);
            WaitShown("Title screen");
        }

        [Fact]
        public void Touch_buttons_pause_save_and_quit_the_game_and_the_editor_saves_the_layout()
        {
            // The editor, from a player set to the touch screen: a button placed there is saved on quit.
            Boot("MainMenu");
            Tap(Key.DownArrow, 2);
            Tap(Key.Enter);
            WaitShown("Controls");
            TestPack.Frames(30);
            // Sets a player to the touch screen, which makes the editor entry reachable one row
            // down.
            Click("Use touch");
            Tap(Key.DownArrow);
            Tap(Key.Enter);
            WaitShown("Touch screen editor");
            TestPack.Frames(30);
            // Moving button A stands in for dragging it; the quit button saves the layout, and its
            // x comes back as 200 under "touchX_1".
            GameObject.Find("A").transform.localPosition = new Vector3(200, -40, 0);
            Click("quitButton");
            WaitShown("Controls");
            Assert.Equal(200f, PlayerPrefs.GetFloat("touchX_1"));

            // In game the layout is loaded and the buttons act.
            TestPack.StartGame(10);
            // The game scene reads the saved layout, so A sits where the editor left it.
            Assert.Equal(new Vector3(200, -40, 0), GameObject.Find("A").transform.localPosition);
            // Pausing is refused until the scene has started (its first frame ran).
            Assert.True(TestPack.RunUntil(() => GameSessionBehavior.Instance.IsGameRunning && GameSessionBehavior.Instance.GameStateReadonly.sceneState == SceneState.InGame, 900));
            Click("pauseButton");
            // The touch pause works only after the check above, once the scene is in game.
            Assert.True(GameSessionBehavior.Instance.IsGamePaused);
            Click("saveButton");
            // The save button leaves a save state that the static flag reports.
            Assert.True(GameSessionBehavior.HasSaveState);
            Click("quitButton");
            WaitShown("Main menu");
        }

        [Fact]
        public void Debug_panel_sets_the_level_within_the_pack_and_the_scene()
        {
            // The level is doubled, so the pack has a stage 2 for the panel to pick.
            ContentPack pack = TestPack.Register();
            pack.Levels = new[] { pack.Levels[0], pack.Levels[0] };
            Engine.Output = log;
            Defaults();
            // Null skips Fresh, so the doubled pack and the defaults set above stay in place.
            Boot(null);
            SceneManager.LoadScene("MainMenu");
            TestPack.Frames(2);
            TMP_InputField[] fields = { GameObject.Find("Stage").GetComponent<TMP_InputField>(), GameObject.Find("Scene").GetComponent<TMP_InputField>() };
            // The fields are 1-based while the settings are 0-based: "2" and "3" become
            // levelSelect 1 and sceneSelect 2.
            Assert.Equal("1", fields[0].text);
            fields[0].text = "2";
            fields[1].text = "3";
            Assert.Equal(1, GameSessionConfiguration.levelSelect);
            Assert.Equal(2, GameSessionConfiguration.sceneSelect);
            // With scene 3 asked for, the selection is not a valid play; the scene field is set
            // back to 1 before the game starts.
            Assert.False(GameSessionConfiguration.IsValidPlay);
            fields[0].text = "9";
            // Stage "9" is beyond the two levels, so levelSelect keeps its last value of 1.
            Assert.Equal(1, GameSessionConfiguration.levelSelect);

            // LOCAL, Max ready: the game starts at stage 2.
            fields[1].text = "1";
            TestPack.Frames(60);
            Tap(Key.Enter);
            WaitShown("Select screen");
            TestPack.Frames(90);
            Tap(Key.Enter);
            WaitShown("Game session");
            // Level id 1 is the second stage, the one picked in the panel.
            Assert.Equal(1, GameSessionBehavior.Instance.GameStateReadonly.levelId);
            // Put back, since later tests share the static setting.
            GameSessionConfiguration.levelSelect = 0;
        }

        [Fact]
        public void Warning_and_game_mode_messages_show_then_hide()
        {
            Boot("MainMenu");
            Tap(Key.DownArrow, 4);
            Tap(Key.Enter);
            WaitShown("Best times");
            TestPack.Frames(30);
            // Nothing has been recorded in this test, so REPLAY LAST RUN shows an error and logs
            // why.
            Tap(Key.Enter);                        // REPLAY LAST RUN, but there was no run
            Assert.True(Shown("Error text"));
            Assert.Contains("No last replay data found", log.ToString());
            // Six hundred and ten frames later the error text must be gone.
            TestPack.Frames(610);
            Assert.False(Shown("Error text"));

            // Set before the game scene loads and put back to None at the end, since it is a
            // static shared with later tests.
            GameSessionConfiguration.speedrunMode = SpeedrunService.SpeedrunReferenceMode.PersonalBest;
            Directory.CreateDirectory(Path.GetDirectoryName(ReplayService.RecordFilePath));
            SceneManager.LoadScene("GameScene");
            TestPack.Frames(2);
            Assert.True(Shown("Game mode text"));
            // The message opens with the mode and the difficulty, then must hide within 900
            // frames.
            Assert.StartsWith("30th Anniversary: Normal", GameObject.Find("Game mode text").GetComponent<TMP_Text>().text);
            Assert.True(TestPack.RunUntil(() => !Shown("Game mode text"), 900));
            GameSessionConfiguration.speedrunMode = SpeedrunService.SpeedrunReferenceMode.None;
        }

        [Fact]
        public void Config_round_trips_every_saved_setting_and_refuses_another_version()
        {
            Fresh();
            GameSessionConfiguration.gameMode = GameMode.Classic;
            GameSessionConfiguration.difficulty = 10;
            GameSessionConfiguration.startingLives = 8;
            // Values outside the defaults, so each one that comes back after reloading proves it
            // was saved.
            GameSessionConfiguration.startingContinues = 100;
            GameSessionConfiguration.emulateClassicLag = true;
            // Saved as false, yet it loads as true.
            GameSessionConfiguration.stretchImage = false;
            GameSessionConfiguration.playersId = new[] { 3, 1, -1, -1 };
            GameSessionConfiguration.playersPaletteId = new[] { 7, 2, 0, 0 };
            GameSessionConfiguration.playersUseAdvancedControls = new[] { false, true, true, false };
            GameSessionConfiguration.SaveToPlayerPrefs();

            Defaults();
            GameSessionConfiguration.LoadFromPlayerPrefs();
            Assert.Equal(GameMode.Classic, GameSessionConfiguration.gameMode);
            Assert.Equal(10, GameSessionConfiguration.difficulty);
            Assert.Equal(8, GameSessionConfiguration.startingLives);
            Assert.Equal(100, GameSessionConfiguration.startingContinues);
            Assert.True(GameSessionConfiguration.emulateClassicLag);
            Assert.True(GameSessionConfiguration.stretchImage);     // always on
            Assert.Equal(new[] { 3, 1, -1, -1 }, GameSessionConfiguration.playersId);
            Assert.Equal(new[] { 7, 2, 0, 0 }, GameSessionConfiguration.playersPaletteId);
            Assert.Equal(new[] { false, true, true, false }, GameSessionConfiguration.playersUseAdvancedControls);

            // Another minor version is refused before anything is read.
            Defaults();
            // The version is changed only inside try, and finally restores it with the defaults,
            // so later tests always see 1.0.
            Application.version = "0.9";
            try
            {
                GameSessionConfiguration.ApplicationMajorMinor = "0.9";
                GameSessionConfiguration.LoadFromPlayerPrefs();
                // Only Defaults' own values remain, which shows the load stopped before it read
                // any setting.
                Assert.Equal(GameMode.Anniversary, GameSessionConfiguration.gameMode);
                Assert.Equal(4, GameSessionConfiguration.difficulty);
            }
            finally
            {
                Application.version = "1.0";
                GameSessionConfiguration.ApplicationMajorMinor = "1.0";
                Defaults();
            }
        }

        [Theory]
        [InlineData(1, false, false, false, false)]
        [InlineData(2, true, false, false, false)]
        [InlineData(4, true, true, false, false)]
        [InlineData(5, true, true, true, false)]
        [InlineData(6, true, true, true, true)]
        public void Walkthrough_difficulty_unlocks_custom_then_mania_levels(int walkthrough, bool custom, bool mania, bool maniaPlus, bool megaMania)
        {
            Fresh();
            // The walkthrough's difficulty is stored under "Ach_0"; each InlineData row gives the
            // unlocks that value should give.
            PlayerPrefs.SetInt("Ach_0", walkthrough);
            Assert.Equal(custom, AchievementsService.AchievedCustomMode);
            Assert.Equal(mania, AchievementsService.AchievedMania);
            Assert.Equal(maniaPlus, AchievementsService.AchievedSuperMania);
            Assert.Equal(megaMania, AchievementsService.AchievedMegaMania);
            Assert.False(AchievementsService.AchievedNinpoKageBunshinMode);
            // The custom mode adds a third game mode to the two always offered.
            Assert.Equal(custom ? 3 : 2, RomOptionsUIBehaviour.GetAvailableGameModes(true).Length);
            Assert.Equal(mania, System.Array.IndexOf(RomGuide.GetDifficultiesTextDependingOnPlayerPrefs(true), "Mania") >= 0);

            // Setting "Ach_26" to 2 unlocks the Ninpo Kage Bunshin mode, whatever the walkthrough
            // value is.
            PlayerPrefs.SetInt("Ach_26", 2);
            Assert.True(AchievementsService.AchievedNinpoKageBunshinMode);
            Assert.Contains("Ninpo Kage Bunshin", RomOptionsUIBehaviour.GetAvailableGameModes(true));
        }

        // A fresh engine and data folder with the pack, the settings at their defaults and the output kept.
        private void Fresh()
        {
            TestPack.Register();
            Engine.Output = log;
            Defaults();
        }

        // The boot scene's lasting objects, the settings loaded as the intro loads them, then that scene.
        private void Boot(string scene)
        {
            // With a null scene Fresh is skipped, so a pack and settings prepared by the caller
            // are kept.
            if (scene != null)
            {
                Fresh();
            }
            SceneManager.LoadScene(0);
            // One frame lets the boot scene create its lasting objects, such as GlobalInput,
            // before the settings and controls are loaded into them.
            Engine.Frame();
            GameSessionConfiguration.LoadFromPlayerPrefs();
            GlobalInput.Instance.LoadControls();
            if (scene != null)
            {
                SceneManager.LoadScene(scene);
                // Sixty frames let the scene come in before any key is pressed.
                TestPack.Frames(60);
            }
        }

        // The next start: the engine again from the boot scene, past the intro's loading of the settings.
        private void Restart()
        {
            // Engine.Reset drops everything, so the output and the start's scenes must be set up
            // again before the boot scene loads.
            Engine.Reset();
            Engine.Output = log;
            Start.Scenes.RegisterAll();
            SceneManager.LoadScene(0);
            TestPack.Frames(70);
        }

        /// <summary>
        /// The settings every test expects to start from; tests that change a shared static put it
        /// back themselves or rely on this.
        /// </summary>
        private static void Defaults()
        {
            GameSessionConfiguration.gameMode = GameMode.Anniversary;
            GameSessionConfiguration.data = GameModes.GetGameSessionDataForGameMode(GameMode.Anniversary);
            GameSessionConfiguration.difficulty = 4;
            GameSessionConfiguration.startingLives = 4;
            GameSessionConfiguration.startingContinues = 3;
            GameSessionConfiguration.shareLivesOnGameOver = false;
            GameSessionConfiguration.hasFriendlyDamage = false;
            GameSessionConfiguration.useSmoothControls = true;
            GameSessionConfiguration.emulateClassicLag = false;
            GameSessionConfiguration.soundsVolume = 1;
            GameSessionConfiguration.musicVolume = 0.5f;
            GameSessionConfiguration.filter = Filter.None;
            GameSessionConfiguration.useDarkerColors = true;
            GameSessionConfiguration.scanlines = 0;
            GameSessionConfiguration.speedrunMode = SpeedrunService.SpeedrunReferenceMode.None;
            GameSessionConfiguration.visualEnhancements = GameSessionConfiguration.VisualEnhancements.ChargeBlink | GameSessionConfiguration.VisualEnhancements.RecoveryBlink;
            GameSessionConfiguration.levelSelect = 0;
            GameSessionConfiguration.sceneSelect = 0;
            GameSessionConfiguration.recordedInputFilePath = null;
            GameSessionConfiguration.recordedSplitsFilePath = null;
            GameSessionConfiguration.playersId = new[] { TestPack.Player, -1, -1, -1 };
            GameSessionConfiguration.playersPaletteId = new[] { 0, 0, 0, 0 };
            GameSessionConfiguration.playersUseAdvancedControls = new[] { true, true, true, true };
        }

        /// <summary>
        /// One Down from the main menu's top entry, then Enter, then thirty frames for the options
        /// to take keys.
        /// </summary>
        private void OpenOptions()
        {
            Tap(Key.DownArrow);
            Tap(Key.Enter);
            WaitShown("Options");
            TestPack.Frames(30);
        }

        // A press, then time for the menu's short debounce to pass.
        private static void Tap(Key key, int times = 1)
        {
            // Six frames after each press let the menu's debounce pass, so repeated presses each
            // count.
            for (int i = 0; i < times; i++)
            {
                TestPack.Press(key);
                TestPack.Frames(6);
            }
        }

        private static void Click(string name)
        {
            // Buttons hidden without a touch screen are reached through the start's list.
            Start.Scenes.Buttons.Find(button => button != null && button.name == name).onClick.Invoke();
            // Two frames let the click's effects run before the caller checks them.
            TestPack.Frames(2);
        }

        /// <summary>
        /// GameObject.Find returns only active objects, so a hidden screen counts as not shown.
        /// </summary>
        internal static bool Shown(string name) => GameObject.Find(name) != null;

        private void WaitShown(string name)
        {
            // Fails with the name and the log after 400 frames without the object.
            Assert.True(TestPack.RunUntil(() => Shown(name), 400), name + " was not shown\n" + log);
        }

        private static void WriteSplits(string path, params int[] frames)
        {
            // BinaryWriter writes each int as four little-endian bytes, one after another, in the
            // order given.
            using var writer = new BinaryWriter(File.Create(path));
            foreach (int frame in frames)
            {
                writer.Write(frame);
            }
        }

        // Whether a row of the screen's tile text reads so; full-size letters sit every other cell.
        private static bool Shows(GameObject screen, string text)
        {
            foreach (Transform child in screen.transform)
            {
                // Only Tilemap children hold text; other children are skipped.
                Tilemap map = child.GetComponent<Tilemap>();
                if (map == null)
                {
                    continue;
                }
                BoundsInt bounds = map.cellBounds;
                // GetTilesBlock returns the bounds row by row, so cell (x, y) sits at x + width *
                // y.
                TileBase[] tiles = map.GetTilesBlock(bounds);
                for (int y = 0; y < bounds.size.y; y++)
                {
                    // Full-size letters take every other cell, so both the even and the odd
                    // columns are read; in a row 6 wide, y = 1 with start 1 reads cells 7, 9 and
                    // 11.
                    for (int start = 0; start < 2; start++)
                    {
                        var row = new StringBuilder();
                        for (int x = start; x < bounds.size.x; x += 2)
                        {
                            // Each tile is turned into its character by ViewTests.Glyph, so the
                            // text is searched as a string.
                            row.Append(ViewTests.Glyph(tiles[x + bounds.size.x * y]));
                        }
                        if (row.ToString().Contains(text))
                        {
                            return true;
                        }
                    }
                }
            }
            // No row of any Tilemap child reads the text.
            return false;
        }
    }
}
