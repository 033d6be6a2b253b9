/*
 * Drives one player fighter each frame. Input buffers keep recent presses of A, B and C active for
 * a few more frames, track the held-B charge and arm running on a double tap. UpdatePlayer then
 * runs the move handler chosen by the fighter's code id and object mode, and moves the fighter
 * with clamping against scene walls, screen edges and obstacle containers. Positions and
 * velocities are 16.16 fixed point, with whole pixels in the upper 16 bits. Many rules depend on
 * GameSessionConfiguration.data.hasImprovements, which changes buffering, charge time, facing on
 * specials and how clamping treats the fractional part.
 */
namespace Sor2NewEra.Gameplay
{
    public class PlayerController : CharacterController
    {
        /// <summary>
        /// A held B needs 50 frames to charge with the improvements on and 60 without. This is a
        /// computed property, so it is read again on every access and follows the setting if it
        /// changes.
        /// </summary>
        private int HoldBAttackFrames => GameSessionConfiguration.data.hasImprovements ? 50 : 60;

        public void UpdatePlayer(IUpdateFrameControllableInfo frameInfo, ref PlayerModel playerModel)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref CharacterModel character = ref playerModel.characterModel;
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            if (item.invincibilityTimer > 0)
            {
                item.invincibilityTimer--;
            }
            // hasJustTeleported is cleared before the move runs. A move that sets it leaves it
            // true only until this method's next call.
            subItem.hasJustTeleported = false;

            CallPlayerSpecificMove(frameInfo, ref playerModel, this);
            UpdatePositionAndCheckWorldCollisions(ref game, ref character);
            // Saved after the move and the collisions, so during the next frame previousHealth
            // holds the health from the end of this one.
            character.previousHealth = character.health;
        }

        /// <summary>
        /// Keeps A active for 20 frames after a press. Each frame with A down resets the timer to
        /// 20, and while the timer counts down, A and HoldA are forced on. Example: one press
        /// followed by a release gives A on that frame and on each of the next 20 frames.
        /// </summary>
        private void ProcessInputSpecialButtonSpam(ref PlayerModel player)
        {
            // If the game uses the improved options, then button spam will not apply as long as
            // the character is dead.
            if (GameSessionConfiguration.data.hasImprovements && !player.IsAlive)
            {
                return;
            }

            if (player.inputState.HasFlag(InputButtons.A))
            {
                // CheckSpecialMoves treats a timer of exactly 20 as a real press on this frame,
                // because forced frames leave the timer at 19 or less.
                player.specialSpamTimer = 20;
            }
            else if (player.specialSpamTimer > 0)
            {
                player.specialSpamTimer--;
                player.inputState.SetFlag(InputButtons.A, true);
                player.inputState.SetFlag(InputButtons.HoldA, true);
            }
            else
            {
                // With A up and the buffer used up, HoldA is cleared even if the raw input set it.
                player.inputState.SetFlag(InputButtons.HoldA, false);
            }
        }

        /// <summary>
        /// Chooses how long an attack press is buffered, based on the animation queued next.
        /// Masking off the low bit sends each even id and the odd id above it to the same case.
        /// Example: 59 masks to 58 and 65 masks to 64, so both get 3 frames. Anything not listed
        /// gets 10.
        /// </summary>
        private int GetBufferFramesForPlayer(in PlayerModel player)
        {
            AnimationId animationId = (AnimationId)(player.characterModel.itemModel.subItemModel.nextAnimationId & ~1);
            switch (animationId)
            {
                case AnimationId.i6_GrabJump:
                    return 18;
                case <= (AnimationId)4:
                case >= (AnimationId)58 and <= (AnimationId)64:
                    return 3;
                default:
                    return 10;
            }
        }

