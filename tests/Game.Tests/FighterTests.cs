using System;
using System.Collections.Generic;
using System.IO;
using Sor2NewEra.Gameplay;
using UnityEngine;
using Xunit;
using B = Sor2NewEra.Gameplay.InputButtons;

namespace Sor2NewEra.Tests
{
    /// <summary>
    /// The four fighters' moves (0 Max, 1 Axel, 2 Blaze, 3 Skate) under the player's keys, through GameController
    /// frames against one Galsia.
    /// </summary>
    [Collection("Engine")]
    public class FighterTests
    {
        public static TheoryData<int> Fighters => new TheoryData<int> { 0, 1, 2, 3 };

        [Theory, MemberData(nameof(Fighters))]
        public void Walks_and_runs(int fighter)
        {
            var fight = new Fight(fighter);
            int x = fight.X;
            fight.Hold(B.Right, 10);
            Assert.Equal((int)AnimationId.i2_Walk, fight.Animation);
            int walked = fight.X - x;
            Assert.InRange(walked, 8, 16);
            x = fight.X;
            fight.Hold(0, 5);
            Assert.Equal(x, fight.X);
            Assert.Equal((int)AnimationId.i0_Standing, fight.Animation);

            // A double tap arms the run: Skate dashes at 3.25 pixels a frame, the others keep walking (it arms the blitz).
            fight.Hold(B.Right);
            fight.Hold(0, 2);
            x = fight.X;
            fight.Hold(B.Right, 10);
            Assert.True(fight.Player.itemModel.status5.HasFlag(ObjectStatus5.b4_DoubleForwardTap));
            Assert.Equal(fighter == 3, fight.X - x > 30);
        }

        [Theory, MemberData(nameof(Fighters))]
        public void Attack_combo_advances_on_hits_and_ends_with_a_knockdown(int fighter)
        {
            var fight = new Fight(fighter);
            fight.Approach(24);
            var counts = new List<int>();
            int health = fight.Enemy.health;
            for (int punch = 0; punch < 4; punch++)
            {
                fight.Hold(B.B);
                Assert.Equal(ObjectModes.Attack, fight.Mode);
                Assert.True(fight.RunUntil(() => fight.Mode == ObjectModes.Standing, 30));
                counts.Add(fight.Player.comboCount);
            }
            Assert.Equal(new[] { 2, 4, 6, 0 }, counts);
            Assert.True(fight.Enemy.health < health);
            Assert.True(fight.RunUntil(() => fight.Enemy.itemModel.subItemModel.objectMode == SuleObjectMode.b0A_Flying, 5) || fight.Seen(SuleObjectMode.b0A_Flying));
        }

        [Theory, MemberData(nameof(Fighters))]
        public void Jumps_and_jump_attacks(int fighter)
        {
            var fight = new Fight(fighter);
            fight.Hold(B.C);
            Assert.Equal(ObjectModes.Jump, fight.Mode);
            Assert.True(fight.RunUntil(() => fight.Player.itemModel.velocity3.y < 0, 10));
            Assert.True(fight.RunUntil(() => fight.Mode == ObjectModes.Standing, 80));
            Assert.Equal(0, fight.Player.itemModel.velocity3.y);

            fight.Hold(B.C);
            fight.Hold(0, 8);
            fight.Hold(B.B);
            Assert.True(fight.Player.itemModel.status5.HasFlag(ObjectStatus5.b1_IsJumpAttacking));
            Assert.Equal((int)AnimationId.i34_StaticJumpAttack, fight.Animation);
            Assert.True(fight.RunUntil(() => fight.Player.itemModel.status5.HasFlag(ObjectStatus5.b2_MoveEnded), 80));
            Assert.Equal((int)AnimationId.i1E_LandFromJump, fight.Animation);
            Assert.True(fight.RunUntil(() => fight.Mode == ObjectModes.Standing, 30));
        }

        [Theory, MemberData(nameof(Fighters))]
        public void Is_hit_then_knocked_down_and_gets_up(int fighter)
        {
            var fight = new Fight(fighter);
            HitboxData[] strikes = fight.Strike(TestPack.Enemy, 0, 34, false);
            Assert.True(fight.RunUntil(() => fight.Mode == SuleObjectMode.b04_BeingHitDown, 600));
            Assert.True(fight.Player.health < 104);
            Assert.True(fight.RunUntil(() => fight.Mode == ObjectModes.Standing, 60));
            foreach (HitboxData strike in strikes)
                strike.knockDown = true;
            Assert.True(fight.RunUntil(() => fight.Mode == SuleObjectMode.b0A_Flying, 600));
            foreach (HitboxData strike in strikes)
                strike.damage = 0;
            Assert.True(fight.RunUntil(() => fight.Animation == (int)AnimationId.i18_StandUp, 300));
            Assert.True(fight.RunUntil(() => fight.Mode == ObjectModes.Standing, 60));
        }

