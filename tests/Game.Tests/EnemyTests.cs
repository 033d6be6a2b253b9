using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sor2NewEra.Gameplay;
using UnityEngine;
using Xunit;

namespace Sor2NewEra.Tests
{
    /// <summary>
    /// Each enemy type of EnemiesMoves.movesControllers fought by Max through GameController frames, with the
    /// test pack registered; then the rules the enemies share.
    /// </summary>
    [Collection("Engine")]
    public class EnemyTests : IDisposable
    {
        // The boss stages change the level, scene and difficulty a game starts at: back to the defaults.
        public void Dispose()
        {
            GameSessionConfiguration.levelSelect = GameSessionConfiguration.sceneSelect = 0;
            GameSessionConfiguration.difficulty = 4;
        }

        // Code id, entrance (the bosses without a plain one come in their own way), the outcomes this
        // deterministic fight does not reach within its frames (reported, not hidden), and the cue health: the
        // ones the player seldom lands a blow on get less.
        public static TheoryData<int, string, int, string, int> EnemyTypes => new TheoryData<int, string, int, string, int>
        {
            { 4, "Galsia", 0, "", 0x10 }, { 5, "Donovan", 0, "", 0x10 }, { 6, "Jack", 0, "", 0x10 }, { 7, "Barbon", 0, "", 0x08 },
            { 8, "Electra", 0, "", 0x10 }, { 9, "Signal", 0, "", 0x08 }, { 10, "Biker", 0, "", 0x10 }, { 11, "Ninja", 0, "", 0x10 },
            { 12, "Bongo", 0, "", 0x10 }, { 13, "Hakuyo", 0, "", 0x10 }, { 15, "Kickboxer", 0, "", 0x10 }, { 16, "Jet (flies in)", 1, "grab", 0x10 },
            { 17, "Zamza", 0, "", 0x10 }, { 18, "Bear", 0, "", 0x10 }, { 19, "Abadede", 0, "", 0x10 }, { 22, "Particle", 0, "", 0x01 },
            { 25, "Shiva", 1, "", 0x10 }, { 26, "Dan", 0, "", 0x10 }, { 27, "Donovan (ninja moves)", 0, "", 0x10 }
        };

        [Theory]
        [MemberData(nameof(EnemyTypes))]
        public void Enemy_enters_approaches_attacks_is_hit_grabbed_thrown_knocked_down_gets_up_and_dies(int codeId, string name, int entrance, string notReached, int health)
        {
            var fight = new Fight(codeId, health, entrance);
            fight.Run(8000);

            Assert.True(fight.Modes.Contains(2), name + " never stood");
            Assert.True(fight.ClosestDistance < fight.FirstDistance, name + " never came closer");
            Assert.True(fight.PlayerHurt || fight.PlayerModes.Overlaps(new[] { 12, 14 }), name + " never attacked");
            Assert.True(fight.Hit, name + " was never hit");
            Assert.True(fight.GotUp, name + " was never knocked down and up again");
            Assert.Equal(!notReached.Contains("grab"), fight.Modes.Overlaps(new[] { 12, 14 }) && fight.Modes.Overlaps(new[] { 16, 18 }));
            Assert.Equal(!notReached.Contains("death"), fight.Died);
        }

        // Code id, entrance, and the object modes of the special phase its stage brings about.
        public static TheoryData<int, int, string, int[]> Bosses => new TheoryData<int, int, string, int[]>
        {
            { 24, 0, "Mr. X: sends Shiva, waits for his death, gets up, starts the boss phase", new[] { 26, 28, 30, 34 } },
            { 25, 0, "Shiva: entrance 0 waits beside Mr. X until sent, then leaps in", new[] { 32, 58 } },
            { 16, 0, "Jet: entrance 0 on level 1 from Difficultest rises from below", new[] { 52 } },
            { 29, 0, "Vehelits: waits for the camera at x -1216", new[] { 24 } },
            { 8, 1, "Electra: entrance 1 waits at the bar until the player comes near", new[] { 22, 24 } }
        };

