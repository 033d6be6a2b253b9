/*
 * Plays a one-player game of Max against Galsia in two ways. Some tests run the live session in
 * the game scene and drive it with simulated key presses. The rest use the nested Sim, which steps
 * a GameCycle directly and feeds it player 1's input events built by Input. Sim sets the static
 * GameSessionConfiguration fields before it builds the initial state, and Dispose puts difficulty
 * and starting lives back after each test. Edits to the state go through Sim.Edit, which writes a
 * changed copy back at the current frame, so the next UpdateFrame runs from it.
 */
using System.IO;
using Sor2NewEra.Gameplay;
using Sor2NewEra.RomExtract;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;

namespace Sor2NewEra.Tests
{
    /// <summary>
    /// A one-player game of Max against Galsia. The session's own jobs (pause, save and load state, replay) run in
    /// the start's game scene under keys; the rest steps the simulation a frame at a time, with input events.
    /// </summary>
    public class GameplayTests : System.IDisposable
    {
        /// <summary>
        /// Can be null until the game scene has made its session, so StartGame's wait checks it
        /// before reading Game.
        /// </summary>
        private static GameSessionBehavior Session => GameSessionBehavior.Instance;

        /// <summary>
        /// A reference into the session's live state, not a snapshot: a lambda that reads Game
        /// again after later frames sees the new values.
        /// </summary>
        private static ref readonly GameModel Game => ref Session.GameStateReadonly;

        /// <summary>
        /// Max is always the character in player 1's slot, the only player Sim and the tests set.
        /// </summary>
        private static CharacterModel Max(in GameModel game) => game.players.player1.characterModel;

        /// <summary>
        /// Galsia, in whichever enemy slot her loadcue gave her (default while she is not there).
        /// </summary>
        private static CharacterModel Galsia(in GameModel game)
        {
            // Stays default if the callback never runs, which gives the zeroed model the summary
            // describes.
            CharacterModel galsia = default;
            game.ObserveCharacter(GalsiaId(game), (in GameModel g, in CharacterModel character) => galsia = character);
            return galsia;
        }

        private static int GalsiaId(GameModel game)
        {
            int id = -1;
            // Each active enemy of the pack's enemy type overwrites id, so with several matches
            // the last one seen wins; -1 remains when none is active.
            game.enemies.Observe(in game, (in GameModel g, in ItemModel enemy) =>
            {
                if (enemy.IsActive && enemy.subItemModel.entityType == TestPack.Enemy)
                {
                    id = enemy.subItemModel.objectIndex;
                }
            });
            return id;
        }

        /// <summary>
        /// The id is looked up in the state before the edit, so the edit reaches whichever slot
        /// Galsia has at that moment.
        /// </summary>
        private static void EditGalsia(ref GameModel game, GameModel.ActionOnCharacter edit) => game.ActOnCharacter(GalsiaId(game), edit);

        /// <summary>
        /// The start's game scene, run until the game is in play; the session's file paths are fixed on first use,
        /// so their folder is made again.
        /// </summary>
        internal static void StartGame(SpeedrunService.SpeedrunReferenceMode speedrunMode = SpeedrunService.SpeedrunReferenceMode.None)
        {
            TestPack.Register();
            // Makes sure the folder of the replay's record path exists before the session starts.
            Directory.CreateDirectory(Path.GetDirectoryName(ReplayService.RecordFilePath));
            TestPack.StartGame(0);
            GameSessionConfiguration.speedrunMode = speedrunMode;
            // Waits up to 900 frames. Session is checked for null first, because Game dereferences
            // it.
            Assert.True(TestPack.RunUntil(() => Session != null && Session.IsGameRunning && Game.sceneState == SceneState.InGame, 900));
        }

        [Fact]
        public void Start_pauses_and_resumes_the_game()
        {
            StartGame();
            // Enter is held for one frame, and that one press pauses the game.
            TestPack.Press(Key.Enter, 1);
            Assert.True(Session.IsGamePaused);
            int frame = Session.CurrentFrame;
            TestPack.Frames(30);
            // While paused, 30 rendered frames leave the session's frame counter unchanged.
            Assert.Equal(frame, Session.CurrentFrame);

            TestPack.Press(Key.Enter, 1);
            Assert.False(Session.IsGamePaused);
            TestPack.Frames(30);
            // After resuming, at least 26 of the next 30 frames must advance the game.
            Assert.True(Session.CurrentFrame > frame + 25);
        }