        [Theory, MemberData(nameof(Fighters))]
        public void Grabs_and_grab_attacks(int fighter)
        {
            var fight = new Fight(fighter);
            fight.Approach(0);
            Assert.True(fight.RunUntil(() => fight.Mode == SuleObjectMode.b1A_StaticGrabPerformFront, 60, fight.Toward));
            Assert.True(fight.Player.itemModel.status1.HasFlag(ObjectStatus1.b5_IsGrabbing));
            fight.Hold(0);
            int health = fight.Enemy.health;
            // B alone: the grab attack, Max's alternative one, or Blaze's slam.
            fight.Hold(B.B);
            Assert.Contains(fight.Mode, new[] { 22, 30, 42 });
            Assert.True(fight.RunUntil(() => fight.Enemy.health < health, 60));
            // The grab ends with the enemy let go (Blaze's slam and the throws need the pack's throw offsets); Skate's B is
            // a knee of the grab combo, back to the hold until the third hit.
            for (int hit = 0; hit < 2 && !fight.RunUntil(() => !fight.Player.itemModel.status1.HasFlag(ObjectStatus1.b5_IsGrabbing), 100); hit++)
                fight.Hold(B.B);
            Assert.True(fight.RunUntil(() => !fight.Player.itemModel.status1.HasFlag(ObjectStatus1.b5_IsGrabbing), 100));
        }

        [Theory, MemberData(nameof(Fighters))]
        public void Throws(int fighter)
        {
            var fight = new Fight(fighter);
            fight.Approach(0);
            Assert.True(fight.RunUntil(() => fight.Mode == SuleObjectMode.b1A_StaticGrabPerformFront, 60, fight.Toward));
            fight.Hold(0);
            int health = fight.Enemy.health;
            // Toward the held enemy and B throws; Skate's toward and B is a knee, he throws from the vault (C, then B).
            if (fighter == 3)
            {
                fight.Hold(B.C);
                Assert.True(fight.RunUntil(() => fight.Mode == ObjectModes.AtomicDrop, 30, B.B));
            }
            else
                fight.Hold(fight.Toward | B.B);
            Assert.Equal(fighter == 3 ? ObjectModes.AtomicDrop : 30, fight.Mode);
            Assert.True(fight.RunUntil(() => fight.Enemy.itemModel.subItemModel.objectMode == 16, 5));
            Assert.True(fight.RunUntil(() => fight.Enemy.itemModel.subItemModel.objectMode == SuleObjectMode.b0A_Flying, 120));
            Assert.True(fight.RunUntil(() => fight.Enemy.health < health, 120));
            Assert.Equal(health - 8, fight.Enemy.health);
            Assert.True(fight.RunUntil(() => fight.Mode == ObjectModes.Standing, 120));
            Assert.False(fight.Player.itemModel.status1.HasFlag(ObjectStatus1.b5_IsGrabbing));
        }

        // Axel and Blaze reach the hold from behind by vaulting (C) over the held enemy (Max's C is his grab jump,
        // and Skate's B from behind is his teleport into the alternative grab attack).
        [Theory, InlineData(1), InlineData(2)]
        public void Back_grab_throw(int fighter)
        {
            var fight = new Fight(fighter);
            fight.Approach(0);
            Assert.True(fight.RunUntil(() => fight.Mode == SuleObjectMode.b1A_StaticGrabPerformFront, 60, fight.Toward));
            fight.Hold(0);
            // B from behind throws him back over (mode 32).
            fight.Hold(B.C);
            Assert.True(fight.RunUntil(() => fight.Mode == SuleObjectMode.b1C_StaticGrabPerformBack, 60));
            int health = fight.Enemy.health;
            fight.Hold(B.B);
            Assert.Equal(32, fight.Mode);
            Assert.Equal((int)AnimationId.i32_BackGrabThrow, fight.Animation);
            Assert.True(fight.RunUntil(() => fight.Enemy.health < health, 120));
            Assert.Equal(health - 8, fight.Enemy.health);
            Assert.True(fight.RunUntil(() => fight.Mode == ObjectModes.Standing, 120));
            Assert.False(fight.Player.itemModel.status1.HasFlag(ObjectStatus1.b5_IsGrabbing));
        }