        [Theory]
        [MemberData(nameof(Bosses))]
        public void Boss_runs_its_special_phase_then_fights_the_player_and_dies(int codeId, int entrance, string name, int[] phase)
        {
            var fight = new Fight(codeId, 0x10, entrance, codeId == 24 ? 25 : -1, (pack, cue) =>
            {
                SceneData scene = pack.Levels[0].Scenes[0];
                if (codeId == 16)
                {
                    // Entrance 0 holds him in his initialisation; on level 1 from Difficultest it becomes the rise.
                    pack.Levels = new[] { pack.Levels[0], pack.Levels[0] };
                    GameSessionConfiguration.levelSelect = 1;
                    GameSessionConfiguration.difficulty = DifficultyMode.Difficultest;
                }
                else if (codeId == 29)
                {
                    // The flying machine hangs at the end of the scroll.
                    cue.position_A_C = new IntVector2Model(1376, 180);
                    scene.scrollXLimit = -1216 - GameModel.HalfScreenExtraWidth;
                }
                else if (codeId != 8)
                {
                    // Mr. X sits at the back of scene 5 with Shiva beside him; his boss phase is scene 6.
                    scene.scrollXLimit = 0;
                    cue.entityId = 24;
                    cue.position_A_C = new IntVector2Model(200, 90);
                    scene.Loadcues.enemies1 = new[] { cue, new CharacterLoadcueData(cue) { entityId = 25, position_A_C = new IntVector2Model(240, 180) } };
                    var empty = new CharacterLoadcueData[0];
                    var bossPhase = new SceneData
                    {
                        MusicName = "M0", WallLimitsData = scene.WallLimitsData, scrollXLimit = scene.scrollXLimit, alternativePalette = "Scene", ScrollableBackground = scene.ScrollableBackground,
                        Loadcues = new SceneLoadcuesData { enemies1 = empty, enemies2 = empty, extraEnemies1 = empty, extraEnemies2 = empty, items = new ItemLoadcueData[0], extraItems = new ItemLoadcueData[0] },
                    };
                    pack.Levels[0].Scenes = new[] { scene, scene, scene, scene, scene, scene, bossPhase };
                    GameSessionConfiguration.sceneSelect = 5;
                }
            });
            fight.Run(12000);

            Assert.True(phase.All(fight.Modes.Contains), name + ": " + string.Join(",", fight.Modes));
            Assert.True(fight.Modes.Contains(2), name + " never stood");
            Assert.True(fight.PlayerHurt, name + " never hurt the player");
            Assert.True(fight.Hit, name + " was never hit");
            Assert.True(fight.Died, name + " never died");
        }

        [Fact]
        public void Cue_health_gives_bars_of_twelve_and_the_health_bar_empties_to_death()
        {
            var fight = new Fight(TestPack.Enemy, 0x25);
            fight.Run(40);
            CharacterModel enemy = fight.Enemy(in fight.Game).characterModel;
            // 0x25: 5 + 2 * 12 = 29, so two bars and 5 points, kept as (5 + 1) * 8.
            Assert.Equal(2, enemy.lives);
            Assert.Equal(48, enemy.health);
            Assert.Equal(48, enemy.MaximumHealth);

            fight = new Fight(TestPack.Enemy, 1);
            fight.Run(3000);
            Assert.True(fight.Died);
            Assert.True(fight.Modes.Contains(6));
        }

        [Fact]
        public void Distance_to_the_player_is_measured_in_whole_pixels_and_picks_the_attack()
        {
            var fight = new Fight(TestPack.Enemy);
            fight.Run(40);
            GameModel game = fight.Game;
            EnemyModel enemy = fight.Enemy(in game);
            enemy.homingTimer = -1;
            var data = new EnemyController.CheckDistanceData();
            Assert.True(new EnemyController().CheckDistanceToPlayers(ref game, ref enemy, ref data, true));
            IntVector2Model player = game.players.player1.characterModel.itemModel.position >> 16, self = enemy.characterModel.itemModel.position >> 16;
            Assert.Equal(Math.Abs(player.x - self.x), data.distance_d2_d3.x);
            Assert.Equal(Math.Abs(player.x - self.x) + Math.Abs(player.y - self.y), data.manhattanDistance_d0);
            Assert.Equal(player.x > self.x, data.isTargetToTheRight_d1_0);

            // Far away the enemy only walks; its attacks (object modes 22 and up) start up close.
            fight.Run(8000);
            Assert.True(fight.AttackDistances.Count > 0);
            Assert.True(fight.AttackDistances.Max() < 60);
        }

