/*
 * Runs Shiva's boss behaviour one update at a time: each class is an IEnemyMoveController whose
 * UpdateMove reads and edits the shared GameModel, Shiva's item and sub item, and the other
 * fighter reached through attackerCharacterId or attackedCharacterId inside ActOnItem or
 * ActOnSubItem callbacks. A state is left by writing a new animation and objectMode, often with
 * modeTimer or another counter loaded for the next state. Shared static helpers such as
 * ReturnToStanding_1FF20, ReturnToStanding_1FDCE, DefSpecial_202AE, HasLanded_20528,
 * CheckJumpKickOrJumpPunch_2058E and HitTheFloor_2002E keep entry and exit steps alike across
 * controllers. Motion uses velocity as speed, velocity2.x as the horizontal step and velocity3.y
 * as height, which is negative while airborne, with 1 << 16 as one unit.
 */
namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Runs while Shiva is held from behind: before the throw starts he waits and may break free
    /// through DefSpecial_202AE, and once it starts he picks a slam animation that depends on the
    /// grabber's CodeId.
    /// </summary>
    public class ShivaBeingBackGrabbedController_20258 : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref CharacterModel enemyCharacter = ref enemy.characterModel;
            ref ItemModel enemyItem = ref enemyCharacter.itemModel;
            ref SubItemModel enemySubItem = ref enemyItem.subItemModel;
            // Without b7_InitiateThrow the grabber has not thrown yet, so the hold branch runs and
            // always returns before the throw setup further down.
            if (!enemyItem.status5.HasFlag(ObjectStatus5.b7_InitiateThrow))
            {
                bool opponentIsGrabbing = false;
                bool opponentIsMode1C = false;
                // The grabber's item can only be reached inside the callback, so the two facts are
                // copied out into locals; both start false, so any fact the callback does not set
                // counts as not grabbing.
                game.ActOnItem(enemyCharacter.attackerCharacterId, (ref GameModel game, ref ItemModel item) =>
                {
                    opponentIsGrabbing = item.status1.HasFlag(ObjectStatus1.b5_IsGrabbing);
                    opponentIsMode1C = item.subItemModel.objectMode == 28;
                });
                // If the grabber has let go, Shiva goes back to idle through the back grab
                // controller's helper and nothing else runs this update.
                if (!opponentIsGrabbing)
                {
                    ShivaBackGrabController_1FCFC.ReturnToIddle_1FDCE(frameInfo, ref enemy, controller);
                    return;
                }
                // A hit during the hold comes before the escape countdown; when CheckBeingHit
                // reports true the update ends here.
                if (controller.CheckBeingHit(frameInfo, ref enemyCharacter))
                {
                    return;
                }
                // The escape counter only moves on updates where the grabber's objectMode is 28;
                // in any other mode the hold goes on with the counter unchanged.
                if (!opponentIsMode1C)
                {
                    return;
                }
                // Pre-decrement: if the counter holds 2, the qualifying updates take it to 1, then
                // 0, then -1, so the escape fires on the third one.
                if (--enemy.abadedeSpecificTargetId_C8 < 0)
                {
                    DefSpecial_202AE(ref game, ref enemy);
                }
                return;
            }
            // The throw has started: Shiva takes objectMode 18, loses any hit pause and drops his
            // weapon before the slam animation is chosen.
            enemySubItem.objectMode = 18;
            enemyItem.hitPauseTimer = 0;
            CharacterController.DisposeWeapon(ref game, ref enemyCharacter);
            // opponentCodeId starts at 0, so a value the callback never writes lands in the same
            // branch as CodeId 0.
            int opponentCodeId = 0;
            game.ActOnSubItem(enemyCharacter.attackerCharacterId, (ref GameModel game, ref SubItemModel subitem) =>
            {
                opponentCodeId = subitem.CodeId;
            });
            AnimationId animationId;
            // CodeId 0 or 2 gives i28_BackSlammedByMax and every other value gives
            // i26_BackSlammedByAxel; for example, CodeId 1 gets i26.
            if (opponentCodeId == 0 || opponentCodeId == 2)
            {
                animationId = AnimationId.i28_BackSlammedByMax;
            }
            else
            {
                animationId = AnimationId.i26_BackSlammedByAxel;
            }
            enemySubItem.SetAnimation(animationId);
        }
        /// <summary>
        /// Shiva's escape from a hold, shared by the front and back grabbed controllers: his
        /// being-grabbed flag is cleared, invincibilityTimer is set to 25, the special animation
        /// and objectMode 40 are set, and the grabber's b5_IsGrabbing is cleared so both sides of
        /// the hold drop in the same update.
        /// </summary>
        public static void DefSpecial_202AE(ref GameModel game, ref EnemyModel enemy)
        {
            ref CharacterModel character = ref enemy.characterModel;
            ref ItemModel EnemyItem = ref character.itemModel;
            ref SubItemModel enemySubItem = ref character.itemModel.subItemModel;
            FlagUtilities.SetFlag(ref EnemyItem.status1, ObjectStatus1.b4_IsBeingGrabbed, false);
            EnemyItem.invincibilityTimer = 25;
            enemySubItem.SetAnimation(AnimationId.i3E_DefSpecialByShiva);
            enemySubItem.objectMode = 40;
            game.ActOnItem(character.attackerCharacterId, (ref GameModel game, ref ItemModel attackerItem) =>
            {
                FlagUtilities.SetFlag(ref attackerItem.status1, ObjectStatus1.b5_IsGrabbing, false);
            });
        }
    }
    /// <summary>
    /// Front-hold version of the back grabbed controller: the escape counter runs while the
    /// grabber's objectMode is 26, and a throw sets objectMode 16 and picks one of three
    /// animations.
    /// </summary>
    public class ShivaBeingFrontGrabbedController_201DA : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref CharacterModel enemyCharacter = ref enemy.characterModel;
            ref ItemModel enemyItem = ref enemyCharacter.itemModel;
            ref SubItemModel enemySubItem = ref enemyItem.subItemModel;
            if (!enemyItem.status5.HasFlag(ObjectStatus5.b7_InitiateThrow))
            {
                bool opponentIsGrabbing = false;
                // Same copy-out pattern as the back hold; only the grabber mode being tested
                // differs.
                bool isOpponentObjectMode1A = false;
                game.ActOnItem(enemyCharacter.attackerCharacterId, (ref GameModel game, ref ItemModel item) =>
                {
                    opponentIsGrabbing = item.status1.HasFlag(ObjectStatus1.b5_IsGrabbing);
                    isOpponentObjectMode1A = item.subItemModel.objectMode == 26;
                });
                if (!opponentIsGrabbing)
                {
                    ShivaBackGrabController_1FCFC.ReturnToIddle_1FDCE(frameInfo, ref enemy, controller);
                    return;
                }
                if (controller.CheckBeingHit(frameInfo, ref enemyCharacter))
                {
                    return;
                }
                if (!isOpponentObjectMode1A)
                {
                    return;
                }
                // Shares the escape counter and the escape routine with the back hold, so a front
                // hold and a back hold count down the same field.
                if (--enemy.abadedeSpecificTargetId_C8 < 0)
                {
                    ShivaBeingBackGrabbedController_20258.DefSpecial_202AE(ref game, ref enemy);
                }
                return;
            }
            // Unlike the back slam's objectMode 18, a front throw moves Shiva to objectMode 16.
            enemySubItem.objectMode = 16;
            enemyItem.hitPauseTimer = 0;
            CharacterController.DisposeWeapon(ref game, ref enemyCharacter);
            int opponentCodeId = 0;
            // Both locals keep these defaults if the callback does not write them, which sends the
            // choice below to its last branch.
            AnimationId opponentNextAnimation = AnimationId.i0_Standing;
            game.ActOnSubItem(enemyCharacter.attackerCharacterId, (ref GameModel game, ref SubItemModel subitem) =>
            {
                opponentCodeId = subitem.CodeId;
                opponentNextAnimation = (AnimationId)subitem.nextAnimationId;
            });
            // The tests run in order on the grabber's next animation: CodeId 2 with an id at or
            // past i4E gives i2A, CodeId 0 with an id at or past i50 gives i2C, and anything else
            // gives i24. For example, CodeId 1 always ends on i24_FrontSlammedByMax.
            if (opponentCodeId == 2 && opponentNextAnimation >= AnimationId.i4E_ThrownByBlaze)
            {
                enemySubItem.SetAnimation(AnimationId.i2A_FrontSlammedByBlaze);
            }
            else if (opponentCodeId == 0 && opponentNextAnimation >= AnimationId.i50_ThrownByMax)
            {
                enemySubItem.SetAnimation(AnimationId.i2C_ThrownByMax);
            }
            else
            {
                enemySubItem.SetAnimation(AnimationId.i24_FrontSlammedByMax);
            }
        }
    }
    public partial class ShivaBeingHitController_2076A : IEnemyMoveController
    {
        /// <summary>
        /// Forwards to the static Update, which holds the logic so it can be called without an
        /// instance.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            Update(frameInfo, ref enemy, controller);
        }
        /// <summary>
        /// Hit stun: a new hit or a grab takes over; once the hit animation ends Shiva goes on
        /// into the grabbed pose if he is held, or back to standing.
        /// </summary>
        public static void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref CharacterModel enemyCharacter = ref enemy.characterModel;
            ref ItemModel enemyItem = ref enemyCharacter.itemModel;
            ref SubItemModel enemySubItem = ref enemyItem.subItemModel;
            // A new hit or grab is handled before the animation check, so each fresh hit restarts
            // the stun and the rest is skipped.
            if (controller.CheckHitsAndGrabs(frameInfo, ref enemyCharacter))
            {
                return;
            }
            if (!enemySubItem.IsAnimationOver())
            {
                return;
            }
            // Still being held when the hit animation ends puts Shiva in objectMode 12 with the
            // front-grabbed pose; this is checked before standing so a held Shiva is not let go
            // here.
            if (enemyItem.status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed))
            {
                enemySubItem.SetAnimation(AnimationId.iC_BeingFrontGrabbed);
                enemySubItem.objectMode = 12;
                return;
            }
            ShivaFinalCrashController_20672.ReturnToStanding_1FF20(ref enemy);
        }
    }
    public class ShivaBlockController_20174 : IEnemyMoveController
    {
        /// <summary>
        /// Holds the guard set up by the standing controller for modeTimer (15) frames; a blocked
        /// hit only restarts the guard animation. Then the guard drops and Shiva stands.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref ItemModel enemyItem = ref enemy.characterModel.itemModel;
            if (controller.CheckHitsAndGrabs(frameInfo, ref enemy.characterModel))
            {
                return;
            }
            // From 15, the updates take modeTimer to 14 down to 0 and keep the guard; the 16th
            // update reaches -1 and ends it, and the standing reset then puts the timer back to 0.
            if (--enemy.modeTimer >= 0)
            {
                return;
            }
            // ReturnToStanding_1FF20 does not touch status5, so the blocking flag has to be
            // cleared here or it would stay set while standing.
            FlagUtilities.SetFlag(ref enemyItem.status5, ObjectStatus5.b0_IsBlocking, false);
            ShivaFinalCrashController_20672.ReturnToStanding_1FF20(ref enemy);
        }
    }
    /// <summary>
    /// The dash started by ShivaPrepareToDashController_203F4: each update moves Shiva at
    /// velocity.x turned to his facing and adds lastAttackedCharacterId to that speed. It ends with
    /// the stopping animation (objectMode 52) when modeTimer runs out, or with a stomp (objectMode
    /// 56) when a player is in range.
    /// </summary>
    public class ShivaDashController_20442 : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            _ = frameInfo.Controller;
            ref GameModel game = ref frameInfo.EditableGameState;
            ref CharacterModel enemyCharacter = ref enemy.characterModel;
            ref ItemModel enemyItem = ref enemyCharacter.itemModel;
            ref SubItemModel enemySubItem = ref enemyItem.subItemModel;
            if (controller.CheckHitsAndGrabs(frameInfo, ref enemyCharacter))
            {
                return;
            }
            // Only the step that lands exactly on 0 ends the dash; from the 40 set by the prepare
            // state, that is the 40th update.
            if (--enemy.modeTimer == 0)
            {
                // In these states lastAttackedCharacterId holds the amount added to velocity.x
                // each update; -32768 is half of 1 << 16, so the stopping slide slows by half a
                // unit per update.
                enemyCharacter.lastAttackedCharacterId = -32768;
                enemySubItem.SetAnimation(AnimationId.i1E_Stopping);
                enemySubItem.objectMode = 52;
                return;
            }
            // The step takes the speed from before this update's change, and velocity.x stays a
            // magnitude that is flipped below for a left-facing Shiva; at 5 << 16 the step is
            // 327680 or -327680.
            enemyItem.velocity2.x = enemyItem.velocity.x;
            enemyItem.velocity.x += enemyCharacter.lastAttackedCharacterId;
            if (!enemySubItem.IsFacingRight)
            {
                enemyItem.velocity2.x = -enemyItem.velocity2.x;
            }
            Gameplay.EnemyController.CheckDistanceData enemyDistanceData = default;
            // A stomp needs a player found with a vertical gap of at most 8 and a horizontal gap
            // above 90 and at most 110. For example, x 100 and y 5 stomps, while x 90 or y 9 keeps
            // dashing.
            if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref enemyDistanceData, true) || enemyDistanceData.distance_d2_d3.y > 8 || enemyDistanceData.distance_d2_d3.x <= 90 || enemyDistanceData.distance_d2_d3.x > 110)
            {
                return;
            }
            // -49152 is three quarters of 1 << 16, so the stomp's slide slows faster than the
            // plain stop's -32768.
            enemyCharacter.lastAttackedCharacterId = -49152;
            enemySubItem.SetAnimation(AnimationId.i3C_ShivaStomp);
            enemySubItem.objectMode = 56;
            // The index is copied to a local because a lambda cannot capture a ref local such as
            // enemySubItem; the sound is scheduled with delay 0.
            int enemyId = enemySubItem.objectIndex;
            frameInfo.Schedule((() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "45", AudioEffect.Channel.voice, false)), 0);
        }
    }
    public class ShivaFinalCrashController_20672 : IEnemyMoveController
    {
        /// <summary>
        /// The stomp that ends a dash: the slide brakes at 0.75 px per frame (set by the dash)
        /// while the stomp hits whoever it meets, and Shiva stands once both have ended.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref CharacterModel enemyCharacter = ref enemy.characterModel;
            if (controller.CheckHitsAndGrabs(frameInfo, ref enemyCharacter))
            {
                return;
            }
            // The stomp checks for hits on every update that was not interrupted, before the brake
            // is applied.
            controller.CheckHittingEntities_4FB2(frameInfo, ref enemyCharacter, true, false, false);
            // && evaluates left to right, so Brake_204D6 runs on every update and the animation
            // end is only tested once the brake reports true.
            if (ShivaStopDashController_204D0.Brake_204D6(ref enemy) && enemyCharacter.itemModel.subItemModel.IsAnimationOver())
            {
                ReturnToStanding_1FF20(ref enemy);
            }
        }
        /// <summary>
        /// The common plain exit used by most Shiva states: standing animation, objectMode 2, and
        /// mode and modeTimer at 0. It leaves the status1 and status5 flags as they are, unlike
        /// ReturnToStanding_1FDCE.
        /// </summary>
        public static void ReturnToStanding_1FF20(ref EnemyModel enemy)
        {
            ref SubItemModel enemySubitem = ref enemy.characterModel.itemModel.subItemModel;
            enemySubitem.SetAnimation(AnimationId.i0_Standing);
            enemySubitem.objectMode = 2;
            enemy.mode = 0;
            enemy.modeTimer = 0;
        }
    }
    /// <summary>
    /// Runs while Shiva holds a player from the front: a hit on him comes first, a hold lost on
    /// either side releases him, and otherwise modeTimer counts down to the change to objectMode
    /// 42.
    /// </summary>
    public class ShivaFrontGrabController_1FCBC : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref CharacterModel enemyCharacter = ref enemy.characterModel;
            ref ItemModel enemyItem = ref enemyCharacter.itemModel;
            ref SubItemModel enemySubItem = ref enemyItem.subItemModel;
            if (controller.CheckBeingHit(frameInfo, ref enemyCharacter))
            {
                return;
            }
            bool isTargetBeingGrabbed = false;
            // Here the other fighter is attackedCharacterId, the one Shiva grabbed, while the
            // grabbed controllers look at attackerCharacterId.
            game.ActOnItem(enemyCharacter.attackedCharacterId, (ref GameModel game, ref ItemModel item) =>
            {
                isTargetBeingGrabbed = item.status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed);
            });
            // The hold goes on only while Shiva still has b5_IsGrabbing and the target still has
            // b4_IsBeingGrabbed; losing either flag ends it.
            if (!enemyItem.status1.HasFlag(ObjectStatus1.b5_IsGrabbing) || !isTargetBeingGrabbed)
            {
                ReturnToStanding_1FDCE(ref enemy);
                return;
            }
            // Only the step that reaches exactly 0 moves on; every other update just keeps the
            // hold.
            if (--enemy.modeTimer != 0)
            {
                return;
            }
            // modeTimer is loaded with 3 for the state entered here.
            enemy.modeTimer = 3;
            enemySubItem.SetAnimation(AnimationId.i3A_ShivaBackGrabbed);
            enemySubItem.objectMode = 42;
        }
        /// <summary>
        /// The full release exit: Shiva becomes vulnerable, both of his grab flags are cleared, and
        /// then the same standing reset as ReturnToStanding_1FF20 runs. The target's flags are not
        /// changed here.
        /// </summary>
        public static void ReturnToStanding_1FDCE(ref EnemyModel enemy)
        {
            ref ItemModel enemyItem = ref enemy.characterModel.itemModel;
            ref SubItemModel enemySubItem = ref enemyItem.subItemModel;
            FlagUtilities.SetFlag(ref enemyItem.status1, ObjectStatus1.b7_Vulnerable, true);
            FlagUtilities.SetFlag(ref enemyItem.status1, ObjectStatus1.b4_IsBeingGrabbed, false);
            FlagUtilities.SetFlag(ref enemyItem.status1, ObjectStatus1.b5_IsGrabbing, false);
            enemySubItem.SetAnimation(AnimationId.i0_Standing);
            enemySubItem.objectMode = 2;
            enemy.mode = 0;
            enemy.modeTimer = 0;
        }
    }
    /// <summary>
    /// A grab attack on a held target: hit pause and a lost hold are handled first. While the
    /// animation plays it checks for hits, and after it ends modeTimer counts down to a jump over
    /// the target.
    /// </summary>
    public class ShivaGrabAttackController_202D8 : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref CharacterModel enemyCharacter = ref enemy.characterModel;
            ref ItemModel enemyItem = ref enemyCharacter.itemModel;
            ref SubItemModel enemySubItem = ref enemyItem.subItemModel;
            if (controller.CheckBeingHit(frameInfo, ref enemyCharacter))
            {
                return;
            }
            // Each non-zero hitPauseTimer freezes one update: starting at 3, three updates pass
            // before the logic below runs again.
            if (enemyItem.hitPauseTimer != 0)
            {
                enemyItem.hitPauseTimer--;
                return;
            }
            bool isTargetBeingGrabbed = false;
            game.ActOnItem(enemyCharacter.attackedCharacterId, (ref GameModel game, ref ItemModel item) =>
            {
                isTargetBeingGrabbed = item.status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed);
            });
            if (!isTargetBeingGrabbed)
            {
                ShivaFrontGrabController_1FCBC.ReturnToStanding_1FDCE(ref enemy);
                return;
            }
            // Every path inside this block returns, so the hit check at the end only runs while
            // the animation is still playing.
            if (enemySubItem.IsAnimationOver())
            {
                if (--enemy.modeTimer != 0)
                {
                    return;
                }
                int targetPosX = 0;
                game.ActOnItem(enemyCharacter.attackedCharacterId, (ref GameModel game, ref ItemModel item) =>
                {
                    targetPosX = item.position.x;
                });
                enemySubItem.objectMode = 44;
                enemySubItem.SetAnimation(AnimationId.i6_GrabJump);
                // The horizontal gap to the target goes into velocity3.x; for example, the target
                // at x 300 and Shiva at 260 gives 40. The height -64 << 16 is -4194304, which is
                // airborne by the sign convention used in the jump code.
                enemyItem.velocity3.x = targetPosX - enemyItem.position.x;
                enemyItem.velocity3.y = -64 << 16;
                enemySubItem.hasJustTeleported = true;
                // In the same update the target is switched to the back-grabbed pose and
                // objectMode 14, so both fighters change state together.
                game.ActOnSubItem(enemyCharacter.attackedCharacterId, (ref GameModel game, ref SubItemModel subItem) =>
                {
                    subItem.SetAnimation(AnimationId.iE_BeingBackGrabbed);
                    subItem.objectMode = 14;
                });
                return;
            }
            controller.CheckHittingEntities_4FB2(frameInfo, ref enemyCharacter, true, false, false);
        }
    }
    public class ShivaInitializationController_1F69A : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref ItemModel enemyItem = ref enemy.characterModel.itemModel;
            ref SubItemModel enemySubitem = ref enemyItem.subItemModel;
            bool previousMode;
            // The old mode is saved before it is zeroed, because it decides between a plain
            // restart and the entrance.
            previousMode = enemy.mode != 0;
            enemy.mode = 0;
            // shivaSpecific_B0 is reset to -1 on both paths.
            enemy.shivaSpecific_B0 = -1;
            // A non-zero mode skips the entrance: the executing flag is cleared, Shiva stands, and
            // the standing controller runs in this same update; if Instance is null, the
            // null-conditional call does nothing.
            if (previousMode)
            {
                FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
                enemySubitem.objectMode = 2;
                enemySubitem.SetAnimation(AnimationId.i0_Standing);
                ShivaStandingController_1F800.Instance?.UpdateMove(frameInfo, ref enemy, controller);
                return;
            }
            // First entry: Shiva is made not vulnerable and put in the jump pose (objectMode 32),
            // nudged by 1 << 16 on x and 6 << 16 on y, and the wait step runs at once. The
            // entrance landing turns vulnerability back on.
            FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b3_ActivateInvincibilityTimer, true);
            FlagUtilities.SetFlag(ref enemyItem.status1, ObjectStatus1.b7_Vulnerable, false);
            enemySubitem.objectMode = 32;
            enemySubitem.SetAnimation(AnimationId.i42_ShivaJump);
            enemySubitem.screenPosition.x += 1 << 16;
            enemySubitem.screenPosition.y += 6 << 16;
            ShivaWaitToEnterController_1FDFC.Update(frameInfo, ref enemy, controller);
        }
    }
    public class ShivaInvincibleAttackController_207E6 : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref ItemModel enemyItem = ref enemy.characterModel.itemModel;
            // The timer is rewritten to 2 on every update, before EnemyAttackController.Update
            // runs the attack itself.
            enemyItem.invincibilityTimer = 2;
            EnemyAttackController.Update(frameInfo, ref enemy, controller);
        }
    }
    public class ShivaJumpAttackController_2063A : IEnemyMoveController
    {
        /// <summary>
        /// The jump kick or punch started from a jump: the arc goes on and the attack hits while
        /// in the air; after the landing frames Shiva stands.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref CharacterModel enemyCharacter = ref enemy.characterModel;
            ref ItemModel enemyItem = ref enemyCharacter.itemModel;
            if (controller.CheckBeingHit(frameInfo, ref enemyCharacter))
            {
                return;
            }
            // Landing is checked before the arc is advanced, so once landed the physics stop and
            // only the landing animation's end is awaited.
            if (ShivaJumpController_2051E.HasLanded_20528(ref enemyItem))
            {
                if (enemyItem.subItemModel.IsAnimationOver())
                {
                    ShivaFinalCrashController_20672.ReturnToStanding_1FF20(ref enemy);
                }
                return;
            }
            // The arc physics live in this helper, so it has to be called every airborne update;
            // its result is ignored, and in objectMode 54 it only moves the arc.
            CheckJumpKickOrJumpPunch_2058E(frameInfo, ref enemy, controller);
            controller.CheckHittingEntities_4FB2(frameInfo, ref enemyCharacter, true, false, false);
        }
        /// <summary>
        /// Advances the jump arc by one update with gravity 16384, a quarter of 1 &lt;&lt; 16. On
        /// landing it zeroes height and speeds, moves the animation to a landing frame, plays the
        /// landing sound and returns false. In the air it may start a jump attack, and it returns
        /// true only on the update that starts one.
        /// </summary>
        public static bool CheckJumpKickOrJumpPunch_2058E(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel enemyItem = ref enemy.characterModel.itemModel;
            ref SubItemModel enemySubitem = ref enemyItem.subItemModel;
            int entityId = enemySubitem.objectIndex;
            enemyItem.velocity2.x = enemyItem.velocity.x;
            // Height takes the old vertical speed before gravity is added: height -10 << 16 with
            // speed -4 << 16 becomes -14 << 16, and the speed becomes -245760, or -3.75 units.
            enemyItem.velocity3.y += enemyItem.velocity.y;
            enemyItem.velocity.y += 16384;
            if (enemyItem.velocity3.y >= 0)
            {
                enemyItem.velocity3.y = 0;
                enemyItem.velocity2.x = 0;
                enemyItem.velocity = IntVector2Model.zero;
                // Clearing the low bit makes animation ids 4 and 5 both jump to progress 0x68;
                // every other id goes to 0x5A.
                enemySubitem.currentAnimationFrameProgress = (enemySubitem.currentAnimationId & ~1) == 4 ? 0x68 : 0x5A;
                frameInfo.Schedule((() => new AudioEffect(entityId, ContentPacks.OriginalPackHash, "SE2", AudioEffect.Channel.sfx, true)), 0);
                return false;
            }
            // objectMode 54 means an attack is already under way; the arc above has still moved
            // this update.
            if (enemySubitem.objectMode == 54)
            {
                return false;
            }
            Gameplay.EnemyController.CheckDistanceData enemyDistanceData = default;
            // An attack needs a player within 9 vertically and 100 horizontally. For example, x 95
            // and y 3 gives the long attack with its voice, x 80 gives the short one, and x 101 or
            // y 10 gives none.
            if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref enemyDistanceData, false) || enemyDistanceData.distance_d2_d3.y > 9 || enemyDistanceData.distance_d2_d3.x > 100)
            {
                return false;
            }
            int animationId = (int)AnimationId.i36_ShivaJumpAttack;
            if (enemyDistanceData.distance_d2_d3.x > 90)
            {
                animationId = (int)AnimationId.i38_ShivaJumpAttackLong;
                frameInfo.Schedule((() => new AudioEffect(entityId, ContentPacks.OriginalPackHash, "29", AudioEffect.Channel.voice, false)), 0);
            }
            enemySubitem.SetAnimation(animationId);
            enemySubitem.objectMode = 54;
            return true;
        }
    }
    public class ShivaJumpController_2051E : IEnemyMoveController
    {
        /// <summary>
        /// The plain jump set up by Jump_1FBD2: the arc runs until a jump attack starts or Shiva
        /// lands; after the landing frames of the jump animation he stands.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref ItemModel enemyItem = ref enemy.characterModel.itemModel;
            if (controller.CheckBeingHit(frameInfo, ref enemy.characterModel))
            {
                return;
            }
            if (HasLanded_20528(ref enemyItem))
            {
                if (enemyItem.subItemModel.IsAnimationOver())
                {
                    ShivaFinalCrashController_20672.ReturnToStanding_1FF20(ref enemy);
                }
                return;
            }
            // Its result is ignored; a started attack shows up as objectMode 54.
            ShivaJumpAttackController_2063A.CheckJumpKickOrJumpPunch_2058E(frameInfo, ref enemy, controller);
        }

        /// <summary>
        /// The landing in CheckJumpKickOrJumpPunch_2058E zeroes the height and both speeds; a jump
        /// still going always has a speed, so this tells the two apart.
        /// </summary>
        public static bool HasLanded_20528(ref ItemModel enemyItem)
        {
            // All three must hold: a zero height with any speed left counts as still in the air.
            return enemyItem.velocity3.y >= 0 && enemyItem.velocity.x == 0 && enemyItem.velocity.y == 0;
        }
    }
    public class ShivaJumpEntranceController_1FE38 : IEnemyMoveController
    {
        /// <summary>
        /// Shiva's leap into the arena when Mr X sends him: the arc has 0x4000 gravity; on landing
        /// he becomes vulnerable and takes the fight to the players.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref ItemModel enemyItem = ref enemy.characterModel.itemModel;
            ref SubItemModel enemySubitem = ref enemyItem.subItemModel;
            enemyItem.velocity2.x = enemyItem.velocity.x;
            enemyItem.velocity3.y += enemyItem.velocity.y;
            enemyItem.velocity.y += 0x4000;
            // The first update whose new height is 0 or more is the landing; until then only the
            // arc moves.
            if (enemyItem.velocity3.y < 0)
            {
                return;
            }
            enemyItem.velocity3.y = 0;
            enemyItem.velocity2.x = 0;
            enemyItem.velocity = IntVector2Model.zero;
            // Landing undoes the entrance setup: the executing flag is cleared, Shiva is made
            // vulnerable with invincibilityTimer 20, and the landing sound plays.
            FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
            FlagUtilities.SetFlag(ref enemyItem.status1, ObjectStatus1.b7_Vulnerable, true);
            enemyItem.invincibilityTimer = 20;
            int entityId = enemySubitem.objectIndex;
            frameInfo.Schedule((() => new AudioEffect(entityId, ContentPacks.OriginalPackHash, "SE2", AudioEffect.Channel.sfx, true)), 0);
            ShivaFinalCrashController_20672.ReturnToStanding_1FF20(ref enemy);
        }
    }
    /// <summary>
    /// Handles Shiva knocked down or thrown. The stage is chosen by flags: no flag means the first
    /// flight, b2_MoveEnded means the bounce after an impact, and b3_IsLyingOnTheFloor means
    /// getting up. b7_InitiateThrow marks a throw, which brings damage or a safe landing on impact.
    /// </summary>
    public class ShivaKnockedOutController_1FF3C : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref CharacterModel enemyCharacter = ref enemy.characterModel;
            ref ItemModel enemyItem = ref enemyCharacter.itemModel;
            ref SubItemModel enemySubitem = ref enemyItem.subItemModel;
            // Hit pause freezes every stage until it runs out, one update per decrement.
            if (enemyItem.hitPauseTimer != 0)
            {
                enemyItem.hitPauseTimer--;
                return;
            }
            // Bounce after impact: HitTheFloor_2002E set b2_MoveEnded together with a height of
            // -1, so the airborne test below holds on the next update.
            if (enemyItem.status5.HasFlag(ObjectStatus5.b2_MoveEnded))
            {
                if (enemyItem.velocity3.y < 0)
                {
                    // The horizontal push is added to velocity2.x rather than assigned, away from
                    // the way Shiva faces, and uses the knock speed halved at each impact.
                    enemyItem.velocity2.x += ((enemySubitem.IsFacingRight ? -1 : 1) * enemyCharacter.knockedAndThrownVelocityX) << 16;
                    enemyItem.velocity3.y += enemyItem.velocity.y;
                    enemyItem.velocity.y += 0x4000;
                    // While the bounce is still rising the update ends here; once the vertical
                    // speed turns to 0 or more, the landing checks below run.
                    if (enemyItem.velocity.y < 0)
                    {
                        return;
                    }
                }
                // The stand-up starts only after the body is down and the lying animation has
                // ended; the flags then send later updates to LyingOnTheFloor_200C0.
                if (enemyItem.velocity3.y < 0 || !enemySubitem.IsAnimationOver())
                {
                    return;
                }
                enemySubitem.SetAnimation(AnimationId.i18_StandUp);
                FlagUtilities.SetFlag(ref enemyItem.status5, ObjectStatus5.b2_MoveEnded, false);
                FlagUtilities.SetFlag(ref enemyItem.status5, ObjectStatus5.b3_IsLyingOnTheFloor, true);
                enemyItem.velocity3.y = 0;
                return;
            }
            if (enemyItem.status5.HasFlag(ObjectStatus5.b3_IsLyingOnTheFloor))
            {
                LyingOnTheFloor_200C0(ref game, ref enemy);
                return;
            }
            // First flight: facing right pushes left. For example, num 3 facing right adds -3 <<
            // 16, or -196608, to velocity2.x.
            int num = enemyCharacter.knockedAndThrownVelocityX;
            enemyItem.velocity2.x += ((enemySubitem.IsFacingRight ? -num : num) << 16);
            enemyItem.velocity3.y += enemyItem.velocity.y;
            enemyItem.velocity.y += 0x4000;
            // Still in the air while rising or above the ground; only a thrown Shiva checks for
            // knocking other characters down on the way.
            if (enemyItem.velocity.y < 0 || enemyItem.velocity3.y < 0)
            {
                if (enemyItem.status5.HasFlag(ObjectStatus5.b7_InitiateThrow))
                {
                    controller.CheckThrownKnockingOtherCharacters(frameInfo,  ref enemyCharacter);
                }
                return;
            }
            FlagUtilities.SetFlag(ref enemyItem.status1, ObjectStatus1.b4_IsBeingGrabbed, false);
            // b7_InitiateThrow is read before it is cleared, so the branches below know whether
            // this fall came from a throw.
            bool num2 = enemyItem.status5.HasFlag(ObjectStatus5.b7_InitiateThrow);
            FlagUtilities.SetFlag(ref enemyItem.status5, ObjectStatus5.b7_InitiateThrow, false);
            // A fall that was not a throw gets the bounce effect and the floor impact, with no
            // damage applied here.
            if (!num2)
            {
                controller.CheckGroundBounceEffect_EADE(frameInfo, ref enemyCharacter, false);
                HitTheFloor_2002E(frameInfo, ref enemyCharacter);
                return;
            }
            // A throw with b6_CanLandSafely ends on his feet: the flag is used up, no damage is
            // taken, HitTheFloor_2002E is skipped, and he enters objectMode 36 with modeTimer 20
            // and all knock-down flags cleared.
            if (enemyItem.status5.HasFlag(ObjectStatus5.b6_CanLandSafely))
            {
                FlagUtilities.SetFlag(ref enemyItem.status5, ObjectStatus5.b6_CanLandSafely, false);
                int num3 = enemySubitem.objectIndex;
                frameInfo.Schedule((() => new AudioEffect(num3, ContentPacks.OriginalPackHash, "SE2", AudioEffect.Channel.sfx, true)), 0);
                enemyItem.velocity3.y = 0;
                enemy.mode = 0;
                enemy.modeTimer = 20;
                enemySubitem.SetAnimation(AnimationId.i22_HitStuck);
                enemySubitem.objectMode = 36;
                FlagUtilities.SetFlag(ref enemyItem.status1, ObjectStatus1.b4_IsBeingGrabbed, false);
                FlagUtilities.SetFlag(ref enemyItem.status1, ObjectStatus1.b7_Vulnerable, true);
                FlagUtilities.SetFlag(ref enemyItem.status5, ObjectStatus5.b3_IsLyingOnTheFloor, false);
                return;
            }
            controller.CheckGroundBounceEffect_EADE(frameInfo, ref enemyCharacter, true);
            // A thrown Shiva without a safe landing takes damageTaken on impact.
            enemyCharacter.health -= enemyCharacter.damageTaken;
            // At 0 health or below, no lives left clears all of status1 at once and sets
            // objectMode 6; otherwise a life is used and 104 is added. For example, health 10 and
            // damage 30 gives -20, then 84 with one life fewer.
            if (enemyCharacter.health <= 0)
            {
                if (enemyCharacter.lives == 0)
                {
                    enemyItem.status1 = 0;
                    enemySubitem.objectMode = 6;
                }
                else
                {
                    enemyCharacter.lives--;
                    CharacterController.UpdateVisualLives(frameInfo, enemyCharacter);
                    enemyCharacter.health += 104;
                    enemyCharacter.MaximumHealth = 104;
                }
            }
            // The health display is updated on both the death path and the survival path, before
            // the impact setup.
            CharacterController.UpdateVisualHealth(frameInfo, enemyCharacter, -1, true, false);
            HitTheFloor_2002E(frameInfo, ref enemyCharacter);
        }
        /// <summary>
        /// The floor impact shared by both fall paths: it sets b3_IsAttacking, schedules ground
        /// dust, halves the knock speed and starts the bounce. Height -1 with speed -28 &lt;&lt; 12
        /// (-114688) makes the next update's bounce branch see Shiva as airborne and rising.
        /// </summary>
        public static void HitTheFloor_2002E(IUpdateFrameControllableInfo frameInfo, ref CharacterModel character)
        {
            ref ItemModel enemyItem = ref character.itemModel;
            ref SubItemModel enemySubitem = ref enemyItem.subItemModel;
            int entityId = enemySubitem.objectIndex;
            FlagUtilities.SetFlag(ref enemyItem.status1, ObjectStatus1.b3_IsAttacking, true);
            frameInfo.Schedule((() => new GroundDustEffect(entityId)), 0);
            // Halving at each impact shrinks the push: 6 becomes 3, then 1, then 0, and with an
            // arithmetic shift -3 becomes -2.
            character.knockedAndThrownVelocityX >>= 1;
            FlagUtilities.SetFlag(ref enemyItem.status5, ObjectStatus5.b2_MoveEnded, true);
            enemyItem.velocity2.y = 0;
            enemyItem.velocity3.y = -1;
            enemySubitem.SetAnimation(AnimationId.i16_LyingDown);
            enemyItem.velocity.y = -28 << 12;
            EnemyKnockOutController.CheckRandomizerMode(ref frameInfo.EditableGameState, ref enemySubitem);
        }
        /// <summary>
        /// The get-up: at animation progress 10 a small hop starts, moving 2 &lt;&lt; 16 sideways
        /// toward his facing and -98304 (-1.5 units) up. The arc runs with gravity 0x3000 while
        /// progress is from 10 to 47. When the animation ends Shiva stands, vulnerable, with
        /// invincibilityTimer 20.
        /// </summary>
        private static void LyingOnTheFloor_200C0(ref GameModel game, ref EnemyModel enemy)
        {
            ref ItemModel enemyItem = ref enemy.characterModel.itemModel;
            ref SubItemModel enemySubitem = ref enemyItem.subItemModel;
            // Exact equality makes the hop start once, on the update where progress is exactly 10.
            if (enemySubitem.currentAnimationFrameProgress == 10)
            {
                enemyItem.velocity3.y = 0;
                enemyItem.velocity.x = 2 << 16;
                enemyItem.velocity.y = -1 * 1024 * 96;
                if (!enemySubitem.IsFacingRight)
                {
                    enemyItem.velocity.x *= -1;
                }
            }
            if (enemySubitem.currentAnimationFrameProgress >= 10 && enemySubitem.currentAnimationFrameProgress < 48)
            {
                enemyItem.velocity2.x = enemyItem.velocity.x;
                enemyItem.velocity3.y += enemyItem.velocity.y;
                enemyItem.velocity.y += 0x3000;
                if (enemyItem.velocity3.y >= 0)
                {
                    enemyItem.velocity3.y = 0;
                    enemyItem.velocity2.x = 0;
                    enemyItem.velocity = IntVector2Model.zero;
                    // Landing forces progress to 48, the excluded upper bound, so the arc block no
                    // longer runs on later updates.
                    enemySubitem.currentAnimationFrameProgress = 48;
                }
            }
            if (!enemySubitem.IsAnimationOver())
            {
                return;
            }
            enemy.mode = 0;
            enemy.modeTimer = 0;
            enemySubitem.SetAnimation(AnimationId.i0_Standing);
            enemySubitem.objectMode = 2;
            FlagUtilities.SetFlag(ref enemyItem.status1, ObjectStatus1.b4_IsBeingGrabbed, false);
            FlagUtilities.SetFlag(ref enemyItem.status1, ObjectStatus1.b7_Vulnerable, true);
            FlagUtilities.SetFlag(ref enemyItem.status5, ObjectStatus5.b3_IsLyingOnTheFloor, false);
            enemyItem.invincibilityTimer = 20;
        }
    }
    public class ShivaPrepareToDashController_203F4 : IEnemyMoveController
    {
        /// <summary>
        /// Crouches for the dash animation, then launches the dash (mode 50) at 5 px per frame for
        /// 40 frames with no braking; the dash controller mirrors the speed for facing.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref CharacterModel enemyCharacter = ref enemy.characterModel;
            ref ItemModel enemyItem = ref enemyCharacter.itemModel;
            ref SubItemModel enemySubItem = ref enemyItem.subItemModel;
            if (controller.CheckHitsAndGrabs(frameInfo, ref enemyCharacter))
            {
                return;
            }
            if (!enemySubItem.IsAnimationOver())
            {
                return;
            }
            enemy.modeTimer = 40;
            enemyItem.velocity.x = 5 << 16;
            // The dash adds this field to velocity.x each update, so 0 keeps the speed at 5 << 16
            // (327680) until the stop or the stomp writes a negative value.
            enemyCharacter.lastAttackedCharacterId = 0;
            enemySubItem.SetAnimation(AnimationId.i1A_Dash);
            enemySubItem.objectMode = 50;
            // The index is copied to a local so the scheduled sound lambda does not capture the
            // ref local.
            int enemyId = enemySubItem.objectIndex;
            frameInfo.Schedule((() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "SE3", AudioEffect.Channel.sfx, false)), 0);
        }
    }
}