        [Theory, MemberData(nameof(Fighters))]
        public void Blitz(int fighter)
        {
            var fight = new Fight(fighter);
            int x = fight.X;
            fight.Hold(B.Right);
            fight.Hold(0, 2);
            fight.Hold(B.Right);
            fight.Hold(B.Right | B.B);
            Assert.Equal(ObjectModes.Special1, fight.Mode);
            Assert.Equal((int)AnimationId.i48_Blitz, fight.Animation);
            // Skate's blitz leaves him open.
            Assert.Equal(fighter == 3, fight.Player.itemModel.status1.HasFlag(ObjectStatus1.b7_Vulnerable));
            Assert.True(fight.RunUntil(() => fight.Mode == ObjectModes.Standing, 60));
            Assert.True(fight.X > x + 8);
            Assert.True(fight.Player.itemModel.status1.HasFlag(ObjectStatus1.b7_Vulnerable));
        }

        [Theory, MemberData(nameof(Fighters))]
        public void Offensive_special_costs_8_health(int fighter)
        {
            var fight = new Fight(fighter);
            fight.Hold(B.Right | B.A);
            Assert.Equal(40, fight.Mode);
            Assert.Equal((int)AnimationId.i4A_OffSpecial, fight.Animation);
            Assert.True(fight.RunUntil(() => fight.Mode == ObjectModes.Standing, 60, 0));
            Assert.Equal(96, fight.Player.health);
        }

        [Theory, MemberData(nameof(Fighters))]
        public void Defensive_special_is_invulnerable_and_costs_only_when_it_hits(int fighter)
        {
            var fight = new Fight(fighter);
            fight.Hold(B.A);
            Assert.Equal(36, fight.Mode);
            Assert.Equal((int)AnimationId.i46_DefSpecial, fight.Animation);
            Assert.False(fight.Player.itemModel.status1.HasFlag(ObjectStatus1.b7_Vulnerable));
            Assert.True(fight.RunUntil(() => fight.Mode == ObjectModes.Standing, 60, 0));
            Assert.True(fight.Player.itemModel.status1.HasFlag(ObjectStatus1.b7_Vulnerable));
            Assert.Equal(104, fight.Player.health);

            // A tap of A stays pressed for 20 frames.
            fight.Hold(0, 20);
            fight.Approach(30);
            int health = fight.Enemy.health;
            fight.Hold(B.A);
            Assert.True(fight.RunUntil(() => fight.Mode == ObjectModes.Standing, 60, 0));
            Assert.True(fight.Enemy.health < health);
            Assert.Equal(96, fight.Player.health);
        }

        [Fact]
        public void Combo_count_resets_when_the_reset_timer_runs_out()
        {
            var fight = new Fight(0);
            fight.Approach(24);
            fight.Hold(B.B);
            Assert.Equal(16, fight.Player.comboResetTimer);
            Assert.True(fight.RunUntil(() => fight.Mode == ObjectModes.Standing, 30));
            Assert.Equal(2, fight.Player.comboCount);
            fight.Hold(0, 20);
            Assert.Equal(0, fight.Player.comboCount);
            // A punch that misses does not advance the combo.
            fight.Hold(B.Left, 40);
            fight.Hold(B.Right);
            fight.Hold(B.B);
            Assert.True(fight.RunUntil(() => fight.Mode == ObjectModes.Standing, 30));
            Assert.Equal(0, fight.Player.comboCount);
        }

        [Fact]
        public void Specials_need_more_than_8_health()
        {
            var fight = new Fight(1);
            for (int special = 0; special < 12; special++)
            {
                fight.Hold(B.Right | B.A);
                Assert.True(fight.RunUntil(() => fight.Mode == ObjectModes.Standing, 60, 0));
                fight.Hold(0, 25);
            }
            Assert.Equal(8, fight.Player.health);
            fight.Hold(B.A);
            Assert.Equal(ObjectModes.Standing, fight.Mode);
        }

        /// <summary>
        /// A one-player game of the given fighter against Galsia, stepped through GameController frames with the
        /// player's keys as input events.
        /// </summary>
        private sealed class Fight
        {
            private readonly ContentPack pack;
            private readonly GameCycle cycle;
            private readonly HashSet<int> modes = new HashSet<int>();
            private InputButtons held;