        /// <summary>
        /// One enemy of a type against Max, run through GameController frames; a simple player that walks up
        /// to it, punches, jump-kicks fliers, grabs and throws.
        /// </summary>
        private sealed class Fight
        {
            public readonly HashSet<int> Modes = new HashSet<int>(), PlayerModes = new HashSet<int>();
            public readonly List<int> AttackDistances = new List<int>();
            public bool PlayerHurt, Hit, GotUp, Died;
            public int FirstDistance = -1, ClosestDistance = int.MaxValue;
            private readonly GameCycle cycle;
            private InputButtons held;
            private readonly int codeId, foe;
            private int enemyIndex = -1, lastMode, startLives;

            /// <summary>
            /// A foe, if given, is an enemy of the stage the player fights first while it is there.
            /// </summary>
            public Fight(int codeId, int health = 0x20, int introduction = 0, int foe = -1, Action<ContentPack, CharacterLoadcueData> stage = null)
            {
                this.codeId = codeId;
                this.foe = foe;
                ContentPack pack = TestPack.Register();
                Engine.Output = TextWriter.Null;
                var ai = new int[8, 40];
                for (int line = 0; line < 8; line++)
                    for (int column = 0; column < 40; column++)
                        ai[line, column] = column < 5 ? 20 : column == 29 ? 128 : 16;
                foreach (int enemy in new[] { codeId, foe }.Where(id => id >= 0))
                {
                    TestPack.AddEnemy(pack, enemy, 80);
                    pack.entities[enemy].GetLogicData().aiData = ai;
                    // Its moves last long enough for the steps some of them take part-way through, and its
                    // throws carry the player off (without throw data the player slips out of every grab).
                    foreach (AnimationLogicData animation in pack.entities[enemy].GetLogicData().animationsLogic)
                    {
                        animation.duration = 24;
                        animation.throwLogic = new ThrowLogicData { offsets = new[] { new OffsetData { offset = new IntVector2Model(-24, -8) } }, releaseVelocity = new IntVector2Model(2 << 16, -(3 << 16)), releaseDamage = 8 };
                    }
                }
                // Every move of the fighters strikes in front of them (only the attacks check their hitboxes).
                foreach (int fighter in new[] { TestPack.Player, codeId, foe }.Where(id => id >= 0))
                    foreach (AnimationLogicData animation in pack.entities[fighter].GetLogicData().animationsLogic)
                        animation.hitboxes = new[] { new HitboxData { duration = animation.duration, damage = fighter == TestPack.Player ? 8 : 4, hitBox = new IntRect2Model { y = 40, width = 40, height = 60 } } };
                pack.Levels[0].Scenes[0].scrollXLimit = -2000;
                CharacterLoadcueData cue = pack.Levels[0].Scenes[0].Loadcues.enemies1[0];
                cue.entityId = codeId;
                cue.health = health;
                cue.introductionType = introduction;
                GameSessionConfiguration.playersId = new[] { TestPack.Player, -1, -1, -1 };
                GameSessionConfiguration.levelSelect = GameSessionConfiguration.sceneSelect = 0;
                GameSessionConfiguration.difficulty = 4;
                stage?.Invoke(pack, cue);
                GameModel game = default;
                GameSessionBehavior.SetupInitialGameState(ref game);
                cycle = new GameCycle(in game, new GameController(), 600, 600);
            }

            public ref readonly GameModel Game => ref cycle.GameStateReadOnly;