        /// <summary>
        /// Buffers B for the number of frames given by GetBufferFramesForPlayer. A dead player gets
        /// no buffering, and the timer keeps its value until the player is alive again.
        /// </summary>
        private void ProcessInputAttackButtonSpam(ref PlayerModel player)
        {
            if (!player.IsAlive)
            {
                return;
            }

            if (player.inputState.HasFlag(InputButtons.B))
            {
                player.attackSpamTimer = GetBufferFramesForPlayer(player);
            }
            else if (player.attackSpamTimer > 0)
            {
                player.attackSpamTimer--;
                // The buffered B is applied again while grabbing. Otherwise it is applied only
                // when neither C nor HoldC is down. The timer still counts down on blocked frames,
                // so each blocked frame shortens the buffer.
                if (player.characterModel.itemModel.status1.HasFlag(ObjectStatus1.b5_IsGrabbing) ||
                    !player.inputState.HasFlag(InputButtons.C) &&
                    !player.inputState.HasFlag(InputButtons.HoldC))
                {
                    player.inputState.SetFlag(InputButtons.B, true);
                }
            }
        }

        /// <summary>
        /// Uses the same scheme for C, with a fixed 10 frames. A buffered C is dropped on any frame
        /// where B or HoldB is down.
        /// </summary>
        private void ProcessInputJumpButtonSpam(ref PlayerModel player)
        {
            if (!player.IsAlive)
            {
                return;
            }

            if (player.inputState.HasFlag(InputButtons.C))
            {
                player.jumpSpamTimer = 10;
            }
            else if (player.jumpSpamTimer > 0)
            {
                player.jumpSpamTimer--;
                if (!player.inputState.HasFlag(InputButtons.B) && !player.inputState.HasFlag(InputButtons.HoldB))
                {
                    player.inputState.SetFlag(InputButtons.C, true);
                }
            }
        }

        /// <summary>
        /// Opens a 16-frame window for a second tap. With the improvements on and no run armed yet,
        /// it records which side this tap was, so that under smooth controls ProcessInputDoubleTap
        /// can require the second tap on the same side. Passing false for resetRunFlag keeps the
        /// run flag that ProcessInputDoubleTap has just set.
        /// </summary>
        public static void SetFirstTapForDoubleTap(ref PlayerModel player, bool resetRunFlag = true)
        {
            if (GameSessionConfiguration.data.hasImprovements &&
                !player.characterModel.itemModel.status5.HasFlag(ObjectStatus5.b4_DoubleForwardTap))
            {
                player.lastTapWasRight = player.inputState.HasFlag(InputButtons.Right);
            }

            player.characterModel.runTimer = 16;

            if (resetRunFlag)
            {
                player.characterModel.itemModel.status5.SetFlag(ObjectStatus5.b4_DoubleForwardTap, false);
            }
        }

        private void ProcessInputDoubleTap(ref PlayerModel player)
        {
            ref CharacterModel character = ref player.characterModel;
            ref ItemModel item = ref character.itemModel;

            // The run flag is kept while the window counts down and is cleared on the first frame
            // it is already zero. Example: a tap sets the timer to 16, it reaches 0 one tap-free
            // frame at a time, and the flag drops on the 17th frame after the tap.
            if (character.runTimer > 0)
            {
                character.runTimer--;
            }
            else
            {
                item.status5.SetFlag(ObjectStatus5.b4_DoubleForwardTap, false);
            }

            // Uses Left and Right rather than HoldLeft and HoldRight, which CheckSpecialMoves
            // treats as held sides.
            if ((player.inputState & (InputButtons.Left | InputButtons.Right)) != 0)
            {
                if (character.runTimer != 0)
                {
                    // Without smooth controls, any second side tap inside the window arms the run.
                    // With smooth controls, the tap must be on the same side as the first, except
                    // that a code id 1 fighter whose run is already armed keeps it. A tap on the
                    // other side disarms the run for other code ids.
                    if (!GameSessionConfiguration.UseSmoothControls ||
                        player.lastTapWasRight == player.inputState.HasFlag(InputButtons.Right) ||
                        (player.characterModel.itemModel.subItemModel.CodeId == 1 &&
                         item.status5.HasFlag(ObjectStatus5.b4_DoubleForwardTap)))
                    {
                        item.status5.SetFlag(ObjectStatus5.b4_DoubleForwardTap, true);
                        // The input on the frame the run is armed is stored as HoldInputButtons in
                        // the same field that a released hold-B charge writes.
                        player.previousHoldButtons2 = (HoldInputButtons)player.inputState;
                    }
                    else if (GameSessionConfiguration.UseSmoothControls &&
                             player.characterModel.itemModel.subItemModel.CodeId != 1)
                    {
                        item.status5.SetFlag(ObjectStatus5.b4_DoubleForwardTap, false);
                    }
                }
                // Every side tap restarts the 16-frame window, whether or not it armed a run, and
                // the flag set just above is kept.
                SetFirstTapForDoubleTap(ref player, false);
            }
        }

