/*
 * Advances the game by one frame, working on the mutable GameModel exposed by
 * IUpdateFrameControllableInfo. UpdateFrame first initializes a fresh scene and applies input,
 * then may skip the rest of the frame for slow motion, then dispatches on sceneState to the enter
 * or exit transition controllers or to the in-game update. The in-game update runs a fixed order
 * of steps: optional lag emulation, per-stage effects, players, the clone mode, knockdown
 * requests, scene advance, loadcue spawning, enemies, items, scrolling, the clock, animations and
 * held weapons. Per-slot player and enemy controllers are looked up by object index. Sounds, HUD
 * updates and achievements are scheduled through frameInfo rather than run in place.
 */
using System;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class GameController
    {
        /// <summary>
        /// One controller per player slot, indexed directly by the player's objectIndex in
        /// ProcessInput and UpdatePlayers.
        /// </summary>
        private PlayerController[] playerControllers;
        /// <summary>
        /// One controller per enemy slot, indexed by objectIndex minus GameModel.EnemiesIndex in
        /// UpdateEnemies.
        /// </summary>
        private EnemyController[] enemyControllers;
        private SceneEnterController sceneEnterController;
        private SceneExitController sceneExitController;
        /// <summary>
        /// Shared by both scene transition controllers and the in-game frame, so entity animations
        /// keep advancing during transitions as well.
        /// </summary>
        private AllEntitiesAnimationsController allEntitiesAnimationsController;

        /// <summary>
        /// Allocates every controller up front, Players.Count and Enemies.Count of them, so any
        /// object index used later to index these arrays must fall within those counts.
        /// </summary>
        public GameController()
        {
            this.playerControllers = new PlayerController[Players.Count];
            for (int i = 0; i < Players.Count; i++)
                this.playerControllers[i] = new PlayerController();

            this.enemyControllers = new EnemyController[Enemies.Count];
            for (int i = 0; i < Enemies.Count; i++)
                this.enemyControllers[i] = new EnemyController();

            this.sceneEnterController = new SceneEnterController();
            this.sceneExitController = new SceneExitController();
            this.allEntitiesAnimationsController = new AllEntitiesAnimationsController();
        }

        /// <summary>
        /// Returns true when UpdateFrame must drop the rest of the frame. Frames alternate on the
        /// parity of the counter before it is decremented: with 4 frames left, the first frame
        /// skips (4 becomes 3), the next runs with cleared player input (3 becomes 2), then a skip
        /// (2 becomes 1), then the last (1 becomes 0). On that last frame, if any healthy enemy
        /// remains, input is restored from independentInputState and slow motion ends. If none
        /// remains, the counter is put back to 1, so each later frame runs with cleared input until
        /// a healthy enemy exists or AdvanceScene resets the counter.
        /// </summary>
        private bool CheckSlowMotionFrames(ref GameModel game)
        {
            if (game.slowMotionFramesLeft > 0)
            {
                // Post-decrement: the parity test sees the old value, while the zero test below
                // sees the new one.
                if ((game.slowMotionFramesLeft--) % 2 == 0)
                    return true;

                if (game.slowMotionFramesLeft == 0)
                {
                    // Health above zero is required, not just an active slot, so enemies that were
                    // just beaten do not count.
                    if (this.GetNumberOfHealthyEnemies(ref game) > 0)
                    {
                        // Copies back the input that ProcessInput wrote into independentInputState
                        // on this frame, so a button held during the slow motion takes effect on
                        // the first normal frame.
                        game.players.Iterate(ref game, (ref GameModel game, ref PlayerModel player) =>
                        {
                            player.inputState = player.independentInputState;
                            return true;
                        }, false);
                        return false;
                    }
                    // Keeps the counter at one so the next frame repeats this last-frame check
                    // instead of leaving slow motion.
                    game.slowMotionFramesLeft = 1;
                }

                // Reached on every frame of slow motion that is not skipped and not restored, so
                // players cannot act during the effect.
                game.players.Iterate(ref game, (ref GameModel game, ref PlayerModel player) =>
                {
                    player.ClearInput(false, false, InputButtons.None);
                    return true;
                }, false);
            }
            return false;
        }

        /// <summary>
        /// Counts enemies that are active with positive health. It differs from
        /// GetNumberOfActiveEnemies, which ignores health, and from GetNumberOfAliveEnemies, which
        /// uses IsAlive.
        /// </summary>
        private int GetNumberOfHealthyEnemies(ref GameModel game)
        {
            int numberOfActiveEnemies = 0;
            game.enemies.Iterate(ref game, (ref GameModel game, ref EnemyModel enemy) =>
            {
                if (enemy.IsActive && enemy.characterModel.health > 0)
                    numberOfActiveEnemies++;
                return true;
            }, true);
            return numberOfActiveEnemies;
        }

        /// <summary>
        /// The order is required: scene initialization comes first so that the first frame of a
        /// scene enters EnterSceneTransition before dispatch, and input is processed even on frames
        /// that slow motion then skips, so held-input tracking still advances on those frames.
        /// </summary>
        public void UpdateFrame(IUpdateFrameControllableInfo frameInfo)
        {
            this.HandleSceneInitialization(frameInfo);

            this.ProcessInput(frameInfo);

            // Taken after the first two calls so it is read after they have written to the state.
            ref GameModel game = ref frameInfo.EditableGameState;

            if (this.CheckSlowMotionFrames(ref game))
                return;

            // Uninitialized never reaches this switch because HandleSceneInitialization has
            // already moved it on. Any state not listed does nothing this frame.
            switch (game.sceneState)
            {
                case SceneState.EnterSceneTransition:
                    this.sceneEnterController.UpdateFrame(frameInfo, allEntitiesAnimationsController, this.playerControllers);
                    break;

                case SceneState.ExitSceneTransition:
                    this.sceneExitController.UpdateFrame(frameInfo, allEntitiesAnimationsController, this.playerControllers);
                    break;

                case SceneState.InGame:
                    this.UpdateGameFrame(frameInfo);
                    break;
            }
        }

        /// <summary>
        /// Clears each player's input for the frame and then applies this frame's input event to
        /// both inputState and independentInputState, so the second copy survives when
        /// CheckSlowMotionFrames wipes the first.
        /// </summary>
        private void ProcessInput(IUpdateFrameControllableInfo frameInfo)
        {
            ref GameModel game = ref frameInfo.EditableGameState;

            game.players.Iterate(ref game, (ref GameModel game, ref PlayerModel player) =>
            {
                int playerObjectIndex = player.characterModel.itemModel.subItemModel.objectIndex;
                // Normally each player reads the input slot matching its own object index. In the
                // clone mode every player reads slot 0, so one controller drives all the clones.
                int inputPlayerIndex = playerObjectIndex;
                if (GameSessionConfiguration.data.hasNinpoKageBunshin)
                    inputPlayerIndex = 0;

                // When the previous frame was an emulated lag frame, ClearInput receives Up and
                // Start as its buttons argument instead of none.
                InputButtons nextFrameButtons = game.hadLagFrame ? (InputButtons.Up | InputButtons.Start) : InputButtons.None;
                player.ClearInput(true, true, nextFrameButtons);

                var inputEvent = frameInfo.PlayersInputs[inputPlayerIndex];
                // A null event leaves the player with only what ClearInput set.
                if (inputEvent != null)
                {
                    player.inputState.Apply(inputEvent);
                    player.independentInputState.Apply(inputEvent);
                }
                
                // The controller is picked by object index rather than by input index, so in the
                // clone mode each clone still keeps its own hold-and-run state.
                this.playerControllers[playerObjectIndex].ProcessSpecialInputHoldingAndRunning(frameInfo, ref player);
                return true;
            }, false);
        }

        /// <summary>
        /// Runs only while the scene is Uninitialized: it sets up the entrance, switches to
        /// EnterSceneTransition so later frames skip this block, and loads the palette for the new
        /// scene.
        /// </summary>
        private void HandleSceneInitialization(IUpdateFrameControllableInfo frameInfo)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            if (game.sceneState == SceneState.Uninitialized)
            {
                this.sceneEnterController.InitializeEntrance(frameInfo);
                game.sceneState = SceneState.EnterSceneTransition;
                this.UpdateAlternativePalette(in game);
            }
        }

        public void UpdateAlternativePalette(in GameModel game)
        {
            var texture2D = ContentPacks.GetAlternativePalette(in game);
            PaletteLines.SetPaletteLine(1, texture2D);
        }

        /// <summary>
        /// The state moves to ExitSceneTransition only when the exit controller accepts the exit.
        /// On failure CheckNextScene falls back to advancing within the level.
        /// </summary>
        private bool TryExitScene(IUpdateFrameControllableInfo frameInfo)
        {
            bool success = this.sceneExitController.InitializeExit(frameInfo);
            if (success)
                frameInfo.EditableGameState.sceneState = SceneState.ExitSceneTransition;
            return success;
        }

        /// <summary>
        /// Returns a count of active, rendered objects across items and sub-items, which
        /// UpdateGameFrame uses to set the lag frequency. Entity types 22 and 24 count only when
        /// their objectIndex is a multiple of 3, so for example type 22 at index 9 counts and at
        /// index 10 does not. Every other active, rendered entity always counts.
        /// </summary>
        private int GetLagFrames(in GameModel game)
        {
            int totalActiveObjects = 0;

            var gameForItems = game;
            gameForItems.ObserveItems((in GameModel game, in ItemModel item) =>
            {
                var subItem = item.subItemModel;
                if (item.IsActive && !subItem.ignoreRendering)
                {
                    // && binds tighter than ||, so this reads as "index divisible by 3, or type
                    // neither 22 nor 24".
                    if (subItem.objectIndex % 3 == 0 || subItem.entityType != 22 && subItem.entityType != 24)
                        totalActiveObjects++;
                }
            });

            var subItems = game.subItems;
            subItems.Observe(in game, (in GameModel game, in SubItemModel subItem) =>
            {
                if (subItem.IsActive && !subItem.ignoreRendering)
                {
                    if (subItem.objectIndex % 3 == 0 || subItem.entityType != 24 && subItem.entityType != 22)
                        totalActiveObjects++;
                }
            });

            return totalActiveObjects;
        }

        /// <summary>
        /// Runs one in-game frame. Order matters: CheckNextScene consumes the scene request that
        /// CheckAreaSpawns raised on an earlier frame, the knockdown request is applied before
        /// enemies update, and weapons are placed last using the animation state produced earlier
        /// in the same frame.
        /// </summary>
        private void UpdateGameFrame(IUpdateFrameControllableInfo frameInfo)
        {
            ref GameModel game = ref frameInfo.EditableGameState;

            // Classic lag effect emulation
            if (GameSessionConfiguration.EmulateClassicLag && !game.IsInSlowMotion)
            {
                // More objects on screen mean more lag. Ten objects give halfThreshold 12, then
                // 12*12*12/105 = 16, mod = 18, and 18 + 3 = 21, so roughly one frame in 21 lags.
                // With 22 or more objects mod is 2. With none it is 2 + 101 = 103, then 103 + 17 =
                // 120.
                int totalActiveObjects = this.GetLagFrames(in game);

                int halfThreshold = Math.Max(22 - totalActiveObjects, 0);

                int mod = 2 + halfThreshold * halfThreshold * halfThreshold / 105;
                mod += mod / 6;

                // A lag frame lowers randomNumber and returns before globalTimer++, so the next
                // frame compares the same timer against a shifted random value. With mod 2 this
                // gives exactly every other frame: timer 4 and random 6 lag, random becomes 5, the
                // next frame runs and the timer becomes 5, then 5 and 5 lag again.
                if (game.globalTimer % mod == game.randomNumber % mod)
                {
                    game.randomNumber--;
                    // hadLagFrame stays set into the next frame's ProcessInput, where it changes
                    // the buttons passed to ClearInput.
                    game.hadLagFrame = true;
                    return;
                }
            }
            // Cleared on every frame that is not dropped as lag, including frames where emulation
            // is off or slow motion is active.
            game.hadLagFrame = false;

            // Sets velocity2.x on conveyor items; UpdateItems adds velocity2 to position later in
            // this frame for the items it iterates.
            this.CheckTrendMill_76EE(frameInfo);

            this.CheckWeaponsEasterEgg(frameInfo);

            this.UpdatePlayers(frameInfo);

            this.UpdateNinpoKageBunshinGameMode(frameInfo);

            this.CheckKnockOutAllEnemies(ref game);

            // Runs before CheckAreaSpawns, so a scene end raised by spawning is acted on in the
            // following frame, and on the advance frame spawning already reads the new scene's
            // loadcues.
            this.CheckNextScene(frameInfo);

            this.CheckAreaSpawns(frameInfo);

            this.UpdateEnemies(frameInfo);

            this.UpdateItems(frameInfo);

            UpdateScroll(ref game);

            UpdateTimeLimit(frameInfo);

            UpdateStage2Lights(ref game);

            // Runs before UpdateWeaponsHandling, which reads each holder's current animation frame
            // to place the held weapon.
            allEntitiesAnimationsController.UpdateAnimations(ref game);

            UpdateWeaponsHandling(frameInfo);

            // globalTimer stays frozen during slow motion and on lag frames, and lag matching
            // depends on that.
            if (!game.IsInSlowMotion)
                game.globalTimer++;
        }

        /// <summary>
        /// Applies only to levelId 1 from sceneId 5 onward: any sub-item of entity type 54 whose
        /// animation 2 has finished is switched back to animation 0.
        /// </summary>
        private void UpdateStage2Lights(ref GameModel game)
        {
            if (game.levelId != 1 || game.sceneId < 5)
                return;

            game.subItems.Iterate((ref SubItemModel subItem) =>
            {
                if (subItem.entityType == 54 && subItem.currentAnimationId == 2 && subItem.IsAnimationOver())
                    subItem.SetAnimation(0);
                return true;
            }, false);
        }

        /// <summary>
        /// Two groups of ranges used by CheckTrendMill_76EE: entries 0 to 4 serve rows with y below
        /// 192 and entries 5 to 8 serve rows from 192 down. Within each group xMin ascends, which
        /// the backward scan relies on. A velocity of 32768 is half of 1 &lt;&lt; 16, half a unit
        /// per frame in the 16.16 positions used throughout.
        /// </summary>
        private static TreadMillData[] stage7TreadMills = new TreadMillData[]
        {
            new TreadMillData(
                xMin: 280,
                xMax: 488,
                velocity: -32768),
            new TreadMillData(
                xMin: 1032,
                xMax: 1216,
                velocity: -32768),
            new TreadMillData(
                xMin: 1528,
                xMax: 1656,
                velocity: -32768),
            new TreadMillData(
                xMin: 1984,
                xMax: 2144,
                velocity: -32768),
            new TreadMillData(
                xMin: 2272,
                xMax: 2528,
                velocity: 32768),
            new TreadMillData(
                xMin: 1216,
                xMax: 1472,
                velocity: -32768),
            new TreadMillData(
                xMin: 1592,
                xMax: 1856,
                velocity: 32768),
            new TreadMillData(
                xMin: 1912,
                xMax: 2080,
                velocity: -32768),
            new TreadMillData(
                xMin: 2208,
                xMax: 2528,
                velocity: 32768),
        };
        /// <summary>
        /// One horizontal range and the velocity given to items inside it. xMin and xMax are whole
        /// units before the row-dependent shift applied by the scan.
        /// </summary>
        private struct TreadMillData
        {
            public int velocity;
            public int xMin;
            public int xMax;

            public TreadMillData(int xMin, int xMax, int velocity)
            {
                this.velocity = velocity;
                this.xMin = xMin;
                this.xMax = xMax;
            }
        }

        /// <summary>
        /// Only for levelId 6 before sceneId 4. Items that are grabbed, grabbing, or have a
        /// non-zero velocity3.y are left alone. Ranges slant with depth: the row offset (y minus
        /// 160, or minus 192 for the lower group) is doubled and negated, then added to both
        /// bounds. For example an item at y 170 gets -20, and at x 300 it falls through entries 4
        /// to 1 and matches entry 0 (260 to 468), receiving -32768.
        /// </summary>
        private void CheckTrendMill_76EE(IUpdateFrameControllableInfo frameInfo)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            if (game.levelId != 6 || game.sceneId >= 4)
                return;

            game.IterateItems((ref GameModel game, ref ItemModel item) =>
            {
                if (item.status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed) || item.status1.HasFlag(ObjectStatus1.b5_IsGrabbing) || item.velocity3.y != 0)
                    return true;

                int y = item.position.y >> 16;
                int MaxLoop;
                int i;

                // The lower group starts at entry 8 and scans four entries (MaxLoop 3 allows four
                // passes: 3, 2, 1, 0). The upper group starts at entry 4 and scans five.
                if (y >= 192)
                {
                    i = stage7TreadMills.Length - 1;
                    y -= 192;
                    MaxLoop = 3;
                }
                else
                {
                    i = 4;
                    y -= 160;
                    MaxLoop = 4;
                }

                y += y;
                y = -y;

                while(MaxLoop-- >= 0)
                {
                    var treadMill = stage7TreadMills[i--];

                    int velocity = treadMill.velocity;
                    int x = item.position.x >> 16;
                    // Scanning from the rightmost range down, an x at or past this range's shifted
                    // xMax is right of every remaining range in the group, so the item gets no
                    // push.
                    if (x >= y + treadMill.xMax)
                        return true;

                    if (x >= y + treadMill.xMin)
                    {
                        item.velocity2.x = velocity;
                        return true;
                    }
                }

                return true;
            });
        }

        /// <summary>
        /// Only in levelId 6, sceneId 7, and only until stage2DoorBroken is set. When the glitch
        /// check passes, the flag makes this fire once: it schedules an achievement trigger and a
        /// sound, both with no delay.
        /// </summary>
        private void CheckWeaponsEasterEgg(IUpdateFrameControllableInfo frameInfo)
        {
            ref GameModel game = ref frameInfo.EditableGameState;

            if (game.levelId != 6 || game.sceneId != 7 || game.stage2DoorBroken)
                return;

            if (ParticleForwardSpikeController_1E08A.CheckDeliberateGlitchWithImprovements(ref game, frameInfo.Controller, false))
            {
                game.stage2DoorBroken = true;
                frameInfo.ScheduleTrigger(() =>
                {
                    return new AchievementTrigger(AchievementsService.Achievement.ItsLikeBoo);
                }, 0);
                frameInfo.Schedule(() =>
                {
                    return new AudioEffect(-1, ContentPacks.OriginalPackHash, "48", AudioEffect.Channel.prioritary, false);
                }, 0);
            }
        }

        /// <summary>
        /// Places the held weapon for every player character and then every enemy character. It is
        /// static because it touches only the game state passed in.
        /// </summary>
        public static void UpdateWeaponsHandling(IUpdateFrameControllableInfo frameInfo)
        {
            ref GameModel game = ref frameInfo.EditableGameState;

            game.players.Iterate(ref game, (ref GameModel gameState, ref PlayerModel player) =>
            {
                ref CharacterModel character = ref player.characterModel;
                UpdateWeaponHandling(ref gameState, ref character);
                return true;
            }, false);

            game.enemies.Iterate(ref game, (ref GameModel gameState, ref EnemyModel enemy) =>
            {
                ref CharacterModel character = ref enemy.characterModel;
                UpdateWeaponHandling(ref gameState, ref character);
                return true;
            }, false);
        }

        /// <summary>
        /// Looks up the weapon frame data for the holder's current animation (nextAnimationId / 2,
        /// since animation ids are stored doubled) at the current frame progress. The offset starts
        /// from the holder's velocity3 and adds the weapon position converted to 16.16. With no
        /// weapon data it is velocity3 alone. The x result is negated for a right-facing holder, so
        /// a weapon at x 10 becomes -(10 &lt;&lt; 16) plus any velocity3.x, all negated together.
        /// </summary>
        public static (IntVector2Model, AnimationFrameWeaponData) GetWeaponOffset_11060(in ItemModel item)
        {
            ref readonly SubItemModel subItem = ref item.subItemModel;

            int progress = subItem.currentAnimationFrameProgress;
            AnimationFrameWeaponData weaponData = ContentPacks.Get(subItem.pack).
                GetEntity(subItem.entityType).
                GetFrameData(subItem.nextAnimationId / 2, progress).weapon;
            IntVector2Model offset = item.velocity3;
            if (weaponData != null)
                offset += weaponData.position << 16;

            if (subItem.IsFacingRight)
                offset.x = -offset.x;
            return (offset, weaponData);
        }

        /// <summary>
        /// Runs only for characters flagged b0_HasWeapon. The item in heldItemId is moved onto the
        /// holder each frame and hidden on frames whose animation has no weapon data.
        /// </summary>
        private static void UpdateWeaponHandling(ref GameModel game, ref CharacterModel character)
        {
            ref ItemModel itemModel = ref character.itemModel;
            ref SubItemModel subItemModel = ref itemModel.subItemModel;
            if (!itemModel.status4.HasFlag(ObjectStatus4.b0_HasWeapon))
                return;

            var (positionOffset, weaponData) = GetWeaponOffset_11060(in itemModel);

            // Copied into locals because C# lambdas cannot capture ref locals such as itemModel.
            var position = itemModel.position;
            bool isFacingRight = subItemModel.IsFacingRight;
            game.ActOnItem(itemModel.heldItemId, (ref GameModel game, ref ItemModel item) =>
            {
                ref SubItemModel subItem = ref item.subItemModel;
                subItem.ignoreRendering = weaponData == null;
                if (weaponData == null)
                {
                    // With improvements on, a hidden weapon still follows the holder, so it
                    // reappears in place when weapon data returns. Without them it stays where it
                    // was last shown.
                    if (GameSessionConfiguration.data.hasImprovements)
                        item.position = position;
                    return;
                }

                item.position = position;
                item.velocity3 = positionOffset;

                // Moves position.y up by one unit (65536 is 1 << 16) and velocity3.y down by the
                // same amount, so the drawn screenPosition is unchanged while position.y differs.
                if (weaponData.showBehind)
                {
                    item.position.y -= 65536;
                    item.velocity3.y += 65536;
                }

                // The weapon's animation is chosen from the frame's direction, doubled to match
                // the stored animation ids, and applied at once by also setting
                // currentAnimationId.
                subItem.nextAnimationId = (int)weaponData.direction * 2;
                subItem.currentAnimationId = subItem.nextAnimationId;
                subItem.screenPosition = item.position + item.velocity3;
                subItem.IsFacingRight = isFacingRight;
            });
        }

        /// <summary>
        /// Counts the clock down one tick per in-game frame. Values are hundredths of the shown
        /// seconds, as ResetClock's 99 * 100 shows. It stops with no active players or when the
        /// time is already at or below zero.
        /// </summary>
        private void UpdateTimeLimit(IUpdateFrameControllableInfo frameInfo)
        {
            ref GameModel game = ref frameInfo.EditableGameState;

            if (GameController.GetNumberOfActivePlayers(in game) == 0 || game.timeLimit <= 0)
                return;

            // Prototype improvement: no time decrease while in slow motion
            if (GameSessionConfiguration.data.hasImprovements && game.IsInSlowMotion)
                return;

            // Goes through SetClock so the HUD is updated whenever the value lands on a whole
            // second, for example 9901 down to 9900 shows 99.
            this.SetClock(frameInfo, game.timeLimit - 1);

            // Checked only on exact zero, right after the decrement, so time-over fires once and
            // the guard above stops further counting.
            if (game.timeLimit == 0)
                this.OnTimeOver(frameInfo);
        }

        /// <summary>
        /// Schedules a sound with no delay, then makes each living player lose a life through that
        /// player's controller, reached through frameInfo.Controller, and refreshes their health
        /// display with attacker -1.
        /// </summary>
        private void OnTimeOver(IUpdateFrameControllableInfo frameInfo)
        {
            frameInfo.Schedule(() =>
                new AudioEffect(-1,
                ContentPacks.OriginalPackHash,
                "SE38",
                AudioEffect.Channel.prioritary,
                false),
                delay: 0);

            ref GameModel game = ref frameInfo.EditableGameState;
            game.players.Iterate(ref game, (ref GameModel gameState, ref PlayerModel player) =>
            {
                if (!player.IsAlive)
                    return true;

                ref var character = ref player.characterModel;
                frameInfo.Controller.playerControllers[character.itemModel.subItemModel.objectIndex].LoseLife(frameInfo, ref character);
                CharacterController.UpdateVisualHealth(frameInfo, in character, -1, true, true);
                return true;
            }, false);
        }

        private void UpdatePlayers(IUpdateFrameControllableInfo frameInfo)
        {
            ref GameModel game = ref frameInfo.EditableGameState;

            game.players.Iterate(ref game, (ref GameModel gameState, ref PlayerModel player) =>
            {
                this.playerControllers[player.characterModel.itemModel.subItemModel.objectIndex].UpdatePlayer(frameInfo, ref player);
                return true;
            }, false);
        }

        /// <summary>
        /// Returns true when a clone must not be snapped back to player 1: during the extra-effect
        /// animation range (spawning or dying), in either death mode, or when it is not freely
        /// vulnerable. That last case covers knocked down, grabbing, grabbed, being hit, missing
        /// b7_Vulnerable, or a pending hit pause.
        /// </summary>
        private bool IsNinpoKageBunshinToBeIgnored(in ItemModel item)
        {
            bool isVulnerable =
                // not knocked / not doing anything weird
                (item.status1 & (ObjectStatus1.b6_IsKnockedDown | ObjectStatus1.b5_IsGrabbing | ObjectStatus1.b4_IsBeingGrabbed | ObjectStatus1.b2_IsBeingHit)) == 0 &&
                // is vulnerable
                item.status1.HasFlag(ObjectStatus1.b7_Vulnerable) && item.customHitPauseDelayFrames <= 0;

            return
                // just spawned or dying
                item.subItemModel.nextAnimationId >= EntityAnimationsData.FirstExtraEffectAnimationIndex && item.subItemModel.nextAnimationId <= EntityAnimationsData.LastExtraEffectAnimationIndex ||
                item.subItemModel.objectMode == (int)ObjectMode.Death1 ||
                item.subItemModel.objectMode == (int)ObjectMode.Death2 ||
                !isVulnerable;
        }

        /// <summary>
        /// Only in the clone mode. Every player except player 1 (compared by objectIndex) is
        /// revived at player 1's position and made to follow player 1, unless it is currently busy
        /// per IsNinpoKageBunshinToBeIgnored. Once player 1 is at zero health with no lives left,
        /// no clone is skipped and each clone's lives are set to player 1's lives.
        /// </summary>
        private void UpdateNinpoKageBunshinGameMode(IUpdateFrameControllableInfo frameInfo)
        {
            if (!GameSessionConfiguration.data.hasNinpoKageBunshin)
                return;

            ref GameModel game = ref frameInfo.EditableGameState;

            var isDyingLastLife =
                (game.players.player1.characterModel.health <= 0) &&
                (game.players.player1.characterModel.lives == 0);

            game.players.Iterate(ref game, (ref GameModel game, ref PlayerModel player) =>
            {
                if (game.players.player1.objectIndex != player.objectIndex)
                {
                    // A copy of the item, read only to decide whether to skip; the changes made
                    // below go through ninpoModel.
                    var item = player.characterModel.itemModel;
                    if (!isDyingLastLife && IsNinpoKageBunshinToBeIgnored(item))
                        return true;

                    // Filled by the observer callback with player 1's character, found by player
                    // 1's object index, and then passed to NinpoKageBunshinModel.
                    CharacterModel pastCharacter = default;
                    game.ObserveCharacter(game.players.player1.characterModel.itemModel.subItemModel.objectIndex, (in GameModel game, in CharacterModel character) =>
                    {
                        pastCharacter = character;
                    });

                    var ninpoModel = new NinpoKageBunshinModel(game.players.player1, player, pastCharacter);

                    NinpoKageBunshinController.SetPositionToRevive(frameInfo, in ninpoModel);
                    if (isDyingLastLife)
                        ninpoModel.player.characterModel.lives = game.players.player1.characterModel.lives;
                    NinpoKageBunshinController.FollowPlayer(frameInfo, in ninpoModel);
                }

                return true;
            }, true);
        }

        /// <summary>
        /// Handles the one-shot request to knock down every enemy, clearing the flag before acting.
        /// Enemies in objectMode 0, running an enemy move, in a static grab attack, or in modes 6
        /// to 20 are left alone. Every other enemy has its chain of referenced sub-items cleared,
        /// any grab link broken on both sides, and is sent into EnemyThrown with x speed 2 and
        /// velocity.y of -196608, which is -3 &lt;&lt; 16.
        /// </summary>
        private void CheckKnockOutAllEnemies(ref GameModel game)
        {
            if (!game.requestedToKnockdownAllEnemies)
                return;

            game.requestedToKnockdownAllEnemies = false;
            game.enemies.Iterate(ref game, (ref GameModel game, ref EnemyModel enemy) =>
            {
                ref CharacterModel characterModel = ref enemy.characterModel;
                ref ItemModel itemModel = ref characterModel.itemModel;
                ref SubItemModel subItemModel = ref itemModel.subItemModel;

                if (subItemModel.objectMode == 0 ||
                    enemy.enemyStatus.HasFlag(EnemyStatus.b0_IsExecutingAnEnemyMove) ||
                    characterModel.isStaticGrabAttack ||
                    subItemModel.objectMode >= 6 && subItemModel.objectMode <= 20)
                    return true;

                this.ClearReferencedItems_570A(ref game, ref subItemModel);

                if (itemModel.status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed))
                {
                    FlagUtilities.SetFlag(ref itemModel.status1, ObjectStatus1.b4_IsBeingGrabbed, false);
                    game.ActOnItem(characterModel.attackerCharacterId, (ref GameModel game, ref ItemModel otherItem) =>
                    {
                        FlagUtilities.SetFlag(ref otherItem.status1, ObjectStatus1.b5_IsGrabbing, false);
                    });
                }

                if (itemModel.status1.HasFlag(ObjectStatus1.b5_IsGrabbing))
                {
                    FlagUtilities.SetFlag(ref itemModel.status1, ObjectStatus1.b5_IsGrabbing, false);
                    game.ActOnItem(characterModel.attackedCharacterId, (ref GameModel game, ref ItemModel otherItem) =>
                    {
                        FlagUtilities.SetFlag(ref otherItem.status1, ObjectStatus1.b4_IsBeingGrabbed, false);
                    });
                }

                subItemModel.SetAnimation(AnimationId.i14_KnockedDown);
                FlagUtilities.SetFlag(ref itemModel.status5, ObjectStatus5.b0_IsBlocking, false);
                FlagUtilities.SetFlag(ref itemModel.status1, ObjectStatus1.b6_IsKnockedDown, false);
                FlagUtilities.SetFlag(ref itemModel.status1, ObjectStatus1.b7_Vulnerable, false);
                subItemModel.objectMode = (int)ObjectMode.EnemyThrown;
                characterModel.knockedAndThrownVelocityX = 2;
                itemModel.velocity.y = -196608;
                return true;
            }, false);
        }

        /// <summary>
        /// Consumes requestedSceneUpdate, usually raised by CheckAreaSpawns on an earlier frame. It
        /// schedules a scene-end effect, grants level-end achievements on a level's last scene,
        /// then either starts a scene exit or advances to the next scene of the same level with
        /// music, clock and go-arrow updates.
        /// </summary>
        private void CheckNextScene(IUpdateFrameControllableInfo frameInfo)
        {
            ref GameModel game = ref frameInfo.EditableGameState;

            if (!game.requestedSceneUpdate)
                return;
            game.requestedSceneUpdate = false;

            // Copied to a local so the scheduled lambdas capture the timer value as it is now.
            int globalTimer = game.globalTimer;
            frameInfo.Schedule(() =>
            {
                return new SceneEndEffect(globalTimer);
            }, delay: 0);

            ContentPack pack = ContentPacks.Get(game.pack);
            // Level 3's last scene grants TooDeep and skips the game-end branch, because of the
            // else-if.
            if (game.sceneId == pack.Levels[game.levelId].Scenes.Length - 1)
            {
                if (game.levelId == 3)
                {
                    frameInfo.ScheduleTrigger(() =>
                    {
                        return new AchievementTrigger(AchievementsService.Achievement.TooDeep);
                    }, 0);
                }
                else if (game.levelId == pack.Levels.Length - 1)
                {
                    frameInfo.ScheduleTrigger(() =>
                    {
                        return new GameEndTrigger(globalTimer);
                    }, 0);
                    frameInfo.ScheduleTrigger(() =>
                    {
                        return new AchievementTrigger(AchievementsService.Achievement.Walkthrough);
                    }, 0);
                    if (GameController.GetNumberOfActivePlayers(in game) > 1)
                    {
                        frameInfo.ScheduleTrigger(() =>
                        {
                            return new AchievementTrigger(AchievementsService.Achievement.Coop);
                        }, 0);
                    }
                    game.players.Observe(in game, (in GameModel game, in PlayerModel player) =>
                    {
                        ref readonly CharacterModel character = ref player.characterModel;
                        // A player who ends the game without having spent a continue earns a
                        // per-character achievement. Its id is 21 plus the entity type, so entity
                        // type 2 would give id 23.
                        if (character.continues == GameSessionConfiguration.startingContinues)
                        {
                            int achievementId = 21 + character.itemModel.subItemModel.entityType;
                            var achievement = (AchievementsService.Achievement)achievementId;
                            frameInfo.ScheduleTrigger(() =>
                            {
                                return new AchievementTrigger(achievement);
                            }, 0);
                        }
                    });
                }
            }

            // Both scenes are read before AdvanceScene increments sceneId, so currentScene is the
            // one being left and nextScene the one being entered.
            SceneData currentScene = ContentPacks.GetScene(in game);
            if (currentScene.HasExitCode)
            {
                if (this.TryExitScene(frameInfo))
                    return;
            }

            SceneData nextScene = ContentPacks.GetNextScene(in game);
            string currentMusicName = currentScene.MusicName;

            int limit = GameController.GetScrollXLimit(in game, currentScene);
            string nextMusicName = nextScene.MusicName;
            int nextLimit = GameController.GetScrollXLimit(in game, nextScene);

            // Music changes only when the next scene names a track and the name differs, so scenes
            // with the same track keep playing without a restart.
            if (nextMusicName != null && currentMusicName != nextMusicName)
            {
                int packHash = game.pack;
                frameInfo.Schedule(() =>
                {
                    return new MusicEffect(packHash, nextMusicName, true);
                }, delay: 0);
            }

            this.AdvanceScene(ref game);

            this.ResetClock(frameInfo);

            // The go-forward prompt is scheduled only when the scene being left has a greater
            // scroll limit than the one being entered.
            if (limit > nextLimit)
                ScheduleGoForwardEffect(frameInfo);

            // Under lag emulation, each active player whose current animation ends in a frame
            // shorter than 12 and whose progress has reached that frame is rewound to progress 0.
            // For example, with TotalFrames 30 and a last frame of 6, any progress from 24 up
            // restarts.
            if (GameSessionConfiguration.EmulateClassicLag)
                game.players.Iterate(ref game, (ref GameModel game, ref PlayerModel player) =>
                {
                    ref var subItem = ref player.characterModel.itemModel.subItemModel;
                    if (!subItem.IsActive || subItem.currentAnimationId < 0)
                        return true;

                    var animations = ContentPacks.Get(subItem.pack).GetEntity(subItem.entityType).GetAnimationsData().animations;
                    // Animation ids are stored doubled, so halving gives the index into the
                    // animations array. The bounds check keeps an unmatched id from indexing past
                    // the array.
                    int animationIndex = subItem.currentAnimationId >> 1;
                    if (animationIndex >= animations.Length)
                        return true;

                    var frames = animations[animationIndex].frames;
                    int lastFrameDuration = frames[frames.Length - 1].duration;
                    if (lastFrameDuration < 12 && subItem.currentAnimationFrameProgress >= animations[animationIndex].TotalFrames - lastFrameDuration)
                        subItem.currentAnimationFrameProgress = 0;
                    return true;
                }, false);
        }

        /// <summary>
        /// 9900 hundredths; SetClock sends 99 to the HUD because the value is a multiple of 100.
        /// </summary>
        public void ResetClock(IUpdateFrameControllableInfo frameInfo)
        {
            // Starts at 99
            SetClock(frameInfo, 99 * 100);
        }

        /// <summary>
        /// Sets the clock and, only when the value is a whole number of seconds, schedules a HUD
        /// update with that second. For example 9800 sends 98, while 9899 sends nothing.
        /// </summary>
        public void SetClock(IUpdateFrameControllableInfo frameInfo, int value)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            game.timeLimit = value;
            if (game.timeLimit % 100 == 0)
            {
                int second = game.timeLimit / 100;
                frameInfo.Schedule(() =>
                {
                    return new HudTimerEffect(second);
                }, 0);
            }
        }

        /// <summary>
        /// Moves to the next scene in the level: increments sceneId, resets every spawn cursor and
        /// the knockdown request, loads the new scene's palette, and ends any slow motion so
        /// CheckSlowMotionFrames cannot carry into the new scene.
        /// </summary>
        public void AdvanceScene(ref GameModel game)
        {
            game.sceneId++;

            this.ClearSpawnIndexes(ref game);
            this.UpdateAlternativePalette(in game);

            game.slowMotionFramesLeft = 0;
        }

        /// <summary>
        /// Starts the next level at scene 0, resetting spawn cursors and slow motion the same way
        /// as AdvanceScene.
        /// </summary>
        public void AdvanceLevel(IUpdateFrameControllableInfo frameInfo)
        {
            ref GameModel game = ref frameInfo.EditableGameState;

            game.sceneId = 0;
            game.levelId++;

            this.ClearSpawnIndexes(ref game);

            game.slowMotionFramesLeft = 0;
        }

        /// <summary>
        /// Puts every loadcue cursor back to the start of its array, so the scene's cues spawn from
        /// the first one. It also drops any pending knockdown request and resets the
        /// furthest-distance mark used at the top difficulty.
        /// </summary>
        private void ClearSpawnIndexes(ref GameModel game)
        {
            game.spawnItemIndex = 0;
            game.spawnEnemyIndex1 = 0;
            game.spawnEnemyIndex2 = 0;
            game.spawnExtraItemIndex = 0;
            game.spawnExtraEnemyIndex1 = 0;
            game.spawnExtraEnemyIndex2 = 0;
            game.requestedToKnockdownAllEnemies = false;
            game.spawnLowestDistance = 0;
        }

        /// <summary>
        /// Schedules seven GoEffect entries, 32 frames apart, at delays 0, 32 and so on up to 192.
        /// </summary>
        private void ScheduleGoForwardEffect(IUpdateFrameControllableInfo frameInfo)
        {
            for (int i = 0; i < 7; i++)
                frameInfo.Schedule(() =>
                {
                    return new GoEffect(i);
                }, delay: i * 32);
        }

        /// <summary>
        /// Returns how far the camera may scroll in a scene. In widescreen, elevator-offset scenes
        /// use HalfScreenExtraWidth and poster-offset scenes use their limit minus 64. Every other
        /// case uses the scene's own ScrollXLimit.
        /// </summary>
        public static int GetScrollXLimit(in GameModel game, SceneData scene)
        {
            if (scene.StartOffsetType == SceneStartOffsetType.Stage7ElevatorStartOffset)
            {
                if (GameSessionConfiguration.data.hasWideScreen)
                    return GameModel.HalfScreenExtraWidth;
            }
            else if (scene.StartOffsetType == SceneStartOffsetType.Stage1PosterStartOffset)
            {
                if (GameSessionConfiguration.data.hasWideScreen)
                    return scene.ScrollXLimit - 64;
            }
            return scene.ScrollXLimit;
        }

        /// <summary>
        /// Spawns from the scene's loadcues and then tests whether the scene is finished. It is
        /// skipped while a scene update is already pending or an exit is running. The scene counts
        /// as finished when every cue is used, no enemy delay is pending, no enemy is active, the
        /// camera has reached the scroll limit, and any diagonal scroll has reached its y limit.
        /// The resulting request is consumed by CheckNextScene on the next frame.
        /// </summary>
        public void CheckAreaSpawns(IUpdateFrameControllableInfo frameInfo)
        {
            ref GameModel game = ref frameInfo.EditableGameState;

            if (game.requestedSceneUpdate || game.sceneState == SceneState.ExitSceneTransition)
                return;

            this.UpdateSpawns(frameInfo);

            var scene = ContentPacks.GetScene(in game);
            if (!this.AreAllEnemiesGone(ref game, scene))
                return;

            // No enemies alive, scene finished?
            if (GameController.GetScrollXLimit(in game, scene) < game.cameraPosition.x)
                return;
            // Diagonal scenes must also have scrolled all the way down to DiagonalScrollLimit.y.
            if (scene.HasDiagonalScroll && game.cameraPosition.y != scene.DiagonalScrollLimit.y)
                return;

            game.requestedSceneUpdate = true;
        }

        /// <summary>
        /// Gives each enemy slot to its own controller. The subtraction turns an enemy's object
        /// index into a 0-based position in enemyControllers.
        /// </summary>
        public void UpdateEnemies(IUpdateFrameControllableInfo frameInfo)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            game.enemies.Iterate(ref game, (ref GameModel gameState, ref EnemyModel enemy) =>
            {
                this.enemyControllers[enemy.characterModel.itemModel.subItemModel.objectIndex - GameModel.EnemiesIndex].UpdateEnemy(frameInfo, ref enemy);
                return true;
            }, false);
        }

        /// <summary>
        /// Recomputes the camera each frame. The x limit is shifted by HalfScreenExtraWidth in
        /// widescreen for scenes that ask to be centered. Scenes without diagonal scroll only
        /// scroll horizontally. In diagonal scenes the camera moves down one unit per frame while
        /// vertical scrolling is still due and no player is close to the top of the view, and
        /// horizontal scrolling then runs in the same frame.
        /// </summary>
        internal static void UpdateScroll(ref GameModel game)
        {
            SceneData currentScene = ContentPacks.GetScene(in game);

            int scrollXLimit = GameController.GetScrollXLimit(in game, currentScene);
            if (GameSessionConfiguration.data.hasWideScreen)
                if (currentScene.CenterScreenForWidescreen)
                    scrollXLimit -= GameModel.HalfScreenExtraWidth;

            if (!currentScene.HasDiagonalScroll)
            {
                UpdateScrollX(ref game, scrollXLimit);
                return;
            }

            bool goToScrollX = false;
            var scrollLimit = currentScene.DiagonalScrollLimit;
            // The diagonal x boundary moves back two units per unit of camera y. With
            // DiagonalScrollLimit.x of 100 and camera y of 20 it is 60, and a camera x above 60
            // scrolls only horizontally.
            int d0 = scrollLimit.x;
            int posY = game.cameraPosition.y;
            posY += posY;
            d0 -= posY;

            if (d0 < game.cameraPosition.x || scrollLimit.y == game.cameraPosition.y)
            {
                UpdateScrollX(ref game, scrollXLimit);
                return;
            }

            d0 = game.cameraPosition.y;
            // Set false for any player the iteration visits, whatever their lives. If the
            // iteration visits no players, the camera does not move at all.
            bool allPlayersInactive = true;
            game.players.Iterate(ref game, (ref GameModel gameState, ref PlayerModel player) =>
            {
                ref var character = ref player.characterModel;
                allPlayersInactive = false;
                // A player with lives left who is within 128 units below the camera top stops
                // vertical scrolling for this frame; the callback returns false once one is found.
                if (character.lives >= 0 && (character.itemModel.position.y >> 16) - d0 < 128)
                {
                    goToScrollX = true;
                    return false;
                }
                return true;
            }, false);

            if (allPlayersInactive)
                return;

            if (goToScrollX)
            {
                UpdateScrollX(ref game, scrollXLimit);
                return;
            }

            game.cameraPosition.y++;

            // cameraPosition3 takes a snapshot of the camera, and cameraPosition4 records the y,
            // whenever y differs from the stored value.
            if (game.cameraPosition.y != game.cameraPosition4.y)
            {
                game.cameraPosition3 = game.cameraPosition;
                game.cameraPosition4.y = game.cameraPosition.y;
            }

            UpdateScrollX(ref game, scrollXLimit);
        }

        /// <summary>
        /// Scrolls the camera by one unit toward the limit when every living player has moved far
        /// enough across the screen. camera.x is first clamped to be no greater than the scene's
        /// ScrollXLeftLimit. Widescreen elevator scenes pin it to HalfScreenExtraWidth. Otherwise
        /// it decreases toward scrollXLimit and stops once it is at or below that limit.
        /// </summary>
        private static void UpdateScrollX(ref GameModel game, int scrollXLimit)
        {
            SceneData currentScene = ContentPacks.GetScene(in game);
            int scrollXLeftLimit = currentScene.ScrollXLeftLimit;
            if (game.cameraPosition.x > scrollXLeftLimit)
                game.cameraPosition.x = scrollXLeftLimit;

            if (currentScene.StartOffsetType == SceneStartOffsetType.Stage7ElevatorStartOffset && GameSessionConfiguration.data.hasWideScreen)
            {
                game.cameraPosition.x = GameModel.HalfScreenExtraWidth;
                return;
            }

            if (game.cameraPosition.x <= scrollXLimit)
                return;

            // Player x minus this value is player x plus camera x, the player's screen x
            // (MakeSpawnPositionRelativeToScreen uses the same relation in reverse).
            int d0 = -game.cameraPosition.x;
            bool shouldReturn = false;
            bool allPlayersInactive = true;
            game.players.Iterate(ref game, (ref GameModel gameState, ref PlayerModel player) =>
            {
                ref var character = ref player.characterModel;
                if (character.lives >= 0)
                {
                    allPlayersInactive = false;
                    // Scrolling waits while any player with lives at or above zero is left of half
                    // the screen width minus 32 minus HalfScreenExtraWidth. If no player has lives
                    // left, scrolling also stops.
                    if ((character.itemModel.position.x >> 16) - d0 < GameModel.ScreenWidth / 2 - 32 - GameModel.HalfScreenExtraWidth)
                    {
                        shouldReturn = true;
                        return false;
                    }
                }
                return true;
            }, false);

            if (shouldReturn || allPlayersInactive)
                return;

            game.cameraPosition.x--;

            // cameraPosition3 and cameraPosition4 are updated only when the new x differs from the
            // x recorded in cameraPosition4.
            if (game.cameraPosition.x == game.cameraPosition4.x)
                return;

            game.cameraPosition3 = game.cameraPosition;
            game.cameraPosition4.x = game.cameraPosition.x;
        }

        /// <summary>
        /// Advances the current scene's loadcue cursors: the item queue and the two enemy queues,
        /// plus the extra item and extra enemy queues at the top difficulty. Each enemy queue call
        /// with the default flag lowers a positive delayEnemyTimer by one, so it usually falls by
        /// two per frame.
        /// </summary>
        private void UpdateSpawns(IUpdateFrameControllableInfo frameInfo)
        {
            ref GameModel game = ref frameInfo.EditableGameState;

            SceneData currentScene = ContentPacks.GetScene(in game);

            ItemLoadcueData[] _C438_itemsSet = currentScene.Loadcues.items;
            CharacterLoadcueData[] _C432_enemiesSet = currentScene.Loadcues.enemies1;
            CharacterLoadcueData[] _C436_enemiesSet = currentScene.Loadcues.enemies2;

            // Read before the main enemy queues run, so a delay they start this frame does not
            // block the extra queues until the next frame.
            bool skipSpawnCheck = game.delayEnemyTimer > 0;

            this.TryToSpawnItem(ref game, _C438_itemsSet, ref game.spawnItemIndex);

            TryToSpawnEnemy(frameInfo, ref game.spawnEnemyIndex1, _C432_enemiesSet);
            TryToSpawnEnemy(frameInfo, ref game.spawnEnemyIndex2, _C436_enemiesSet);

            if (game.difficulty >= (int)DifficultyMode.Difficultest)
            {
                _C438_itemsSet = currentScene.Loadcues.extraItems;
                this.TryToSpawnItem(ref game, _C438_itemsSet, ref game.spawnExtraItemIndex);

                if (!skipSpawnCheck)
                {
                    _C432_enemiesSet = currentScene.Loadcues.extraEnemies1;
                    _C436_enemiesSet = currentScene.Loadcues.extraEnemies2;
                    // false so the extra queues do not lower the delay timer a further time in the
                    // same frame.
                    TryToSpawnEnemy(frameInfo, ref game.spawnExtraEnemyIndex1, _C432_enemiesSet, checkDelayEnemyTimer: false);
                    TryToSpawnEnemy(frameInfo, ref game.spawnExtraEnemyIndex2, _C436_enemiesSet, checkDelayEnemyTimer: false);
                }
            }
        }

        /// <summary>
        /// False while any loadcue cursor has not reached the end of its array (the extra queues
        /// count only at the top difficulty) or while the enemy delay is positive. Otherwise true
        /// only when no enemy slot is active. A negative delay does not block this.
        /// </summary>
        private bool AreAllEnemiesGone(ref GameModel game, SceneData scene)
        {
            if (game.spawnItemIndex < scene.Loadcues.items.Length ||
                game.spawnEnemyIndex1 < scene.Loadcues.enemies1.Length ||
                game.spawnEnemyIndex2 < scene.Loadcues.enemies2.Length ||
                game.difficulty >= (int)DifficultyMode.Difficultest &&
                    (game.spawnExtraItemIndex < scene.Loadcues.extraItems.Length ||
                     game.spawnExtraEnemyIndex1 < scene.Loadcues.extraEnemies1.Length ||
                     game.spawnExtraEnemyIndex2 < scene.Loadcues.extraEnemies2.Length))
            {
                return false;
            }

            if (game.delayEnemyTimer > 0)
                return false;

            return this.GetNumberOfActiveEnemies(in game) == 0;
        }

        /// <summary>
        /// Counts active enemy slots, whatever their health.
        /// </summary>
        public int GetNumberOfActiveEnemies(in GameModel game)
        {
            int numberOfActiveEnemies = 0;
            game.enemies.Observe(in game, (in GameModel game, in ItemModel enemy) =>
            {
                if (enemy.IsActive)
                    numberOfActiveEnemies++;
            });
            return numberOfActiveEnemies;
        }

        /// <summary>
        /// Counts enemies whose IsAlive is true.
        /// </summary>
        public int GetNumberOfAliveEnemies(ref GameModel game)
        {
            int numberOfActiveEnemies = 0;
            game.enemies.Iterate(ref game, (ref GameModel gameState, ref EnemyModel enemy) =>
            {
                if (enemy.IsAlive)
                    numberOfActiveEnemies++;
                return true;
            }, true);
            return numberOfActiveEnemies;
        }

        /// <summary>
        /// Counts active players not in the Finish mode. By default a player also needs lives at or
        /// above zero, so -1 marks a player who is out. Passing false drops the lives test.
        /// </summary>
        public static int GetNumberOfActivePlayers(in GameModel game, bool withPositiveLives = true)
        {
            int numberOfActivePlayers = 0;
            game.players.Observe(in game, (in GameModel game, in PlayerModel player) =>
            {
                ref readonly var character = ref player.characterModel;
                if (player.IsActive && character.itemModel.subItemModel.objectMode != (int)ObjectMode.Finish)
                {
                    if (!withPositiveLives || character.lives >= 0)
                        numberOfActivePlayers++;
                }
            });
            return numberOfActivePlayers;
        }

        /// <summary>
        /// Consumes item cues in order, moving on to the next cue after a spawn or a skip, so
        /// several can fire in one frame. A cue's screen x is camera x plus cue x. For example
        /// camera x -100 and cue x 300 give 200. Below -32 minus HalfScreenExtraWidth the cue is
        /// passed by and dropped unspawned. Above ScreenWidth + 40 it waits for a later frame.
        /// </summary>
        private void TryToSpawnItem(ref GameModel game, ItemLoadcueData[] items, ref int spawnItemIndex)
        {
            if (spawnItemIndex >= items.Length)
                return;

            ItemLoadcueData loadcue = items[spawnItemIndex];

            int halfScreenSize = GameModel.HalfScreenExtraWidth;
            int pos = game.cameraPosition.x + loadcue.position_A_C.x;
            if (pos < -32 - halfScreenSize)
            {
                this.SpawnNextItem(ref game, items, ref spawnItemIndex);
                return;
            }
            if (pos > GameModel.ScreenWidth + 40)
                return;

            // Status bit 0x80 makes the cue a bare sub-item instead of a full item.
            if ((loadcue.status_2 & 0x80) != 0)
            {
                TryToSpawnSubItem(ref game, loadcue, items, ref spawnItemIndex);
                return;
            }

            int i = GetFreeItemSlot_10F6C(ref game);
            // With no free item slot, the cursor is not advanced, so the same cue is retried on
            // the next frame.
            if (i == -1)
                return;

            game.ActOnItem(i, (ref GameModel game, ref ItemModel item) =>
            {
                ref SubItemModel subItem = ref item.subItemModel;
                subItem.paletteLine = loadcue.paletteLine_E;
                subItem.ignoreRendering = false;
                // Cue positions are whole units; shifting by 16 converts them to the 16.16 form
                // used for positions. The cue's height goes into velocity3.y.
                subItem.screenPosition = loadcue.position_A_C << 16;
                item.position = subItem.screenPosition;

                item.velocity3.x = 0;
                item.velocity3.y = loadcue.height_8 << 16;

                subItem.pack = loadcue.pack;
                subItem.entityType = loadcue.entityId;
                subItem.nextAnimationId = loadcue.animation_6;
                subItem.objectMode = loadcue.mode_7;
                subItem.referencedObjectId = -1;
                item.CollisionBox = loadcue.collisionBox_3_4_5;
                item.containedItemPackHash = loadcue.containedItemPack;
                item.containedItemEntityId = loadcue.containedItemEntityId_10;
                item.insideForTwoPlayersOnly = loadcue.insideForTwoPlayersOnly_10_b7;

                // Status bits 1, 2 and 4 set vulnerable, obstacle and active respectively; these
                // bits can be combined.
                if ((loadcue.status_2 & 1) != 0)
                    FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable);
                if ((loadcue.status_2 & 2) != 0)
                    FlagUtilities.SetFlag(ref item.status4, ObjectStatus4.b6_IsObstacle);
                if ((loadcue.status_2 & 4) != 0)
                    FlagUtilities.SetFlag(ref item.status4, ObjectStatus4.b7_IsActive);

                item.grabComboCount = 3;
            });

            this.SpawnNextItem(ref game, items, ref spawnItemIndex);
        }

        /// <summary>
        /// Spawns a sub-item from the cue. With no free sub-item slot it returns without advancing,
        /// so the cue is retried on the next frame. The height is folded into screenPosition.y
        /// because a sub-item has only that one position.
        /// </summary>
        private void TryToSpawnSubItem(ref GameModel game, ItemLoadcueData loadcue, ItemLoadcueData[] items, ref int spawnItemIndex)
        {
            int subItemId = GetFreeSubItemSlot(ref game);
            if (subItemId == -1)
                return;

            game.ActOnSubItem(subItemId, (ref GameModel game, ref SubItemModel subItem) =>
            {
                subItem.paletteLine = loadcue.paletteLine_E;
                subItem.ignoreRendering = false;
                subItem.screenPosition = loadcue.position_A_C << 16;
                subItem.pack = loadcue.pack;
                subItem.entityType = loadcue.entityId;
                subItem.nextAnimationId = loadcue.animation_6;
                subItem.objectMode = loadcue.mode_7;
                subItem.referencedObjectId = -1;
                subItem.screenPosition.y += loadcue.height_8 << 16;
            });

            this.SpawnNextItem(ref game, items, ref spawnItemIndex);
        }

        /// <summary>
        /// Moves the cursor past the cue just handled and tries the next one at once. Recursion
        /// ends at the array's end, at a cue still off to the right, or when no slot is free.
        /// </summary>
        private void SpawnNextItem(ref GameModel game, ItemLoadcueData[] items, ref int spawnItemIndex)
        {
            spawnItemIndex++;
            TryToSpawnItem(ref game, items, ref spawnItemIndex);
        }

        /// <summary>
        /// Returns true only when delayEnemyTimer is zero or negative. A positive timer blocks
        /// spawning and, when allowed, is lowered by one.
        /// </summary>
        private bool CheckDelayEnemyTimer(ref GameModel game, bool subtractDelayEnemyTimer)
        {
            if (game.delayEnemyTimer > 0)
            {
                if (subtractDelayEnemyTimer)
                    game.delayEnemyTimer--;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Moves to the next cue and retries right away. The retry uses the default timer check, so
        /// right after a spawn has set the delay to 50 it lowers the delay to 49 and stops there.
        /// </summary>
        private void TryToSpawnNextEnemy(IUpdateFrameControllableInfo frameInfo, ref int enemyIndex, CharacterLoadcueData[] enemiesSet)
        {
            enemyIndex++;
            this.TryToSpawnEnemy(frameInfo, ref enemyIndex, enemiesSet);
        }

        /// <summary>
        /// Handles the cue at enemyIndex. Cues needing a higher difficulty are passed over for
        /// good. Immediately cues spawn even with a negative delay. A negative delay halts every
        /// other trigger type. DelayThenAppear only starts a delay of twice its argument and moves
        /// on. Unknown trigger types are passed over.
        /// </summary>
        private void TryToSpawnEnemy(IUpdateFrameControllableInfo frameInfo, ref int enemyIndex, CharacterLoadcueData[] enemiesSet, bool checkDelayEnemyTimer = true)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            if (!this.CheckDelayEnemyTimer(ref game, checkDelayEnemyTimer))
                return;

            if (enemyIndex < 0 || enemyIndex >= enemiesSet.Length)
                return;

            CharacterLoadcueData cue = enemiesSet[enemyIndex];

            // A cue's minimum difficulty is stored in half steps and eased by one step with more
            // than one active player. For example cue 3 gives 6, or 4 in co-op, so difficulty 4
            // then qualifies.
            int minimumDifficulty = cue.minimumDifficulty * 2;
            if (minimumDifficulty > 0 && GameController.GetNumberOfActivePlayers(in game) > 1)
                minimumDifficulty -= 2;

            if (minimumDifficulty > game.difficulty)
            {
                TryToSpawnNextEnemy(frameInfo, ref enemyIndex, enemiesSet);
                return;
            }

            // Load mode
            var loadMode = cue.triggerType;
            if (loadMode == EnemyTriggerType.Immediately)
            {
                LoadEnemyImediately(frameInfo, cue, ref enemyIndex, enemiesSet);
                return;
            }

            if (game.delayEnemyTimer < 0)
                return;

            switch (loadMode)
            {
                case EnemyTriggerType.AfterDistanceFromOrigin:
                    CheckEnemyLoadingViaDistanceProximity(frameInfo, cue, ref enemyIndex, enemiesSet);
                    break;

                case EnemyTriggerType.SimultaneouslyWithAnotherEntityDepletion:
                    CheckEnemyLoadingViaTimer(frameInfo, cue, ref enemyIndex, enemiesSet);
                    break;

                case EnemyTriggerType.DelayThenAppear:
                    game.delayEnemyTimer = cue.triggerArgument * 2;
                    TryToSpawnNextEnemy(frameInfo, ref enemyIndex, enemiesSet);
                    break;

                default:
                    TryToSpawnNextEnemy(frameInfo, ref enemyIndex, enemiesSet);
                    break;
            }
        }

        /// <summary>
        /// Immediate cues use the cue position as an absolute position, not relative to the screen.
        /// </summary>
        private void LoadEnemyImediately(IUpdateFrameControllableInfo frameInfo, CharacterLoadcueData loadcue, ref int enemyIndex, CharacterLoadcueData[] enemiesSet)
        {
            InitializeEnemy(frameInfo, loadcue, false, ref enemyIndex, enemiesSet);
        }

        /// <summary>
        /// Spawns the cue once a player's x passes the trigger position. Trigger values 1 to 8 are
        /// moved left by HalfScreenExtraWidth, twice in elevator scenes. At the top difficulty,
        /// spawnLowestDistance keeps the largest player x seen, so a cue whose trigger is already
        /// behind that mark fires even if players have moved back. Triggers other than zero place
        /// the enemy relative to the screen.
        /// </summary>
        private void CheckEnemyLoadingViaDistanceProximity(IUpdateFrameControllableInfo frameInfo, CharacterLoadcueData loadcue, ref int enemyIndex, CharacterLoadcueData[] enemiesSet)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            int triggerPosition = loadcue.triggerArgument;
            if (triggerPosition > 0 && triggerPosition <= 8)
            {
                triggerPosition -= GameModel.HalfScreenExtraWidth;
                if (ContentPacks.GetScene(in game).StartOffsetType == SceneStartOffsetType.Stage7ElevatorStartOffset)
                    triggerPosition -= GameModel.HalfScreenExtraWidth;
            }

            bool shouldActivateEnemy = false;
            if (game.difficulty >= (int)DifficultyMode.Difficultest && triggerPosition < game.spawnLowestDistance)
                shouldActivateEnemy = true;

            if (!shouldActivateEnemy)
            {
                game.players.Iterate(ref game, (ref GameModel game, ref PlayerModel player) =>
                {
                    int playerXPosition = player.characterModel.itemModel.position.x >> 16;
                    if (game.difficulty >= (int)DifficultyMode.Difficultest)
                    {
                        if (playerXPosition > game.spawnLowestDistance)
                            game.spawnLowestDistance = playerXPosition;
                    }
                    // The callback returns false on the first player past the trigger, and the
                    // result from that player is kept.
                    shouldActivateEnemy = triggerPosition < playerXPosition;
                    return !shouldActivateEnemy;
                }, false);
            }

            if (shouldActivateEnemy)
                InitializeEnemy(frameInfo, loadcue, triggerPosition != 0, ref enemyIndex, enemiesSet);
        }

        /// <summary>
        /// Scales an enemy-count threshold. Zero stays zero, and it is unchanged below the top
        /// difficulty. At the top difficulty it is doubled, then raised by the number of extra
        /// players, or twice that when the doubled value is 4 or more. For example 3 with two
        /// players gives 6 + 2 = 8, and 1 with three players gives 2 + 2 = 4.
        /// </summary>
        private int GetMaximumExtraEnemiesForDifficulty(int numEnemies, in GameModel game)
        {
            if (numEnemies > 0)
            {
                if (game.difficulty >= (int)DifficultyMode.Difficultest)
                {
                    numEnemies *= 2;

                    int extraAmount = GameController.GetNumberOfActivePlayers(in game) - 1;
                    if (extraAmount > 0)
                        numEnemies += numEnemies >= 4 ? extraAmount * 2 : extraAmount;
                }
            }
            return numEnemies;
        }

        /// <summary>
        /// Arguments below 7 are an enemy count: the cue spawns once active enemies are at or below
        /// the scaled count. Larger arguments pack a time in the high byte and a count in the low
        /// byte, and the cue spawns when either the remaining seconds drop to that time or the
        /// active enemies drop to the scaled count.
        /// </summary>
        private void CheckEnemyLoadingViaTimer(IUpdateFrameControllableInfo frameInfo, CharacterLoadcueData loadcue, ref int enemyIndex, CharacterLoadcueData[] enemiesSet)
        {
            ref GameModel game = ref frameInfo.EditableGameState;

            int numEnemies = loadcue.triggerArgument;
            if (numEnemies < 7)
            {
                int availableEnemiesSlots = GetNumberOfActiveEnemies(in game);
                numEnemies = this.GetMaximumExtraEnemiesForDifficulty(numEnemies, in game);

                if (availableEnemiesSlots <= numEnemies)
                    InitializeEnemy(frameInfo, loadcue, numEnemies != 0, ref enemyIndex, enemiesSet);
                return;
            }

            // The time's hex digits are read as decimal, and a low digit above 9 is first lowered
            // to 9. For example 0x3002 gives 30 seconds with count 2, and a high byte of 0x3A
            // becomes 0x39, read as 39.
            int timerCueArgument = numEnemies >> 8;
            int referenceTime = (timerCueArgument & 0xF) - 9;
            if (referenceTime > 0)
                timerCueArgument -= referenceTime;
            timerCueArgument = int.Parse(timerCueArgument.ToString("X"));

            // From difficulty 12 the trigger time moves toward 100, by a quarter of the gap at
            // exactly 12 and half above it. So 30 becomes 30 + 70 / 4 = 47 at difficulty 12, and
            // 30 + 35 = 65 above it.
            if (game.difficulty >= 12)
            {
                int extraReferenceTime = 100 - timerCueArgument;
                if (extraReferenceTime > 0)
                {
                    int divideBy = game.difficulty == 12 ? 4 : 2;
                    timerCueArgument += extraReferenceTime / divideBy;
                }
            }

            // Otherwise it's a number of enemies...
            int maxActiveEnemies = numEnemies & 0xFF;
            maxActiveEnemies = this.GetMaximumExtraEnemiesForDifficulty(maxActiveEnemies, in game);

            if (game.timeLimit / 100 <= timerCueArgument || GetNumberOfActiveEnemies(in game) <= maxActiveEnemies)
                InitializeEnemy(frameInfo, loadcue, numEnemies != 0, ref enemyIndex, enemiesSet);
        }

        /// <summary>
        /// Fills an enemy slot from a cue, then sets a 50-frame delay unless the delay is negative,
        /// and moves on to the next cue. With no usable slot it returns without advancing, so the
        /// cue is retried on the next frame.
        /// </summary>
        private void InitializeEnemy(IUpdateFrameControllableInfo frameInfo, CharacterLoadcueData loadcue, bool useScreenRelativePosition, ref int enemySpawnIndex, CharacterLoadcueData[] enemiesSet)
        {
            ref GameModel game = ref frameInfo.EditableGameState;

            IntVector2Model spawnPosition = loadcue.position_A_C;

            if (useScreenRelativePosition)
                this.MakeSpawnPositionRelativeToScreen(ref game, ref spawnPosition);
            else
            {
                SceneData scene = ContentPacks.GetScene(in game);
                // For absolute positions in scenes whose scroll limit is within two
                // HalfScreenExtraWidth of zero, cues at the screen edges (x at most 8 or at least
                // 312) are pushed out by HalfScreenExtraWidth: negative x further left, every
                // other x further right.
                if (-GameController.GetScrollXLimit(in game, scene) <= GameModel.HalfScreenExtraWidth * 2)
                {
                    if (spawnPosition.x <= 8 || spawnPosition.x >= 312)
                    {
                        int distanceFromScreenCenter = GameModel.HalfScreenExtraWidth;
                        spawnPosition.x += spawnPosition.x < 0 ? -distanceFromScreenCenter : distanceFromScreenCenter;
                    }
                }
            }

            int enemyIndex = GameModel.EnemiesIndex;

            // Below the top difficulty a boss cue uses the first enemy slot and waits while that
            // slot is busy. At the top difficulty boss cues take any free slot like the rest.
            if (loadcue.useBossSlot && game.difficulty < (int)DifficultyMode.Difficultest)
            {
                if (game.enemies.enemy1.IsActive)
                    return;
            }
            else
            {
                enemyIndex = this.GetFreeEnemySlot(ref game);
                if (enemyIndex == -1)
                    return;
            }

            game.ActOnEnemy(enemyIndex, (ref GameModel game, ref EnemyModel enemy) =>
            {
                ref CharacterModel characterModel = ref enemy.characterModel;
                ref ItemModel itemModel = ref characterModel.itemModel;
                ref SubItemModel subItemModel = ref itemModel.subItemModel;

                // Cleared first so no state from the slot's previous occupant carries over.
                this.ClearEnemySlotData(ref enemy);

                itemModel.position = spawnPosition << 16;

                subItemModel.pack = loadcue.pack;
                subItemModel.entityType = loadcue.entityId;

                // The cue's low nibble is a remainder and its high nibble counts blocks of 12. For
                // example 0x25 gives 5 + 2 * 12 = 29 before any difficulty scaling.
                int health = loadcue.health;
                int lives = health;
                health &= 0xF;
                lives >>= 4;
                lives *= 12;
                health += lives;

                switch (GameSessionConfiguration.data.enemiesHealth)
                {
                    case GameSessionData.EnemiesHealth.Standard:
                        switch (game.difficulty)
                        {
                            case (int)DifficultyMode.VeryEasy:
                                health >>= 1;
                                break;

                            case (int)DifficultyMode.Easy:
                                health -= health >> 2;
                                break;

                            case (int)DifficultyMode.Hard:
                                health += health >> 2;
                                break;

                            case (int)DifficultyMode.VeryHard:
                                health += health >> 1;
                                break;

                            case (int)DifficultyMode.Harder:
                                health += health;
                                break;

                            case (int)DifficultyMode.Difficultest:
                            case (int)DifficultyMode.Impossible14:
                                if (loadcue.useBossSlot)
                                    health += health;
                                else
                                    health += health >> 2;
                                break;
                        }
                        break;
                    case GameSessionData.EnemiesHealth.VeryLow:
                        health >>= 3;
                        break;
                    // Doubles, then adds a quarter of the doubled value rounded up. For example 29
                    // becomes 58 + (61 >> 2) = 73.
                    case GameSessionData.EnemiesHealth.VeryHigh:
                        health *= 2;
                        health += (3 + health) >> 2;
                        break;
                }

                // Splits the scaled health into 12-point blocks held as lives plus a remainder,
                // taking one block back as a full 12 when there is no remainder. For example 29
                // gives 2 lives and 5, and 24 gives 1 life and 12. Lives are then capped at 4.
                int unusedPoints = health / 12;
                health %= 12;
                if (unusedPoints > 0 && health == 0)
                {
                    health = 12;
                    unusedPoints--;
                }

                if (unusedPoints > 4)
                    unusedPoints = 4;
                characterModel.lives = unusedPoints;

                int loadcueEnemyAgressiveness = loadcue.enemyAgressiveness;
                int difficulty = game.difficulty;
                // Half the difficulty is added to the cue's aggressiveness, jumping to 20 once
                // that half reaches 5. For example difficulty 6 adds 3 and difficulty 10 adds 20,
                // and co-op adds 2 more.
                difficulty >>= 1;
                if (difficulty >= 5)
                    difficulty = 20;
                loadcueEnemyAgressiveness += difficulty;
                if (GameController.GetNumberOfActivePlayers(in game) > 1)
                    loadcueEnemyAgressiveness += 2;
                enemy.enemyAgressiveness = loadcueEnemyAgressiveness;
                enemy.mode = loadcue.introductionType;
                enemy.useBikerPipe = loadcue.bikerWeaponFlag;
                enemy.initialNinjaHookHeigh = loadcue.ninjaHookHeight;

                characterModel.score = loadcue.deathScore;
                subItemModel.nextAnimationId = 0;
                subItemModel.paletteLine = loadcue.paletteLine;
                subItemModel.objectMode = 20;
                itemModel.status1 = ObjectStatus1.b7_Vulnerable;

                subItemModel.screenPosition = itemModel.position;

                // The remainder becomes displayed health in eighths, (remainder + 1) * 8, so 5
                // gives 48 and 12 gives 104. The same value becomes the maximum.
                health++;
                health <<= 3;
                characterModel.health = health;
                characterModel.MaximumHealth = health;

                characterModel.comboCount = 0;
                characterModel.attackedCharacterId = -1;
                characterModel.attackerCharacterId = -1;
                characterModel.previousAttackedCharacterId_1 = -1;
                characterModel.previousAttackedCharacterId_2 = -1;
                characterModel.previousAttackedCharacterId_3 = -1;
                itemModel.customHitPauseDelayFrames = 0;
                characterModel.isHittingSomeone = false;
                characterModel.unknownCounter_9A = 0;
                itemModel.status4 = 0;
                subItemModel.referencedObjectId = -1;
                itemModel.CollisionBox = loadcue.collisionBox_3_4_5;
                // With improvements, collision boxes shorter than 68 are stretched to 68.
                if (GameSessionConfiguration.data.hasImprovements)
                {
                    if (itemModel.CollisionBox.rect.height < 68)
                        itemModel.CollisionBox.rect.height = 68;
                }

                enemy.enemyStatus = EnemyStatus.b0_IsExecutingAnEnemyMove;
                enemy.modeTimer = 0;
                enemy.movingDinrection = 0;
                enemy.distance = 0;
                enemy.movementSpeed = 0;
                enemy.homingTimer = 0;
                characterModel.DisplayName = loadcue.displayName;
                // Compares the cue's display name against the padded literal, spaces included.
                if (characterModel.DisplayName == "TALK    ")
                {
                    frameInfo.ScheduleTrigger(() =>
                    {
                        return new AchievementTrigger(AchievementsService.Achievement.Talk);
                    }, 0);
                }

                this.CheckRandomizer(frameInfo, ref enemy);
            });

            // A negative delay is left as it is, since it halts trigger-based spawns until
            // something else changes it.
            if (game.delayEnemyTimer >= 0)
                game.delayEnemyTimer = 50;

            this.TryToSpawnNextEnemy(frameInfo, ref enemySpawnIndex, enemiesSet);
        }

        /// <summary>
        /// In the randomizer modes, replaces the freshly spawned enemy's entity type and makes it
        /// enter by being thrown in. The new type comes from a hash of the old type, level, mode
        /// and scene, modulo 30, so the same enemy in the same scene and mode always maps the same
        /// way. A candidate equal to the old type uses a second hash.
        /// </summary>
        private void CheckRandomizer(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            if (GameSessionConfiguration.data.enemiesRandomizerMode < GameSessionData.RandomizerMode.SpawnSwaps1)
                return;

            ref CharacterModel enemyCharacter = ref enemy.characterModel;
            ref ItemModel characterItem = ref enemyCharacter.itemModel;
            ref SubItemModel subItem = ref characterItem.subItemModel;
            int k;
            while(true)
            {
                k = (subItem.entityType * 61 + (game.levelId + (int)GameSessionConfiguration.data.enemiesRandomizerMode) * 23 + game.sceneId * 17) % 30;
                if (subItem.entityType == k)
                    k = ((subItem.entityType + 1) * 97 + (game.levelId + (int)GameSessionConfiguration.data.enemiesRandomizerMode) * 41 + game.sceneId * 79) % 30;
                subItem.entityType = k;
                // Candidates below 4, or equal to 14, 20, 21, 23 or 28, are rejected. Types 11, 26
                // and 27 are also rejected in level 0 scene 1, level 2 scene 1 and level 5 scene
                // 2. Each rejection feeds the rejected type back into the hash.
                if (subItem.entityType >= 4 &&
                    subItem.entityType != 14 &&
                    subItem.entityType != 20 &&
                    subItem.entityType != 21 &&
                    subItem.entityType != 28 &&
                    subItem.entityType != 23)
                {
                    if (subItem.entityType != 11 && subItem.entityType != 26 && subItem.entityType != 27)
                        break;
                    if (game.levelId == 0 && game.sceneId == 1)
                        continue;
                    if (game.levelId == 2 && game.sceneId == 1)
                        continue;
                    if (game.levelId != 5 || game.sceneId != 2)
                        break;
                }
            }
            enemy.enemyStatus = 0;
            enemy.enemySpecific_C0 = 0;
            // The palette line is set to the negated entity type.
            subItem.paletteLine = -subItem.entityType;

            subItem.objectMode = (int)ObjectMode.EnemyThrown;
            characterItem.status1 &= ~ObjectStatus1.b7_Vulnerable;
            // Sets the thrown-in entrance: velocity3.y of -224 units, a random x speed, a fixed
            // animation id applied at once, and a facing chosen from the parity of randomNumber.
            characterItem.velocity3.y = 0x10000 * -224;
            enemyCharacter.knockedAndThrownVelocityX = game.GetRandomValue_1(3);
            subItem.nextAnimationId = 0x28;
            subItem.currentAnimationId = subItem.nextAnimationId;
            subItem.IsFacingRight = game.randomNumber % 2 == 0;
        }

        /// <summary>
        /// Returns the object index of a free enemy slot, or -1, and clears the slot it finds.
        /// Below Impossible14 the slots in play are limited to 4 plus the active player count, and
        /// at Difficultest to twice that limit minus one, each capped at Enemies.Count. For example
        /// two players allow 6 slots, or up to 10 at Difficultest. The limit is passed to
        /// IterateReverse.
        /// </summary>
        public int GetFreeEnemySlot(ref GameModel game, bool considerPlayersCount = true)
        {
            int enemiesSlotsLimit = Enemies.Count;
            if (considerPlayersCount && game.difficulty < (int)DifficultyMode.Impossible14)
            {
                enemiesSlotsLimit = Math.Min(enemiesSlotsLimit, 4 + GameController.GetNumberOfActivePlayers(in game));
                if (game.difficulty == (int)DifficultyMode.Difficultest)
                    enemiesSlotsLimit = Math.Min(Enemies.Count, (enemiesSlotsLimit - 1) * 2);
            }

            int freeEnemy = -1;
            game.enemies.IterateReverse(ref game, enemiesSlotsLimit, (ref GameModel game, ref EnemyModel enemy) =>
            {
                if (!enemy.IsActive)
                {
                    freeEnemy = enemy.characterModel.itemModel.subItemModel.objectIndex;
                    this.ClearEnemySlotData(ref enemy);
                    return false;
                }
                return true;
            }, true);

            return freeEnemy;
        }

        /// <summary>
        /// Resets the whole enemy to default but keeps its objectIndex and enemySpecific_C0. Every
        /// id field is then set to -1, meaning none, including nextAnimationId, and
        /// hasJustTeleported is set.
        /// </summary>
        private void ClearEnemySlotData(ref EnemyModel enemy)
        {
            int objectIndex = enemy.characterModel.itemModel.subItemModel.objectIndex;
            int enemySpecific = enemy.enemySpecific_C0;
            enemy = default;
            enemy.enemySpecific_C0 = enemySpecific;
            ref CharacterModel characterModel = ref enemy.characterModel;
            ref ItemModel itemModel = ref characterModel.itemModel;
            ref SubItemModel subItemModel = ref itemModel.subItemModel;

            subItemModel.objectIndex = objectIndex;
            enemy.homingTargetId = -1;
            characterModel.attackedCharacterId = -1;
            characterModel.attackerCharacterId = -1;
            characterModel.previousAttackedCharacterId_1 = -1;
            characterModel.previousAttackedCharacterId_2 = -1;
            characterModel.previousAttackedCharacterId_3 = -1;
            characterModel.lastAttackedCharacterId = -1;
            itemModel.heldItemId = -1;
            subItemModel.nextAnimationId = -1;
            subItemModel.referencedObjectId = -1;
            itemModel.containedItemPackHash = -1;
            itemModel.containedItemEntityId = -1;
            itemModel.invincibilityTimer = 0;
            subItemModel.hasJustTeleported = true;
        }

        /// <summary>
        /// Turns a screen-space cue position into a world position. A y of 0 means: use the y of
        /// the first player found in a mode between Falling and ShowingIntroduction, or camera y +
        /// 192 if none is. Edge x values (at most 8 or at least 312) are pushed out by
        /// HalfScreenExtraWidth, negative ones left and the rest right, and elevator scenes shift
        /// every other x right. Finally camera x is subtracted. For example x 320 with camera x
        /// -400 gives 320 + HalfScreenExtraWidth + 400.
        /// </summary>
        private void MakeSpawnPositionRelativeToScreen(ref GameModel game, ref IntVector2Model spawnPosition)
        {
            if (spawnPosition.y == 0)
            {
                // Aligns spawn position to Y of the first available player
                int playerYPosition = int.MaxValue;
                game.players.Iterate(ref game, (ref GameModel game, ref PlayerModel player) =>
                {
                    ref var character = ref player.characterModel;
                    ref var item = ref character.itemModel;
                    ref var subItem = ref item.subItemModel;
                    if (subItem.objectMode > (int)ObjectMode.Falling && subItem.objectMode < (int)ObjectMode.ShowingIntroduction)
                    {
                        playerYPosition = item.position.y >> 16;
                        return false;
                    }
                    return true;
                }, false);
                if (playerYPosition == int.MaxValue)
                    playerYPosition = game.cameraPosition.y + 192;
                spawnPosition.y = playerYPosition;
            }

            SceneData scene = ContentPacks.GetScene(in game);
            if (spawnPosition.x <= 8 || spawnPosition.x >= 312)
            {
                int addedX = GameModel.HalfScreenExtraWidth;
                spawnPosition.x += spawnPosition.x < 0 ? -addedX : addedX;
            }
            else if (scene.StartOffsetType == SceneStartOffsetType.Stage7ElevatorStartOffset)
                spawnPosition.x += GameModel.HalfScreenExtraWidth;

            spawnPosition.x -= game.cameraPosition.x;
        }

        /// <summary>
        /// Counts sub-item slots whose IsActive is false.
        /// </summary>
        public int GetNumberOfFreeSubItemSlots(ref GameModel game)
        {
            int freeSubItems = 0;
            game.subItems.Iterate((ref SubItemModel subItem) =>
            {
                if (!subItem.IsActive)
                    freeSubItems++;
                return true;
            }, true);
            return freeSubItems;
        }

        /// <summary>
        /// Searches from the highest sub-item slot down and returns the first inactive one, or -1.
        /// It resets that slot's animation, visibility and teleport flags so the caller starts from
        /// a known state.
        /// </summary>
        public int GetFreeSubItemSlot(ref GameModel game)
        {
            int freeSubItemIndex = -1;
            game.subItems.IterateReverse((ref SubItemModel subItem) =>
            {
                if (!subItem.IsActive)
                {
                    freeSubItemIndex = subItem.objectIndex;
                    subItem.currentAnimationId = -1;
                    subItem.ignoreRendering = false;
                    subItem.hasJustTeleported = true;
                    return false;
                }
                return true;
            }, true);

            return freeSubItemIndex;
        }

        /// <summary>
        /// Searches items in order and returns the first inactive slot's object index, or -1. It
        /// resets the velocities, status flags, links, palette and contents of that slot before
        /// returning, so the caller only fills in what the cue sets.
        /// </summary>
        public int GetFreeItemSlot_10F6C(ref GameModel game)
        {
            int freeItemIndex = -1;
            game.items.Iterate(ref game, (ref GameModel game, ref ItemModel item) =>
            {
                if (!item.IsActive)
                {
                    ref SubItemModel subItem = ref item.subItemModel;

                    subItem.currentAnimationId = -1;
                    item.velocity2 = new IntVector2Model();
                    item.velocity3 = new IntVector2Model();
                    item.status1 = 0;
                    item.status5 = 0;
                    item.status4 = 0;
                    subItem.ignoreRendering = false;
                    subItem.referencedObjectId = -1;
                    subItem.customZOrder = 0;
                    freeItemIndex = subItem.objectIndex;
                    subItem.paletteLine = 0;
                    item.containedItemPackHash = -1;
                    item.containedItemEntityId = -1;
                    subItem.hasJustTeleported = true;
                    item.heldItemId = -1;

                    return false;
                }
                return true;
            }, true);
            return freeItemIndex;
        }

        /// <summary>
        /// Counts items with entity type 30 or above, whether or not they are active.
        /// </summary>
        public int GetNumberOfUsedPickableItemSlots(ref GameModel game)
        {
            int occupiedSlots = 0;
            game.items.Iterate(ref game, (ref GameModel game, ref ItemModel item) =>
            {
                if (item.subItemModel.entityType >= 30)
                    occupiedSlots++;
                return true;
            }, false);
            return occupiedSlots;
        }

        /// <summary>
        /// Steps every item, then adds its velocity2 to its position and clears velocity2, so
        /// velocity2 is a one-frame displacement that must be written again each frame. Items with
        /// a code id below 30 run enemy logic. Others run the move controller for their code id
        /// minus 30, chosen by objectMode / 2 - 1. For example mode 4 selects entry 1, and modes 0
        /// and 1 select none and log a warning.
        /// </summary>
        public void UpdateItems(IUpdateFrameControllableInfo frameInfo)
        {
            ref GameModel game = ref frameInfo.EditableGameState;

            game.items.Iterate(ref game, (ref GameModel gameState, ref ItemModel item) =>
            {
                ref var subItem = ref item.subItemModel;
                if (subItem.CodeId < 30) // is Enemy-like
                    this.HandleItemLikeAnEnemy(frameInfo, ref item);
                else
                {
                    int itemId = subItem.CodeId - 30;
                    int knocDownIndex = subItem.objectMode / 2 - 1;
                    var itemControllers = ItemsMoves.movesControllers[itemId];
                    if (itemControllers != null && knocDownIndex >= 0 && knocDownIndex < itemControllers.Length)
                        itemControllers[knocDownIndex]?.UpdateMove(frameInfo, ref item);
                    else
                        Debug.LogWarning($"No controller found for item {subItem.entityType}, mode #{subItem.objectMode} (max {(itemControllers?.Length ?? 0) * 2})");
                }

                item.position += item.velocity2;
                // screenPosition is always the position plus the velocity3 offset, recomputed
                // after the move.
                subItem.screenPosition = item.position + item.velocity3;
                item.velocity2 = new IntVector2Model();

                return true;
            }, false);
        }

        /// <summary>
        /// Runs enemy move logic on a plain item by wrapping it in a temporary EnemyModel with a
        /// new controller and copying the item part back. Any enemy fields the move sets are
        /// dropped when the call returns. Items in NotStarted2 are skipped.
        /// </summary>
        private void HandleItemLikeAnEnemy(IUpdateFrameControllableInfo frameInfo, ref ItemModel item)
        {
            if (item.subItemModel.objectMode == (int)ObjectMode.NotStarted2)
                return;

            EnemyModel enemy = new EnemyModel();
            enemy.characterModel.itemModel = item;
            EnemyController.CallEnemySpecificMove(frameInfo, ref enemy, new EnemyController());
            item = enemy.characterModel.itemModel;
        }

        /// <summary>
        /// Frees the chain of sub-items linked through referencedObjectId, starting from this
        /// sub-item's link, which is cut first. Each linked sub-item is reset to default except its
        /// objectIndex, after its own link has been read, so the walk ends at the first -1.
        /// </summary>
        public void ClearReferencedItems_570A(ref GameModel game, ref SubItemModel subItem)
        {
            int referencedItem = subItem.referencedObjectId;
            subItem.referencedObjectId = -1;
            while (referencedItem != -1)
            {
                game.ActOnSubItem(referencedItem, (ref GameModel game, ref SubItemModel subItem) =>
                {
                    referencedItem = subItem.referencedObjectId;
                    int objectIndex = subItem.objectIndex;
                    subItem = new SubItemModel();
                    subItem.objectIndex = objectIndex;
                    subItem.referencedObjectId = -1;
                });
            }
        }

        /// <summary>
        /// Checks a projectile against players when friendly damage is on or its holder
        /// (heldItemId) is not a player, and against enemies when enemies may hit each other or the
        /// item lacks b1_EffectPlayersOnly. Each scan stops at the first character hit.
        /// </summary>
        public void CheckProjectileHit_4B92(IUpdateFrameControllableInfo frameInfo, ref ItemModel item)
        {
            ref GameModel game = ref frameInfo.EditableGameState;

            int itemId = item.subItemModel.objectIndex;
            if (GameSessionConfiguration.HasFriendlyDamage || !GameModel.IsPlayer(item.heldItemId))
            {
                game.players.Iterate(ref game, (ref GameModel game, ref PlayerModel player) =>
                {
                    return this.CheckProjectileHittingCharacter(frameInfo, ref player.characterModel, itemId);
                }, false);
            }

            if (GameSessionConfiguration.data.hasEnemiesHittingEachOther || !item.status4.HasFlag(ObjectStatus4.b1_EffectPlayersOnly))
            {
                game.enemies.Iterate(ref game, (ref GameModel game, ref EnemyModel enemy) =>
                {
                    return this.CheckProjectileHittingCharacter(frameInfo, ref enemy.characterModel, itemId);
                }, false);
            }
        }

        /// <summary>
        /// Returns true to keep scanning and false once this character is hit. The projectile's
        /// owner, screen position, depth y, lifetime (held in velocity.y), box and facing are
        /// copied out first, because the character's ref locals cannot be used inside that
        /// callback. The owner itself, invincible targets and targets without b7_Vulnerable are
        /// never hit.
        /// </summary>
        private bool CheckProjectileHittingCharacter(IUpdateFrameControllableInfo frameInfo, ref CharacterModel character, int itemId)
        {
            ref GameModel game = ref frameInfo.EditableGameState;

            ref var item = ref character.itemModel;
            ref var subItem = ref item.subItemModel;

            int ownerIndex = 0;
            IntVector2Model screenPos = new IntVector2Model();
            int posY = 0;
            int lifetime = 0;
            BoundingBox collisionBox = new BoundingBox();
            bool isWeaponFacingRight = false;
            game.ActOnItem(itemId, (ref GameModel game, ref ItemModel item) =>
            {
                ownerIndex = item.heldItemId;
                screenPos = item.subItemModel.screenPosition >> 16;
                posY = item.position.y;
                lifetime = item.velocity.y;
                collisionBox = item.CollisionBox;
                isWeaponFacingRight = item.subItemModel.IsFacingRight;
            });

            if (subItem.objectIndex == ownerIndex || item.invincibilityTimer != 0 || !item.status1.HasFlag(ObjectStatus1.b7_Vulnerable))
                return true;

            if (!CharacterController.AreInSameLine(in item, posY, collisionBox.depth))
                return true;

            // Box widths act as half-widths around each center: the hit needs -(tw + pw) <= tx -
            // px < tw + pw. For example projectile x 100, projectile width 8 and target width 16
            // accept target x from 76 to 123.
            int d0 = (subItem.screenPosition.x >> 16) + item.CollisionBox.rect.width;
            int _734A_LabelDuringE050 = screenPos.x - collisionBox.rect.width;
            d0 -= _734A_LabelDuringE050;
            if (d0 < 0)
                return true;

            _734A_LabelDuringE050 = collisionBox.rect.width * 2;
            _734A_LabelDuringE050 += item.CollisionBox.rect.width * 2;
            if (d0 >= _734A_LabelDuringE050)
                return true;

            // The same test on y, except the upper bound adds the target's height only when its
            // velocity3.y is zero. This gives a target with zero velocity3.y a taller band toward
            // larger y.
            d0 = (subItem.screenPosition.y >> 16) + item.CollisionBox.rect.height;
            _734A_LabelDuringE050 = screenPos.y - collisionBox.rect.height;
            d0 -= _734A_LabelDuringE050;
            if (d0 < 0)
                return true;

            _734A_LabelDuringE050 = collisionBox.rect.height * 2;
            _734A_LabelDuringE050 += item.CollisionBox.rect.height;
            if (item.velocity3.y == 0)
            {
                _734A_LabelDuringE050 += item.CollisionBox.rect.height;
            }
            if (d0 >= _734A_LabelDuringE050)
                return true;

            // A hit sets 8 frames of hit pause on both target and projectile, knocks the target
            // down facing away from the projectile's facing, records 8 damage, marks the
            // projectile as attacking, and schedules a hit sound at the target's index.
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b2_IsBeingHit);
            d0 = 8;
            item.customHitPauseDelayFrames += d0;
            item.hitPauseTimer = d0;
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b6_IsKnockedDown);
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b0_WasHitFromRight, !isWeaponFacingRight);
            character.damageTaken = d0;

            game.ActOnItem(itemId, (ref GameModel game, ref ItemModel item) =>
            {
                item.customHitPauseDelayFrames += d0;
                item.hitPauseTimer = d0;
                FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b3_IsAttacking);
            });

            var itemIndex = subItem.objectIndex;
            frameInfo.Schedule(() =>
            {
                return new AudioEffect(itemIndex,
                ContentPacks.OriginalPackHash,
                "SE15",
                AudioEffect.Channel.sfx,
                false);
            }, delay: 0);

            bool canUpdateHealth = false;

            // Without improvements canUpdateHealth stays false, so the health display is not
            // refreshed here. With them, an owner that is neither grabbing nor grabbed takes this
            // target as its attackedCharacterId. The exception is when the owner is attacking a
            // character that is still active, still names the owner as attacker, and is not
            // vulnerable.
            if (GameSessionConfiguration.data.hasImprovements)
            {
                game.ActOnCharacter(ownerIndex, (ref GameModel game, ref CharacterModel character) =>
                {
                    if (!character.itemModel.status1.HasFlag(ObjectStatus1.b5_IsGrabbing) &&
                        !character.itemModel.status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed))
                    {
                        bool canReplaceAttacker = true;
                        if (character.attackedCharacterId != -1 && character.itemModel.status1.HasFlag(ObjectStatus1.b3_IsAttacking))
                        {
                            game.ActOnCharacter(character.attackedCharacterId, (ref GameModel game, ref CharacterModel character) =>
                            {
                                canReplaceAttacker = !character.IsActive || character.attackerCharacterId != ownerIndex || character.itemModel.status1.HasFlag(ObjectStatus1.b7_Vulnerable);
                            });
                        }
                        if (canReplaceAttacker)
                        {
                            character.attackedCharacterId = itemIndex;
                            canUpdateHealth = true;
                        }
                    }
                });
            }

            if (canUpdateHealth)
            {
                character.attackerCharacterId = ownerIndex;
                CharacterController.UpdateVisualHealth(frameInfo, in character, ownerIndex, updateVisualHealth: true);
            }

            // Hits from a player-owned projectile schedule DoBaseball, and also HomeRun when the
            // projectile's lifetime value is under 150.
            if (GameModel.IsPlayer(ownerIndex))
            {
                frameInfo.ScheduleTrigger(() =>
                {
                    return new AchievementTrigger(AchievementsService.Achievement.DoBaseball);
                }, 0);
                if (lifetime < 150)
                {
                    frameInfo.ScheduleTrigger(() =>
                    {
                        return new AchievementTrigger(AchievementsService.Achievement.HomeRun);
                    }, 0);
                }
            }

            return false;
        }
    }
}