            public void Run(int frames)
            {
                for (int f = 0; f < frames && !Died; f++)
                {
                    ref readonly GameModel g = ref cycle.GameStateReadOnly;
                    ref readonly CharacterModel p = ref g.players.player1.characterModel;
                    EnemyModel e = Enemy(in g);
                    if (g.sceneState == SceneState.InGame && e.IsActive)
                    {
                        int objectMode = e.characterModel.itemModel.subItemModel.objectMode;
                        int distance = Math.Abs((e.characterModel.itemModel.position.x - p.itemModel.position.x) >> 16) + Math.Abs((e.characterModel.itemModel.position.y - p.itemModel.position.y) >> 16);
                        if (FirstDistance < 0)
                            FirstDistance = distance;
                        ClosestDistance = Math.Min(ClosestDistance, distance);
                        if (objectMode >= 22 && lastMode == 2 && codeId == TestPack.Enemy)
                            AttackDistances.Add(distance);
                        GotUp |= objectMode == 2 && Modes.Contains(10);
                        Hit |= e.characterModel.health < e.characterModel.MaximumHealth || e.characterModel.lives < startLives;
                        startLives = Math.Max(startLives, e.characterModel.lives);
                        Modes.Add(objectMode);
                        PlayerModes.Add(p.itemModel.subItemModel.objectMode);
                    }
                    lastMode = e.characterModel.itemModel.subItemModel.objectMode;
                    EnemyModel first = foe >= 0 ? Enemy(in g, foe) : default;
                    Press(Decide(f, in p, in (first.IsActive ? ref first : ref e).characterModel, g.cameraPosition.x));
                    int health = p.health;
                    cycle.UpdateFrame();
                    PlayerHurt |= cycle.GameStateReadOnly.players.player1.characterModel.health < health;
                    Died |= Modes.Count > 0 && !Enemy(in cycle.GameStateReadOnly).IsActive;
                }
            }

            /// <summary>
            /// The enemy of the cue, in whichever slot it was given (or an active one of another code id).
            /// </summary>
            public EnemyModel Enemy(in GameModel game, int code = -1)
            {
                GameModel copy = game;
                EnemyModel found = default;
                int index = code < 0 ? enemyIndex : -1, codeId = code < 0 ? this.codeId : code;
                copy.enemies.Iterate(ref copy, (ref GameModel g, ref EnemyModel enemy) =>
                {
                    SubItemModel subItem = enemy.characterModel.itemModel.subItemModel;
                    if (index >= 0 ? subItem.objectIndex != index : !enemy.IsActive || subItem.CodeId != codeId)
                        return true;
                    found = enemy;
                    return false;
                }, true);
                if (found.IsActive && code < 0)
                    enemyIndex = found.characterModel.itemModel.subItemModel.objectIndex;
                return found;
            }

            private InputButtons Decide(int frame, in CharacterModel player, in CharacterModel enemy, int cameraX)
            {
                InputButtons buttons = 0;
                int dx = (enemy.itemModel.position.x >> 16) - (player.itemModel.position.x >> 16);
                int dy = (enemy.itemModel.position.y >> 16) - (player.itemModel.position.y >> 16);
                InputButtons toward = dx > 0 ? InputButtons.Right : InputButtons.Left;
                bool punching = frame / 400 % 2 == 0;
                // The Biker retreats, and a respawn knocks enemies, off the left edge of the screen, where the
                // player cannot follow: from that edge he punches at them instead.
                bool atEdge = dx < 0 && (player.itemModel.position.x >> 16) + cameraX <= 16 - GameModel.HalfScreenExtraWidth;
                if (player.itemModel.status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed))
                    return 0;
                if (player.itemModel.status1.HasFlag(ObjectStatus1.b5_IsGrabbing))
                    return frame % 30 < 20 ? 0 : toward | (frame % 2 == 0 ? InputButtons.B : 0);
                if (dy > 2) buttons |= InputButtons.Down;
                if (dy < -2) buttons |= InputButtons.Up;
                if (Math.Abs(dx) > (punching ? 24 : 4) && !(punching && atEdge)) buttons |= toward;
                // A flier is met with a jump kick.
                else if (enemy.itemModel.velocity3.y < -(16 << 16) && Math.Abs(dx) < 48)
                    buttons |= frame % 16 == 0 ? InputButtons.C : frame % 16 == 6 ? InputButtons.B : 0;
                else if (punching && frame % 8 == 0) buttons |= InputButtons.B;
                return buttons;
            }

            private void Press(InputButtons buttons)
            {
                cycle.InputBuffer.AddPlayerInput(0, cycle.CurrentFrame, GameplayTests.Input(held, buttons));
                held = buttons;
            }
        }
    }
}