        private void ProcessInputHoldBButton(IUpdateFrameControllableInfo frameInfo, 
                                             ref PlayerModel player)
        {
            ref ItemModel item = ref player.characterModel.itemModel;

            if (player.inputState.HasFlag(InputButtons.HoldB))
            {
                // If any input bit picked out by shifting right 8 and masking with 96 is set, the
                // charge resets and the rest of the method is skipped.
                if ((((int)player.inputState >> 8) & 96) != 0)
                {
                    player.holdBAttackTimer = 0;
                    return;
                }

                if (player.holdBAttackTimer < HoldBAttackFrames)
                {
                    player.holdBAttackTimer++;

                    // With the improvements on, the flash is scheduled once, on the frame the
                    // timer first equals HoldBAttackFrames. objectIndex is copied to a local
                    // because a lambda cannot capture a ref local.
                    if (player.holdBAttackTimer == HoldBAttackFrames && 
                        GameSessionConfiguration.data.hasImprovements)
                    {
                        int objectIndex = item.subItemModel.objectIndex;
                        frameInfo.Schedule(() => new ChargeFlashEffect(objectIndex), 0);
                    }
                }
                // holdBAttackReady stays false while B is held, so a charged attack can only
                // become ready after release.
                player.holdBAttackReady = false;
            }
            else
            {
                // Release after a full charge. Example with the improvements on: after holding B
                // for 50 frames and letting go, holdBAttackReady is set and a move has 20 frames
                // to use it.
                if (player.holdBAttackTimer >= HoldBAttackFrames)
                {
                    player.holdBAttackReady = true;
                    player.holdBAttackTimer = 0;
                    player.holdBReleaseTimer = 20;
                    player.previousHoldButtons2 = (HoldInputButtons)player.inputState;
                }
                else
                {
                    // Releasing before a full charge, and each frame after a release, counts the
                    // ready window down, and the window closes at zero. Either way, the charge
                    // restarts from zero.
                    if (player.holdBReleaseTimer > 0)
                    {
                        player.holdBReleaseTimer--;
                        if (player.holdBReleaseTimer == 0)
                        {
                            player.holdBAttackReady = false;
                        }
                    }
                    player.holdBAttackTimer = 0;
                }
            }
        }

        /// <summary>
        /// Runs the input buffers before the moves read the input: special and attack spam, jump
        /// spam, the hold-B charge and the double tap that arms running.
        /// </summary>
        public void ProcessSpecialInputHoldingAndRunning(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player)
        {
            ProcessInputSpecialButtonSpam(ref player);
            // The order matters. The attack buffer checks C before the jump buffer has re-applied
            // it, so a buffered C does not block a buffered B. The jump buffer then sees a B that
            // was just re-applied and drops the buffered C.
            ProcessInputAttackButtonSpam(ref player);
            ProcessInputJumpButtonSpam(ref player);
            ProcessInputHoldBButton(frameInfo, ref player);
            ProcessInputDoubleTap(ref player);
        }