        [Fact]
        public void F5_saves_the_state_to_SavedState_nes_and_F8_loads_it_back()
        {
            StartGame();
            // The session fixes its save state's path on first use, as the replay's, but maybe in another test's folder.
            string file = (string)typeof(GameSessionBehavior).GetField("SaveStateFileName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // With the old file deleted, File.Exists below can only pass if this F5 press wrote
            // it.
            File.Delete(file);
            Keyboard.current.SetKey(Key.F5, true);
            TestPack.Frames(1);
            // timeLimit is read after the frame with F5 held, as the value closest to the saved
            // one.
            int savedTime = Game.timeLimit;
            Keyboard.current.SetKey(Key.F5, false);
            Assert.True(File.Exists(file));

            // Past the next second, so the HUD's clock shows a later time than the saved one.
            Assert.True(TestPack.RunUntil(() => (Game.timeLimit + 99) / 100 < (savedTime + 99) / 100, 120));
            TestPack.Frames(2);
            Keyboard.current.SetKey(Key.F8, true);
            TestPack.Frames(1);
            Assert.True(GameSessionConfiguration.UsedSaveStates);
            // Allows up to two frames between the saved moment and this read after the load.
            Assert.InRange(Game.timeLimit, savedTime - 2, savedTime);
            Keyboard.current.SetKey(Key.F8, false);
            // The HUD is rebuilt from the loaded state: its clock shows the saved seconds again.
            TestPack.Frames(1);
            // The ones digit of these seconds is compared with the clock tilemap's cell (20, 25),
            // using ViewTests' helpers.
            int seconds = (Game.timeLimit + 99) / 100;
            var clock = RomHudBehaviour.Instance.transform.GetChild(0).GetComponent<UnityEngine.Tilemaps.Tilemap>();
            Assert.Equal(ViewTests.BigDigit(seconds % 10), ViewTests.Tile(clock, 20, 25));
        }

        [Fact]
        public void The_session_records_its_input_to_Replay_ner_and_a_replay_plays_it_back()
        {
            StartGame();
            // Walks right for 40 frames, then stands for 20, so Max's x differs from where he
            // started.
            Keyboard.current.SetKey(Key.RightArrow, true);
            TestPack.Frames(40);
            Keyboard.current.SetKey(Key.RightArrow, false);
            TestPack.Frames(20);
            int frame = Session.CurrentFrame;
            int x = Max(Game).itemModel.position.x;
            // The recording is checked only after the game scene has been left and one frame has
            // run.
            SceneManager.LoadScene("MainMenu");
            TestPack.Frames(1);
            Assert.True(new FileInfo(ReplayService.RecordFilePath).Length > 0);

            // A copy is played back, not the record file the session writes to.
            string replay = Path.ChangeExtension(ReplayService.RecordFilePath, ".test.ner");
            File.Copy(ReplayService.RecordFilePath, replay, true);
            GameSessionConfiguration.recordedInputFilePath = replay;
            try
            {
                SceneManager.LoadScene("GameScene");
                // Waits until the replayed session reaches the recorded frame. The same x then
                // shows that the recorded input reproduced the run.
                Assert.True(TestPack.RunUntil(() => Session != null && Session.IsInitialized && Session.CurrentFrame >= frame, 1200));
                Assert.Equal(x, Max(Game).itemModel.position.x);
            }
            finally
            {
                // Cleared even if an assert fails, so later sessions record instead of replaying.
                GameSessionConfiguration.recordedInputFilePath = null;
            }
        }

        [Fact]
        public void Entrance_places_max_spawns_galsia_from_her_loadcue_and_she_acts_while_the_clock_runs()
        {
            var sim = new Sim();
            // After one frame the scene is still in its entrance, yet Galsia is already spawned
            // from her loadcue.
            sim.Step(1);
            Assert.Equal(SceneState.EnterSceneTransition, sim.Game.sceneState);
            Assert.Equal(TestPack.Enemy, Galsia(sim.Game).itemModel.subItemModel.entityType);
            // The cue's 0x14 is 4 points and one spare bar of 12: a life of 12 in reserve and (4 + 1) * 8 health.
            Assert.Equal(1, Galsia(sim.Game).lives);
            Assert.Equal(40, Galsia(sim.Game).health);

            sim.ToInGame();
            Assert.Equal(ObjectModes.Standing, Max(sim.Game).itemModel.subItemModel.objectMode);
            int time = sim.Game.timeLimit;
            IntVector2Model galsiaAt = Galsia(sim.Game).itemModel.position;
            sim.Step(120);
            // The clock drops by one per frame: 120 frames take exactly 120 off.
            Assert.Equal(time - 120, sim.Game.timeLimit);
            Assert.NotEqual(galsiaAt, Galsia(sim.Game).itemModel.position);
        }

        [Fact]
        public void Max_walks_and_punches_under_input_and_a_hit_takes_the_hitbox_damage_and_adds_its_score()
        {
            var sim = new Sim();
            sim.ToInGame();
            // Positions keep whole pixels above bit 16, as the shift shows: this puts Galsia at
            // pixel x 300.
            sim.Edit((ref GameModel game) => EditGalsia(ref game, (ref GameModel g, ref CharacterModel galsia) => galsia.itemModel.position.x = 300 << 16));
            int x = Max(sim.Game).itemModel.position.x;
            sim.Hold(InputButtons.Right, 20);
            Assert.True(Max(sim.Game).itemModel.position.x > x);

            // Galsia stands just in front of Max, on his line, and a punch lands.
            sim.Edit((ref GameModel game) =>
            {
                // A copy taken before the facing change. Only its two positions are read, so its
                // stale facing does not matter.
                ItemModel max = game.players.player1.characterModel.itemModel;
                game.players.player1.characterModel.itemModel.subItemModel.IsFacingRight = true;
                EditGalsia(ref game, (ref GameModel g, ref CharacterModel galsia) =>
                {
                    // Both the world and the screen positions are moved 24 pixels to Max's right,
                    // so the two stay consistent.
                    galsia.itemModel.position = max.position + new IntVector2Model(24 << 16, 0);
                    galsia.itemModel.subItemModel.screenPosition = max.subItemModel.screenPosition + new IntVector2Model(24 << 16, 0);
                });
            });
            int health = Galsia(sim.Game).health;
            // B is let go for two frames between presses. Input sends Pressed only on a change, so
            // holding B would start no new punch. The loop gives up after 30 tries.
            for (int i = 0; i < 30 && Galsia(sim.Game).health == health; i++)
            {
                sim.Hold(InputButtons.B, 2);
                sim.Hold(InputButtons.None, 2);
            }
            Assert.Equal(health - 8, Galsia(sim.Game).health);
            // For 8 damage the rank index is (8 & 0x3C) >> 2 = 2, so the score equals
            // ScoreRanks[2].
            Assert.Equal(RomGuide.ScoreRanks[(8 & 0x3C) >> 2], Max(sim.Game).score);
        }

        [Fact]
        public void Losing_the_last_life_offers_a_continue_and_choosing_game_over_ends_the_game()
        {
            var sim = new Sim(lives: 0);
            sim.ToInGame();
            sim.Edit((ref GameModel game) =>
            {
                ref CharacterModel max = ref game.players.player1.characterModel;
                // Damage equal to his full health, flagged as a hit, is taken on the next frame
                // and kills Max with no lives left.
                max.damageTaken = max.health;
                max.itemModel.status1 |= ObjectStatus1.b2_IsBeingHit;
            });
            Assert.True(sim.StepUntil(g => Max(g).itemModel.subItemModel.objectMode == ObjectMode.SELECTCONTINUEOROVER, 600));
            // Losing with 0 lives leaves -1 and takes one continue.
            Assert.Equal(-1, Max(sim.Game).lives);
            Assert.Equal(GameSessionConfiguration.startingContinues - 1, Max(sim.Game).continues);

            // Each Hold runs one frame: Down moves the choice to game over, and Start confirms it.
            sim.Hold(InputButtons.Down, 1);
            sim.Hold(InputButtons.Start, 1);
            Assert.Equal(ObjectMode.EMPTY, Max(sim.Game).itemModel.subItemModel.objectMode);
            Assert.True(RespawnMoveController.IsGameOver(sim.Game));
        }

        [Fact]
        public void Choosing_continue_goes_to_character_select_and_max_respawns_with_the_starting_lives_and_the_game_goes_on()
        {
            int gameOvers = 0;
            System.Action<int> onGameOver = skipFrames => gameOvers++;
            // Counts game-over HUD effects. The Sim below gets an effects buffer, and the count
            // must stay 0 when the player continues.
            HudGameOverEffect.OnPlayEvent += onGameOver;
            try
            {
                var sim = new Sim(effects: new ViewEffectsBuffer());
                sim.ToInGame();
                sim.Edit((ref GameModel game) =>
                {
                    ref CharacterModel max = ref game.players.player1.characterModel;
                    // Sim starts him with two lives, so they are cleared here to make this the
                    // last one.
                    max.lives = 0;
                    max.damageTaken = max.health;
                    max.itemModel.status1 |= ObjectStatus1.b2_IsBeingHit;
                });
                Assert.True(sim.StepUntil(g => Max(g).itemModel.subItemModel.objectMode == ObjectMode.SELECTCONTINUEOROVER, 600));

                // Start on the first choice picks continue.
                sim.Hold(InputButtons.Start, 1);
                Assert.Equal(ObjectMode.SELECTCHARACTERTOCONTINUE, Max(sim.Game).itemModel.subItemModel.objectMode);
                // Start is let go for a frame so that the next Start is a fresh press, which
                // confirms the character.
                sim.Hold(InputButtons.None, 1);
                sim.Hold(InputButtons.Start, 1);
                // Sim's default makes startingLives 2.
                Assert.Equal(GameSessionConfiguration.startingLives, Max(sim.Game).lives);
                Assert.Equal(GameSessionConfiguration.startingContinues - 1, Max(sim.Game).continues);
                Assert.True(sim.StepUntil(g => Max(g).itemModel.subItemModel.objectMode == ObjectModes.Standing, 300));
                Assert.False(RespawnMoveController.IsGameOver(sim.Game));
                Assert.Equal(0, gameOvers);
            }
            finally
            {
                // The event is static, so the handler is removed even when an assert fails.
                HudGameOverEffect.OnPlayEvent -= onGameOver;
            }
        }

        [Fact]
        public void With_galsia_gone_the_scene_advances_to_the_next_one_and_its_loadcue_spawns()
        {
            var sim = new Sim();
            // The shared pack is changed: the first scene is listed twice, so clearing it leads to
            // a scene 1 with the same loadcue.
            ContentPack pack = ContentPacks.Original;
            SceneData first = pack.Levels[0].Scenes[0];
            pack.Levels[0].Scenes = new[] { first, first };
            sim.ToInGame();
            // Marking Galsia unused empties the scene of enemies.
            sim.Edit((ref GameModel game) => EditGalsia(ref game, (ref GameModel g, ref CharacterModel galsia) => galsia.itemModel.subItemModel.objectMode = ObjectMode.Unused));
            // A low clock shows that the next scene's clock is fresh, not carried over.
            sim.Edit((ref GameModel game) => game.timeLimit = 5000);
            Assert.True(sim.StepUntil(g => g.sceneId == 1, 60));
            // The new scene's clock is 9900, or 9899 if one frame has already counted down.
            Assert.InRange(sim.Game.timeLimit, 9899, 9900);
            Assert.True(sim.StepUntil(g => GalsiaId(g) >= 0, 10));
        }

        // ---- Rules ----

        [Fact]
        public void An_enemy_with_lives_left_spends_one_and_carries_the_excess_damage_into_full_health()
        {
            var sim = new Sim();
            sim.ToInGame();
            sim.Edit((ref GameModel game) => EditGalsia(ref game, (ref GameModel g, ref CharacterModel galsia) =>
            {
                galsia.lives = 1;
                galsia.health = 5;
                // 8 damage against 5 health leaves 3 over. With a life to spend, that excess comes
                // off a full 104, which leaves 101.
                galsia.damageTaken = 8;
                galsia.itemModel.status1 |= ObjectStatus1.b2_IsBeingHit;
            }));
            sim.Step(1);
            Assert.Equal(0, Galsia(sim.Game).lives);
            Assert.Equal(104 - 3, Galsia(sim.Game).health);
        }

        [Fact]
        public void A_score_crossing_a_lives_threshold_gives_one_life_per_threshold()
        {
            var sim = new Sim();
            sim.ToInGame();
            // A local copy: AddScore works on it alone, outside the simulation.
            CharacterModel max = Max(sim.Game);
            int lives = max.lives;
            // The first call lands exactly on ScoreForLives[0], so reaching a threshold counts as
            // crossing it.
            max.score = RomGuide.ScoreForLives[0] - 10;
            CharacterController.AddScore(sim.Cycle, ref max, 10);
            Assert.Equal(lives + 1, max.lives);
            // This takes the score to ScoreForLives[1] - 1, one short, so no life is given.
            CharacterController.AddScore(sim.Cycle, ref max, RomGuide.ScoreForLives[1] - RomGuide.ScoreForLives[0] - 1);
            Assert.Equal(lives + 1, max.lives);
            // The score ends exactly at ScoreForLives[2], past both [1] and [2], which gives two
            // more lives, three in all.
            CharacterController.AddScore(sim.Cycle, ref max, RomGuide.ScoreForLives[2] - RomGuide.ScoreForLives[1] + 1);
            Assert.Equal(lives + 3, max.lives);
        }

        [Fact]
        public void A_lost_life_with_lives_left_respawns_max_with_full_health_and_a_fresh_clock_and_knocks_the_enemies_down()
        {
            var sim = new Sim(lives: 2);
            sim.ToInGame();
            sim.Edit((ref GameModel game) =>
            {
                ref CharacterModel max = ref game.players.player1.characterModel;
                max.health = 4;
                // 10 damage against 4 health is more than enough to kill.
                max.damageTaken = 10;
                max.itemModel.status1 |= ObjectStatus1.b2_IsBeingHit;
            });
            sim.Step(1);
            Assert.Equal((int)SuleObjectMode.b06_BeingDeadMode, Max(sim.Game).itemModel.subItemModel.objectMode);
            Assert.True(sim.StepUntil(g => Max(g).lives == 1, 600));
            // He comes back with full health of 104 and 120 frames of invincibility.
            Assert.Equal(104, Max(sim.Game).health);
            Assert.Equal(120, Max(sim.Game).itemModel.invincibilityTimer);
            Assert.InRange(sim.Game.timeLimit, 9899, 9900);
            // The enemies on screen are knocked down and get up with their health.
            int health = Galsia(sim.Game).health;
            // Galsia is read first, while she is down, and her health must be the same once she is
            // standing.
            Assert.Equal((int)SuleObjectMode.b0A_Flying, Galsia(sim.Game).itemModel.subItemModel.objectMode);
            Assert.True(sim.StepUntil(g => Galsia(g).itemModel.subItemModel.objectMode == ObjectModes.Standing, 600));
            Assert.True(Galsia(sim.Game).itemModel.IsActive);
            Assert.Equal(health, Galsia(sim.Game).health);
        }

        [Fact]
        public void Time_over_when_the_clock_reaches_zero_kills_max()
        {
            var sim = new Sim(lives: 2);
            sim.ToInGame();
            sim.Edit((ref GameModel game) => game.timeLimit = 2);
            sim.Step(1);
            // One frame takes the clock from 2 to 1, and Max is still standing.
            Assert.Equal(1, sim.Game.timeLimit);
            Assert.Equal(ObjectModes.Standing, Max(sim.Game).itemModel.subItemModel.objectMode);
            sim.Step(1);
            // The frame that brings the clock to zero sets his health to 0 and puts him in the
            // dead mode.
            Assert.Equal(0, Max(sim.Game).health);
            Assert.Equal((int)SuleObjectMode.b06_BeingDeadMode, Max(sim.Game).itemModel.subItemModel.objectMode);
        }

        [Theory]
        [InlineData(4, 3, false)]
        [InlineData(6, 3, true)]
        public void A_loadcue_spawns_only_from_twice_its_minimum_difficulty(int difficulty, int minimumDifficulty, bool spawns)
        {
            var sim = new Sim(difficulty: difficulty);
            // Set after the Sim, whose constructor registers the pack, and before the first frame
            // reads the cue: 4 < 2 × 3 does not spawn, 6 does.
            ContentPacks.Original.Levels[0].Scenes[0].Loadcues.enemies1[0].minimumDifficulty = minimumDifficulty;
            sim.Step(1);
            Assert.Equal(spawns, (GalsiaId(sim.Game) >= 0));
            // The cue index moves past the cue either way, so a skipped cue is not tried again.
            Assert.Equal(1, sim.Game.spawnEnemyIndex1);
        }

        // The settings the simulation tests change go back to their defaults.
        public void Dispose()
        {
            // xUnit disposes a test class instance after each test, and Sim changes these two
            // static settings.
            GameSessionConfiguration.difficulty = 4;
            GameSessionConfiguration.startingLives = 4;
        }

        /// <summary>
        /// Takes the state by reference, so Edit's copy carries the change back.
        /// </summary>
        public delegate void GameEdit(ref GameModel game);

        /// <summary>
        /// Player 1's input event for holding these buttons after those held before: each pressed, let go or unchanged.
        /// </summary>
        internal static InputEvent Input(InputButtons held, InputButtons buttons)
        {
            // For example, with Right held before and Right plus B now, right is Unchanged, b is
            // Pressed, and the rest are Unchanged. Going from B to None gives b Released.
            return new InputEvent
            {
                up = State(InputButtons.Up), down = State(InputButtons.Down), left = State(InputButtons.Left), right = State(InputButtons.Right),
                a = State(InputButtons.A), b = State(InputButtons.B), c = State(InputButtons.C), start = State(InputButtons.Start),
            };

            InputEventState State(InputButtons button) =>
                buttons.HasFlag(button) == held.HasFlag(button) ? InputEventState.Unchanged
                : buttons.HasFlag(button) ? InputEventState.Pressed : InputEventState.Released;
        }

        /// <summary>
        /// The simulation run a frame at a time: the initial state, a game cycle, input events of player 1.
        /// </summary>
        private sealed class Sim
        {
            public readonly GameCycle Cycle;
            /// <summary>
            /// The buttons sent last, which Input compares against to decide the press and release
            /// events.
            /// </summary>
            private InputButtons held;

            /// <summary>
            /// Every static setting the simulation reads is set here, so one test's choices, like
            /// the pack's registration, come before the initial state is built.
            /// </summary>
            public Sim(int difficulty = 4, int lives = 2, ViewEffectsBuffer effects = null)
            {
                TestPack.Register();
                GameSessionConfiguration.gameMode = GameMode.Anniversary;
                GameSessionConfiguration.data = GameModes.GetGameSessionDataForGameMode(GameMode.Anniversary);
                GameSessionConfiguration.playersPackHash = new[] { 0, 0, 0, 0 };
                GameSessionConfiguration.playersId = new[] { TestPack.Player, -1, -1, -1 };
                GameSessionConfiguration.playersPaletteId = new[] { 0, 0, 0, 0 };
                GameSessionConfiguration.difficulty = difficulty;
                GameSessionConfiguration.startingLives = lives;
                GameSessionConfiguration.startingContinues = 3;
                GameSessionConfiguration.levelSelect = 0;
                GameSessionConfiguration.sceneSelect = 0;
                GameSessionConfiguration.recordedInputFilePath = null;
                GameModel game = default;
                // The initial state is built from those settings into a zeroed model, and the
                // cycle starts from it.
                GameSessionBehavior.SetupInitialGameState(ref game);
                Cycle = new GameCycle(in game, new GameController(), 600, 600, effects);
            }

            public ref readonly GameModel Game => ref Cycle.GameStateReadOnly;

            public void Step(int frames)
            {
                for (int i = 0; i < frames; i++)
                {
                    Cycle.UpdateFrame();
                }
            }

            public bool StepUntil(System.Func<GameModel, bool> condition, int maxFrames)
            {
                // The condition is checked before each frame, and once more after the loop, so a
                // state that already holds runs no frames.
                for (int i = 0; i < maxFrames && !condition(Game); i++)
                {
                    Cycle.UpdateFrame();
                }
                return condition(Game);
            }

            public void ToInGame() => Assert.True(StepUntil(g => g.sceneState == SceneState.InGame, 900));

            /// <summary>
            /// Holds these buttons (letting go of the others) for some frames.
            /// </summary>
            public void Hold(InputButtons buttons, int frames)
            {
                // The event is queued at the current frame, then held is updated for the next
                // comparison before the frames run.
                Cycle.InputBuffer.AddPlayerInput(0, Cycle.CurrentFrame, Input(held, buttons));
                held = buttons;
                Step(frames);
            }

            /// <summary>
            /// Changes the present state, as a loaded state would.
            /// </summary>
            public void Edit(GameEdit edit)
            {
                GameModel game = Game;
                edit(ref game);
                // Replaces the state at the current frame, so the next UpdateFrame continues from
                // the edited copy.
                Cycle.SetState(Cycle.CurrentFrame, in game);
            }
        }
    }
}