            public Fight(int fighter)
            {
                pack = TestPack.Register();
                Engine.Output = TextWriter.Null;
                for (int codeId = 1; codeId < 4; codeId++)
                    TestPack.AddEnemy(pack, codeId, 50);
                // Galsia with a walk-up-and-attack mind.
                var ai = new int[8, 40];
                for (int line = 0; line < 8; line++)
                    for (int column = 0; column < 40; column++)
                        ai[line, column] = column < 5 ? 20 : 16;
                TestPack.AddEnemy(pack, TestPack.Enemy, 35).GetLogicData().aiData = ai;
                // Every attack of the fighter strikes; the combo ends knock down.
                Strike(fighter, (int)AnimationId.i34_StaticJumpAttack >> 1, (int)AnimationId.i4E_StaticGrabAttack >> 1, false);
                Strike(fighter, (int)AnimationId.i3E_ComboEndA >> 1, (int)AnimationId.i40_ComboEndB >> 1, true);
                // The throws, at the animations the ROM gives them (front and back throw, Blaze's slam, Max's air throw,
                // Skate's front throw): the enemy held in front, then let go up and away for 8 damage.
                foreach (int animation in new[] { 24, 25, 39, 40, 41 })
                    pack.GetEntity(fighter).GetLogicData().animationsLogic[animation].throwLogic = new ThrowLogicData
                    {
                        offsets = new[] { new OffsetData { offset = new IntVector2Model(24, 0) } }, releaseVelocity = new IntVector2Model(2, -0x40000), releaseDamage = 8,
                    };
                // The vault over the held enemy lasts 24 ticks (Skate's B from its 10th to 17th tick drops the enemy).
                pack.GetEntity(fighter).GetLogicData().animationsLogic[(int)AnimationId.i6_GrabJump >> 1].duration = 24;
                GameSessionConfiguration.playersId = new[] { fighter, -1, -1, -1 };
                GameModel game = default;
                GameSessionBehavior.SetupInitialGameState(ref game);
                cycle = new GameCycle(in game, new GameController(), 600, 600);
                while (Game.sceneState != SceneState.InGame)
                    cycle.UpdateFrame();
            }

            public ref readonly GameModel Game => ref cycle.GameStateReadOnly;
            public ref readonly CharacterModel Player => ref Game.players.player1.characterModel;
            public int Mode => Player.itemModel.subItemModel.objectMode;
            public int Animation => Player.itemModel.subItemModel.nextAnimationId & ~1;
            public int X => Player.itemModel.position.x >> 16;
            public InputButtons Toward => Enemy.itemModel.position.x > Player.itemModel.position.x ? B.Right : B.Left;

            public CharacterModel Enemy
            {
                get
                {
                    CharacterModel found = default;
                    GameModel game = Game;
                    game.enemies.Iterate(ref game, (ref GameModel _, ref EnemyModel enemy) => { found = enemy.characterModel; return false; });
                    return found;
                }
            }

            public bool Seen(int mode) => modes.Contains(mode);

            /// <summary>
            /// Gives the animations first to last of an entity a hitbox in front from their second to their fourth tick.
            /// </summary>
            public HitboxData[] Strike(int entity, int first, int last, bool knockDown)
            {
                var strikes = new List<HitboxData>();
                foreach (AnimationLogicData animation in pack.GetEntity(entity).GetLogicData().animationsLogic[first..(last + 1)])
                {
                    var strike = new HitboxData { frame = 1, duration = 3, damage = 2, knockDown = knockDown, hitBox = new IntRect2Model { x = 0, y = 40, width = 40, height = 30 } };
                    animation.hitboxes = new[] { strike };
                    strikes.Add(strike);
                }
                return strikes.ToArray();
            }

            /// <summary>
            /// Walks to the enemy's line and up to that distance of it, facing it; walking into it grabs it.
            /// </summary>
            public void Approach(int distance)
            {
                for (int i = 0; i < 300; i++)
                {
                    int dx = (Enemy.itemModel.position.x - Player.itemModel.position.x) >> 16;
                    int dy = (Enemy.itemModel.position.y - Player.itemModel.position.y) >> 16;
                    InputButtons buttons = dy > 1 ? B.Down : dy < -1 ? B.Up : 0;
                    if (Math.Abs(dx) > distance)
                        buttons |= Toward;
                    if (buttons == 0 || Mode == SuleObjectMode.b1A_StaticGrabPerformFront)
                        return;
                    Hold(buttons);
                }
                Hold(Toward);
                Hold(0);
            }

            /// <summary>
            /// Holds these buttons (and lets go of the others) for some frames.
            /// </summary>
            public void Hold(InputButtons buttons, int frames = 1)
            {
                for (int i = 0; i < frames; i++)
                {
                    InputEvent input = GameplayTests.Input(held, buttons);
                    held = buttons;
                    cycle.InputBuffer.AddPlayerInput(0, cycle.CurrentFrame, input);
                    cycle.UpdateFrame();
                    modes.Add(Mode);
                }
            }

            /// <summary>
            /// Steps frames with these buttons held until the condition holds; false if it still does not after that
            /// many frames.
            /// </summary>
            public bool RunUntil(Func<bool> condition, int frames, InputButtons buttons = 0)
            {
                for (int i = 0; i < frames && !condition(); i++)
                    Hold(buttons);
                return condition();
            }
        }
    }
}