        /// <summary>
        /// A with more than 8 health starts a special: with a side held (or, when inputIsReversed,
        /// a side pressed after A) the offensive one facing that side, otherwise the defensive
        /// one, which makes the fighter invulnerable. requireFreshPress ignores an A kept only by
        /// the special spam buffer.
        /// </summary>
        internal bool CheckSpecialMoves(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, ref ItemModel item, ref SubItemModel subItem,
                                        bool requireFreshPress = false, bool inputIsReversed = false)
        {
            ref CharacterModel character = ref player.characterModel;
            if (!player.inputState.HasFlag(InputButtons.A) || (requireFreshPress && player.specialSpamTimer != 20) || character.health <= 8)
            {
                return false;
            }

            InputButtons sides = InputButtons.HoldLeft | InputButtons.HoldRight;
            if (inputIsReversed)
            {
                sides |= InputButtons.Left | InputButtons.Right;
            }
            InputButtons heldSides = player.inputState & sides;
            // With the improvements on, the reset turns the fighter toward a held side and
            // releases any grab before either branch runs. The defensive branch keeps that facing.
            // The offensive branch then sets facing from heldSides, which with inputIsReversed can
            // also include a freshly pressed side.
            ResetVariablesForSpecial(frameInfo, ref player, ref item, ref subItem);
            StandingMoveController.TryClearPauseTimerFix(ref item);
            character.comboResetTimer = 0;
            if (heldSides == 0)
            {
                subItem.SetAnimation(AnimationId.i46_DefSpecial);
                subItem.objectMode = 36;
                // Negative y points toward the top of the screen, which is also the side where the
                // collision code applies the scene's top limit. In 16.16, -196608 is 3 whole
                // pixels per frame.
                item.velocity.y = -196608;
                item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, false);
                character.isHittingSomeone = false;
                return true;
            }

            // Right wins when both a right bit and a left bit are present.
            subItem.IsFacingRight = (heldSides & (InputButtons.HoldRight | InputButtons.Right)) != 0;
            subItem.SetAnimation(AnimationId.i4A_OffSpecial);
            subItem.objectMode = 40;
            // Same upward speeds as the offensive special started from a grab.
            item.velocity.y = subItem.CodeId switch
            {
                1 => -262144,
                3 => -524288,
                _ => 0,
            };
            return true;
        }

        /// <summary>
        /// The fighters' hit check: by default it strikes enemies, other players (with friendly
        /// damage on) and containers (see CheckHittingEntities); returns whether someone was hit
        /// this frame.
        /// </summary>
        internal bool CheckHittingEntities_4FB2(IUpdateFrameControllableInfo frameInfo, ref CharacterModel character,
                                                bool checkOpponents = true, bool checkAllies = true, bool checkContainers = true)
        {
            return CheckHittingEntities(frameInfo, ref character, checkOpponents, checkAllies, checkContainers);
        }

        /// <summary>
        /// Picks the move handler from a table indexed by code id and by objectMode / 2, so an odd
        /// mode rounds down to the index of the even mode below it, and mode 36 selects index 18.
        /// Index 0 and indexes past the table run no move and log a warning, which gives the table
        /// size as a mode count (length × 2).
        /// </summary>
        internal static void CallPlayerSpecificMove(IUpdateFrameControllableInfo frameInfo,
                                                    ref PlayerModel playerModel,
                                                    PlayerController controller)
        {
            ref SubItemModel subItem = ref playerModel.characterModel.itemModel.subItemModel;
            int codeId = subItem.CodeId;
            var possibleControllers = PlayersMoves.movesControllers[codeId];

            int modeIndex = subItem.objectMode / 2;
            if (modeIndex > 0 && modeIndex < possibleControllers.Length)
            {
                PlayersMoves.movesControllers[codeId][modeIndex].UpdateMove(frameInfo, ref playerModel, controller);
            }
            else
            {
                UnityEngine.Debug.LogWarning($"No controller found for player {subItem.entityType}, mode #{subItem.objectMode} (max {possibleControllers.Length * 2})");
            }
        }


        internal override void UpdatePositionAndCheckWorldCollisions(ref GameModel game, ref CharacterModel character, out bool bool_d3, out bool bool_d5)
        {
            UpdatePosAndCheckWorldCollisions(ref game, ref character, out bool_d3, out bool_d5);
        }
        /// <summary>
        /// Moves a fighter by velocity2 for one frame, clamping X against the scene walls and
        /// screen edges and then Y against the scene's top limits and the bottom of the screen.
        /// velocity2 is zeroed on each axis once used. velocity3 stays out of the stored position
        /// and is added to screenPosition; with the improvements on, it also joins the X move
        /// before clamping. hasVerticalCollision_d3 is set only by scene wall hits and holds the Y
        /// move back. hasHorizontalCollision_d5 is set by any horizontal clamp.
        /// </summary>
        public static void UpdatePosAndCheckWorldCollisions(ref GameModel        game, 
                                                              ref CharacterModel   character,
                                                              out bool             hasVerticalCollision_d3,
                                                              out bool             hasHorizontalCollision_d5)
        {
            ref ItemModel    item    = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            SceneData scene             = ContentPacks.GetScene(in game);
            int       wallFlags         = scene.WallFlags;
            int       rightLimit_d2;
            hasVerticalCollision_d3 = false;
            hasHorizontalCollision_d5 = false;

            // Process horizontal wall collisions
            {
                int posX = item.position.x;
                posX += item.velocity2.x;
                if (GameSessionConfiguration.data.hasImprovements)
                {
                    posX += item.velocity3.x;
                }
                // The low 16 bits are set aside as the fraction and posX becomes whole pixels.
                // Every clamp below works in whole pixels.
                int     posX_sp0x0 = posX & 65535;
                posX >>= 16;

                // Screen edges come from the camera. With cameraPosition.x = -100 the limits are
                // 116 and 404, and widescreen widens both by HalfScreenExtraWidth.
                int leftLimit = -game.cameraPosition.x;
                rightLimit_d2 = leftLimit;
                leftLimit += 16;
                rightLimit_d2 += 304;
                if (GameSessionConfiguration.data.hasWideScreen)
                {
                    int halfScreenExtraWidth = GameModel.HalfScreenExtraWidth;
                    leftLimit -= halfScreenExtraWidth;
                    rightLimit_d2 += halfScreenExtraWidth;
                }

                bool hitLeftWall = false;
                // Wall flag bit 0 enables a left wall. Bit 2 makes it a straight line at
                // WallLimitsData[2]; without bit 2 it is a diagonal between WallLimitsData[2] and
                // [3].
                if (wallFlags.HasFlag(1 << 0))
                {
                    if (wallFlags.HasFlag(1 << 2))
                    {
                        if (posX < scene.WallLimitsData[2])
                        {
                            posX = scene.WallLimitsData[2];
                            if (GameSessionConfiguration.data.hasImprovements)
                            {
                                posX_sp0x0 = 0;
                            }
                            hasVerticalCollision_d3 = true;
                            hitLeftWall = true;
                        }
                    }
                    else
                    {
                        if (posX >= scene.WallLimitsData[2] &&
                            posX < scene.WallLimitsData[3])
                        {
                            // On the diagonal, the limit moves 2 pixels left for each pixel the
                            // fighter is below WallLimitsData[0], using the Y position from before
                            // this frame's move. Example: data[0] = 100, data[3] = 300 and y = 110
                            // give 300 - 2·10 = 280, so a fighter at x 270 inside the band is
                            // pushed to 280.
                            int wallLimit = item.position.y >> 16;
                            wallLimit -= scene.WallLimitsData[0];
                            wallLimit += wallLimit;
                            wallLimit = -wallLimit;
                            wallLimit += scene.WallLimitsData[3];

                            if (wallLimit < rightLimit_d2 && posX <= wallLimit)
                            {
                                posX = wallLimit;
                                if (GameSessionConfiguration.data.hasImprovements)
                                {
                                    posX_sp0x0 = 0;
                                }
                                hasVerticalCollision_d3 = hasHorizontalCollision_d5 = true;
                                hitLeftWall = true;
                            }
                        }
                    }
                }

                // A hit on a scene wall takes precedence over the left screen edge.
                if (!hitLeftWall && posX <= leftLimit)
                {
                    posX = leftLimit;
                    if (GameSessionConfiguration.data.hasImprovements)
                    {
                        posX_sp0x0 = 0;
                    }
                    hasHorizontalCollision_d5 = true;
                }

                bool hitRightWall = false;
                // Bit 1 enables a diagonal right wall between WallLimitsData[4] and [5]. Its limit
                // moves 2 pixels right for each pixel below WallLimitsData[0].
                if (wallFlags.HasFlag(1 << 1))
                {
                    if (posX >= scene.WallLimitsData[4] &&
                        posX < scene.WallLimitsData[5])
                    {
                        int wallLimit = item.position.y >> 16;
                        wallLimit -= scene.WallLimitsData[0];
                        wallLimit += wallLimit;
                        wallLimit += scene.WallLimitsData[4];

                        if (wallLimit < rightLimit_d2)
                        {
                            // Unlike the left wall, hitRightWall is set whenever the wall point
                            // lies left of the screen edge, even if the fighter is not pushed.
                            // That switches off the right screen-edge clamp for this frame.
                            hitRightWall = true;
                            if (posX >= wallLimit)
                            {
                                posX = wallLimit;
                                if (GameSessionConfiguration.data.hasImprovements)
                                {
                                    posX_sp0x0 = 0;
                                }
                                hasVerticalCollision_d3 = hasHorizontalCollision_d5 = true;
                            }
                        }
                    }
                }

                if (!hitRightWall && posX >= rightLimit_d2)
                {
                    posX = rightLimit_d2;
                    if (GameSessionConfiguration.data.hasImprovements)
                    {
                        posX_sp0x0 = 0;
                    }
                    hasHorizontalCollision_d5 = true;
                }

                // Rebuilds the 16.16 value. With the improvements on, a clamped axis had its
                // fraction cleared, so the fighter sits exactly on the limit. Without them, the
                // old fraction is kept.
                posX <<= 16;
                posX += posX_sp0x0;

                int currPosX = item.position.x;
                // With the improvements on, overlap is tested at the old position first. If the
                // fighter already overlaps a container, the undo below is skipped so it can move
                // out instead of sticking.
                bool containerAdjustment = GameSessionConfiguration.data.hasImprovements &&
                                           CheckCollisionWithContainers(ref game, ref item);
                // This also sets d5 for the straight left wall, which set only d3 above, and for a
                // fraction that was cleared on its own.
                if (GameSessionConfiguration.data.hasImprovements &&
                    item.position.x + item.velocity2.x + item.velocity3.x != posX)
                {
                    hasHorizontalCollision_d5 = true;
                }
                // In both modes, position ends up without velocity3 and screenPosition ends up
                // with it.
                item.position.x = posX;
                if (GameSessionConfiguration.data.hasImprovements)
                {
                    item.position.x -= item.velocity3.x;
                }
                else
                {
                    posX += item.velocity3.x;
                }
                subItem.screenPosition.x = posX;
                item.velocity2.x = 0;

                // If the fighter overlaps a container after the move, X is restored from the start
                // of the frame.
                if (!containerAdjustment && CheckCollisionWithContainers(ref game, ref item))
                {
                    posX = currPosX;
                    item.position.x = posX;
                    posX += item.velocity3.x;
                    subItem.screenPosition.x = posX;
                }

                posX = currPosX;

                // Handle grabbed player position
                if (hasHorizontalCollision_d5 && item.status1.HasFlag(ObjectStatus1.b5_IsGrabbing))
                {
                    bool isGrabbedObjectFacingRight = false;
                    game.ActOnSubItem(character.attackedCharacterId, (ref GameModel grabbedGame, ref SubItemModel grabbedSubItem) =>
                    {
                        isGrabbedObjectFacingRight = grabbedSubItem.IsFacingRight;
                    });
                    int offset = 0;
                    LogicData logicData = ContentPacksUtils.GetLogicData(subItem);
                    if (logicData != null)
                    {
                        if (isGrabbedObjectFacingRight == subItem.IsFacingRight)
                        {
                            offset = logicData.backGrabOffset;
                        }
                        else
                        {
                            offset = logicData.frontGrabOffset;
                        }
                    }
                    rightLimit_d2 = (item.position.x >> 16) + ((subItem.IsFacingRight ? 1 : -1) * offset);

                    game.ActOnItem(character.attackedCharacterId, (ref GameModel grabbedGame, ref ItemModel grabbedItem) =>
                    {
                        grabbedItem.position.x = rightLimit_d2 << 16;
                    });
                }
            }

            // Process vertical wall collisions
            {
                // rightLimit_d2 is reused here as the bottom limit, 216 pixels below
                // cameraPosition.y.
                rightLimit_d2 = game.cameraPosition.y;
                int     wallLimit    = scene.WallLimitsData[0];
                rightLimit_d2 += 216;

                int posY = item.position.y;
                posY += item.velocity2.y;
                int posY_sp0x0 = posY & 65535;
                posY >>= 16;

                // A downward move, or any move that reaches the bottom, is clamped only to the
                // bottom. The top check runs only for upward moves, and also for zero velocity
                // when the improvements are on.
                if ((!GameSessionConfiguration.data.hasImprovements && item.velocity2.y == 0) ||
                        item.velocity2.y > 0 ||
                        posY >= rightLimit_d2)
                {
                    if (posY >= rightLimit_d2)
                    {
                        posY = rightLimit_d2;
                        if (GameSessionConfiguration.data.hasImprovements)
                        {
                            posY_sp0x0 = 0;
                        }
                    }
                }
                else
                {
                    // The top limit is WallLimitsData[0], except that it becomes WallLimitsData[1]
                    // at or past the left wall's start, or at or past WallLimitsData[5] when there
                    // is no left wall. The X used here is the one stored just above.
                    if (wallFlags.HasFlag(1 << 0))
                    {
                        if (scene.WallLimitsData[2] <= item.position.x >> 16)
                        {
                            wallLimit = scene.WallLimitsData[1];
                        }
                    }
                    else
                    {
                        if (wallFlags.HasFlag(1 << 1))
                        {
                            if (scene.WallLimitsData[5] <= item.position.x >> 16)
                            {
                                wallLimit = scene.WallLimitsData[1];
                            }
                        }
                    }

                    // A scene wall hit on X this frame cancels the upward move, leaving the
                    // fighter at its old whole-pixel Y, which is still clamped to the top limit.
                    if (hasVerticalCollision_d3)
                    {
                        posY = item.position.y >> 16;
                        if (GameSessionConfiguration.data.hasImprovements)
                        {
                            posY_sp0x0 = 0;
                        }
                    }

                    if (posY <= wallLimit)
                    {
                        posY = wallLimit;
                        if (GameSessionConfiguration.data.hasImprovements)
                        {
                            posY_sp0x0 = 0;
                        }
                    }
                }

                posY <<= 16;
                posY += posY_sp0x0;

                int currPosY = item.position.y;
                // Same container handling as on X, except that velocity3 is never part of the Y
                // move and is only added to the screen position.
                bool containerAdjustment = GameSessionConfiguration.data.hasImprovements &&
                                           CheckCollisionWithContainers(ref game, ref item);
                item.position.y = posY;
                posY += item.velocity3.y;
                subItem.screenPosition.y = posY;
                item.velocity2.y = 0;

                if (!containerAdjustment && CheckCollisionWithContainers(ref game, ref item))
                {
                    posY = currPosY;
                    item.position.y = posY;
                    posY += item.velocity3.y;
                    subItem.screenPosition.y = posY;
                }
            }

            if (GameSessionConfiguration.data.hasWideScreen)
            {
                // Addition binds tighter than <<, so this is (cameraPosition.y + 16) << 16, the
                // smallest Y allowed in widescreen.
                int limitY = game.cameraPosition.y + 16 << 16;
                if (item.position.y < limitY)
                {
                    item.position.y = limitY;
                }
            }
        }

        /// <summary>
        /// Reports whether the fighter overlaps a vulnerable obstacle item on the same depth line.
        /// X is compared using screen positions, so velocity3 counts. A fighter that is starting a
        /// throw never collides.
        /// </summary>
        public static bool CheckCollisionWithContainers(ref GameModel game, ref ItemModel item)
        {
            if (item.status5.HasFlag(ObjectStatus5.b7_InitiateThrow))
            {
                return false;
            }

            ref SubItemModel subItem = ref item.subItemModel;
            int posY = item.position.y;
            var boxDepth = item.CollisionBox.depth;
            int screenX = subItem.screenPosition.x >> 16;
            var boxWidth = item.CollisionBox.rect.width;
            bool hitContainer = false;
            game.items.Iterate(ref game, (ref GameModel game, ref ItemModel item) =>
            {
                if (!item.status4.HasFlag(ObjectStatus4.b6_IsObstacle) ||
                    !item.status1.HasFlag(ObjectStatus1.b7_Vulnerable) ||
                    !AreInSameLine(in item, posY, boxDepth))
                {
                    return true;
                }

                // In whole pixels, with w and ow the two rect widths: d = (other.x + ow) - (x -
                // w), and the items overlap when 0 <= d < 2w + 2ow, which means other.x - x lies
                // in [-(w+ow), w+ow). Example: w = 10, ow = 20, x = 100 → other.x from 70 to 129
                // hits.
                int collisionCenter = item.subItemModel.screenPosition.x >> 16;
                collisionCenter += item.CollisionBox.rect.width;

                collisionCenter -= screenX;
                collisionCenter += boxWidth;
                if (collisionCenter < 0)
                {
                    return true;
                }

                int collisionRange = boxWidth * 2 + item.CollisionBox.rect.width * 2;
                if (collisionCenter >= collisionRange)
                {
                    return true;
                }

                hitContainer = true;
                return false;
            }, false);

            return hitContainer;
        }


        /// <summary>
        /// Works only with the improvements on. It turns the fighter toward a held side, clears the
        /// being-hit, knocked-down and being-grabbed flags, frees any character this one is holding
        /// by clearing the grab flag on both, and clears the move-ended flag. Without the
        /// improvements nothing changes.
        /// </summary>
        private void ResetVariablesForSpecial(IUpdateFrameControllableInfo frameInfo, 
                                              ref PlayerModel              player, 
                                              ref ItemModel                item,
                                              ref SubItemModel             subItem)
        {
            ref GameModel gameState = ref frameInfo.EditableGameState;
            if (GameSessionConfiguration.data.hasImprovements)
            {
                if (player.inputState.HasFlag(InputButtons.HoldRight))
                {
                    subItem.IsFacingRight = true;
                }
                else if (player.inputState.HasFlag(InputButtons.HoldLeft))
                {
                    subItem.IsFacingRight = false;
                }

                item.status1.SetFlag(ObjectStatus1.b2_IsBeingHit, false);
                item.status1.SetFlag(ObjectStatus1.b6_IsKnockedDown, false);
                item.status1.SetFlag(ObjectStatus1.b4_IsBeingGrabbed, false);

                if (item.status1.HasFlag(ObjectStatus1.b5_IsGrabbing))
                {
                    gameState.ActOnItem(player.characterModel.attackedCharacterId,
                                        (ref GameModel grabbedGame, ref ItemModel grabbedItem) =>
                                            grabbedItem.status1.SetFlag(ObjectStatus1.b4_IsBeingGrabbed,
                                                                        false));
                    item.status1.SetFlag(ObjectStatus1.b5_IsGrabbing, false);
                }
                item.status5.SetFlag(ObjectStatus5.b2_MoveEnded, false);
            }
        }

        /// <summary>
        /// Restores health to the 104 cap and gives 120 frames of invincibility, which UpdatePlayer
        /// counts down by one each frame. It then starts the jump-in entrance at this player's
        /// object index and resets the clock.
        /// </summary>
        public void Respawn(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref CharacterModel character = ref player.characterModel;
            ref ItemModel item = ref character.itemModel;

            item.invincibilityTimer = 120;
            character.health = 104;
            CharacterController.UpdateVisualHealth(frameInfo, in character, -1, true, true);
            SceneEnterController.InitializeJumpInScreenEntranceForPlayer(ref game, ref player,
                                                                         player.characterModel.itemModel.subItemModel.objectIndex);
            frameInfo.Controller.ResetClock(frameInfo);
        }
    }
}
