/*
 * Advances each enemy by one frame and holds the helpers its move code works with. Positions are
 * 16.16 fixed point: the high 16 bits are whole pixels and the low 16 bits are a fraction.
 * UpdateEnemy ticks the per-frame counters, runs the move chosen by CodeId and objectMode, and
 * then clamps the result against the scene walls. The distance helpers cache a homing target on
 * the enemy and fill a CheckDistanceData, which the direction helpers turn into a Direction.
 * SetEnemyMode_N sets the speed and direction that UpdateEnemyMoveInertia turns into velocity2,
 * and the collision step then uses up that velocity.
 */
namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Enemy layer over CharacterController. Instance helpers that move an enemy go through the
    /// override of UpdatePositionAndCheckWorldCollisions below, so a grabbed victim is carried
    /// along.
    /// </summary>
    public class EnemyController : CharacterController
    {
        /// <summary>
        /// The order matters. The move runs after the counters are reset and before collision, so a
        /// move can set b4_IgnoreWalls to skip collision for this frame only. previousHealth is
        /// taken last, after anything in the move has changed health.
        /// </summary>
        public void UpdateEnemy(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemyModel)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var character = ref enemyModel.characterModel;
            ref var item = ref character.itemModel;
            ref var subItem = ref item.subItemModel;

            // Counts down one step per call and stops at zero; it is never decremented below zero.
            if (item.invincibilityTimer > 0)
            {
                item.invincibilityTimer--;
            }

            // Cleared before the move runs, so a move that teleports sets it again and it stays
            // true only until the next call.
            subItem.hasJustTeleported = false;

            // Decays the combo counter before the move, which may add hits to it again this frame.
            CheckComboReductionAchievement(ref game, ref character);

            CallEnemySpecificMove(frameInfo, ref enemyModel, this);

            // InitEnemyByPlayerDistance, for example, sets this flag while an enemy stays dormant,
            // so a dormant enemy is not wall-clamped.
            if (!enemyModel.enemyStatus.HasFlag(EnemyStatus.b4_IgnoreWalls))
            {
                UpdatePositionAndCheckWorldCollisions(ref game, ref character);
            }

            // Cleared after use so the flag lasts exactly one frame; a move must set it again
            // every frame it wants walls ignored.
            enemyModel.enemyStatus.SetFlag(EnemyStatus.b4_IgnoreWalls, false);

            character.previousHealth = character.health;
        }

        /// <summary>
        /// Runs the move of the enemy's current mode: the row of EnemiesMoves.movesControllers is
        /// the code id minus 4 (the first enemy), the column is the object mode halved.
        /// </summary>
        internal static void CallEnemySpecificMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemyModel, EnemyController controller)
        {
            ref SubItemModel subItem = ref enemyModel.characterModel.itemModel.subItemModel;
            // Example: CodeId 7 with objectMode 6 gives row 3 and index 3. Odd modes share an
            // index with the even mode below them, e.g. 5 and 4 both give 2.
            int row = subItem.CodeId - 4;
            int modeIndex = subItem.objectMode / 2;
            var possibleControllers = row >= 0 && row < EnemiesMoves.movesControllers.Length ? EnemiesMoves.movesControllers[row] : null;
            // Index 0 is rejected, so objectMode 0 or 1 always falls to the warning, as do
            // out-of-range rows or indices and empty slots.
            if (possibleControllers != null && modeIndex > 0 && modeIndex < possibleControllers.Length && possibleControllers[modeIndex] != null)
            {
                possibleControllers[modeIndex].UpdateMove(frameInfo, ref enemyModel, controller);
            }
            else
            {
                // Only logs a warning; the enemy gets no move this frame but still goes through
                // collision in UpdateEnemy.
                UnityEngine.Debug.LogWarning($"No controller found for enemy {subItem.entityType}, mode #{subItem.objectMode}");
            }
        }

        /// <summary>
        /// Signature for per-mode actions; CheckDistanceData is passed by ref so the distance and
        /// side data computed by one helper can be reused by the next.
        /// </summary>
        public delegate void EnemyActionMode(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref CheckDistanceData data);

        /// <summary>
        /// Puts an enemy back into objectMode 2 and mode 0 with timer 0, vulnerable and with both
        /// grab flags cleared. Pass clearVel3Y as false to keep velocity3.y, the vertical offset
        /// that the collision step adds only to screenPosition.
        /// </summary>
        public static void ReturnToStanding(ref EnemyModel enemy, bool clearVel3Y = true)
        {
            ref var item = ref enemy.characterModel.itemModel;
            ref var subItem = ref item.subItemModel;

            enemy.mode = 0;
            enemy.modeTimer = 0;
            item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, true);
            item.status1.SetFlag(ObjectStatus1.b4_IsBeingGrabbed, false);
            item.status1.SetFlag(ObjectStatus1.b5_IsGrabbing, false);
            if (clearVel3Y) item.velocity3.y = 0;
            subItem.SetAnimation(AnimationId.i0_Standing);
            subItem.objectMode = 2;
        }

        internal override void UpdatePositionAndCheckWorldCollisions(ref GameModel game, ref CharacterModel character,
            out bool bool_d3, out bool bool_d5)
        {
            // Passes the character's attackedCharacterId so that a victim held while the grabber
            // hits a side limit is pulled along with it.
            UpdateItemPositionAndCheckWorldCollisions(ref game, ref character.itemModel,
                out bool_d3, out bool_d5, character.attackedCharacterId);
        }

        /// <summary>
        /// Clamps x first, then y. Both steps add velocity2 to position, split the sum into whole
        /// pixels and a fraction, clamp the pixels against the scene limits, recombine, and zero
        /// velocity2. velocity3 is added only to screenPosition, so position never includes it.
        /// hasImprovements changes this in two ways: the x clamp is done on the value that includes
        /// velocity3, and the fraction is dropped on contact.
        /// </summary>
        public static void UpdateItemPositionAndCheckWorldCollisions(ref GameModel game, ref ItemModel item,
            out bool hasVerticalCollision_d3, out bool hasHorizontalCollision_d5, int attackedCharacterId = -1)
        {
            ref var subItem = ref item.subItemModel;

            var scene = ContentPacks.GetScene(game);

            hasVerticalCollision_d3 = false;
            hasHorizontalCollision_d5 = false;
            int d2;
            int wallX;
            // Pixel limits for x: lowerWall is the minimum x and d2 the maximum. d2 is reused
            // later for other values.
            int lowerWall = -64;
            d2 = 4096;

            if (GameSessionConfiguration.data.hasWideScreen)
            {
                if (scene.StartOffsetType == SceneStartOffsetType.Stage7ElevatorStartOffset)
                {
                    // Moves the minimum x further left by twice the extra half-width, but only in
                    // widescreen and only in that scene start type.
                    lowerWall -= GameModel.HalfScreenExtraWidth * 2;
                }
            }

            int pos;

            pos = item.position.x;
            pos += item.velocity2.x;
            if (GameSessionConfiguration.data.hasImprovements) pos += item.velocity3.x;

            // Example: 0x00123456 gives fraction 0x3456 and pixel 0x12 (18). The shift is
            // arithmetic, so negative positions round down and recombining them restores the same
            // value.
            int fraction = pos & 0xFFFF;
            pos >>= 16;

            int wallFlags = scene.WallFlags;

            bool skipLowerWallCheck = false;

            // Wall flag 1 enables the first wall. With flag 4 as well, it is a straight limit at
            // WallLimitsData[2]; otherwise it is a slanted wall that applies between
            // WallLimitsData[2] and [3].
            if (wallFlags.HasFlag(1))
            {
                if (wallFlags.HasFlag(4))
                {
                    if (pos < scene.WallLimitsData[2])
                    {
                        pos = scene.WallLimitsData[2];
                        hasVerticalCollision_d3 = true;
                        if (GameSessionConfiguration.data.hasImprovements)
                            fraction = 0;
                        skipLowerWallCheck = true;
                    }
                }
                else if (pos >= scene.WallLimitsData[2] && pos < scene.WallLimitsData[3])
                {
                    // Slanted wall: wallX = [3] - 2*(y - [0]). Example: [0]=100, [3]=300 and y=120
                    // give 260, so x at or below 260 snaps to 260. The wall moves two pixels in x
                    // for every pixel in y.
                    wallX = item.position.y >> 16;
                    wallX -= scene.WallLimitsData[0];
                    wallX += wallX;
                    wallX = -wallX;
                    wallX += scene.WallLimitsData[3];
                    if (wallX < d2)
                    {
                        if (pos <= wallX)
                        {
                            pos = wallX;
                            hasVerticalCollision_d3 = true;
                            hasHorizontalCollision_d5 = true;
                            if (GameSessionConfiguration.data.hasImprovements)
                                fraction = 0;
                        }
                        // Set whenever the enemy is inside the slanted span, even without contact,
                        // so the plain minimum-x test below is skipped there.
                        skipLowerWallCheck = true;
                    }
                }
            }

            if (!skipLowerWallCheck && pos <= lowerWall)
            {
                pos = lowerWall;
                hasHorizontalCollision_d5 = true;
                if (GameSessionConfiguration.data.hasImprovements && pos < lowerWall)
                    fraction = 0;
            }

            bool skipUpperWallCheck = false;

            // Wall flag 2 adds a second slanted wall that limits x from above: wallX = [4] + 2*(y
            // - [0]). Example: [4]=500, [0]=100 and y=120 give 540, so x at or above 540 snaps to
            // 540.
            if (wallFlags.HasFlag(2) && pos >= scene.WallLimitsData[4] && pos < scene.WallLimitsData[5])
            {
                wallX = item.position.y >> 16;
                wallX -= scene.WallLimitsData[0];
                wallX += wallX;
                wallX += scene.WallLimitsData[4];
                if (wallX < d2)
                {
                    if (pos >= wallX)
                    {
                        pos = wallX;
                        hasVerticalCollision_d3 = true;
                        hasHorizontalCollision_d5 = true;
                        if (GameSessionConfiguration.data.hasImprovements)
                            fraction = 0;
                    }
                    skipUpperWallCheck = true;
                }
            }

            // The fixed maximum x of 4096 pixels applies only when the second slanted wall did not
            // handle this position.
            if (!skipUpperWallCheck && pos >= d2)
            {
                pos = d2;
                hasHorizontalCollision_d5 = true;
                if (GameSessionConfiguration.data.hasImprovements)
                    fraction = 0;
            }

            pos <<= 16;
            pos += fraction;

            // In improvements mode, any change from the unclamped sum counts as a side collision,
            // including changes caused only by dropping the fraction.
            if (GameSessionConfiguration.data.hasImprovements)
            {
                if (item.position.x + item.velocity2.x + item.velocity3.x != pos)
                {
                    hasHorizontalCollision_d5 = true;
                }
            }

            item.position.x = pos;

            // Either way, position.x ends up without velocity3 and screenPosition.x with it. In
            // improvements mode the clamp was applied to the sum that includes velocity3, so that
            // part is subtracted back out here.
            if (GameSessionConfiguration.data.hasImprovements)
            {
                item.position.x -= item.velocity3.x;
            }
            else
            {
                pos += item.velocity3.x;
            }
            subItem.screenPosition.x = pos;

            // velocity2 is used up on every call, so movement code has to add it again each frame,
            // as UpdateEnemyMoveInertia does.
            item.velocity2.x = 0;

            // Carries a victim: when a grabbing character is stopped at a side, the victim's x is
            // snapped to the grabber's pixel x plus or minus a grab offset. Example: a grabber at
            // x=200 facing right, a victim facing the same way (back grab) and backGrabOffset 20
            // put the victim at 220, with no fraction.
            if (hasHorizontalCollision_d5 &&
                item.status1.HasFlag(ObjectStatus1.b5_IsGrabbing) &&
                attackedCharacterId != -1)
            {
                // PATCH: Add grabbed character facing.
                bool isGrabbedObjectFacingRight = false;
                game.ActOnSubItem(attackedCharacterId, (ref GameModel _, ref SubItemModel grabbedSubItem) =>
                {
                    isGrabbedObjectFacingRight = grabbedSubItem.IsFacingRight;
                });

                // PATCH: set grabbed front/back offset.
                int frontBackOffset = 0;
                var logicData = ContentPacksUtils.GetLogicData(subItem);
                // Without logic data the offset stays 0 and the victim lands exactly on the
                // grabber's x.
                if (logicData != null)
                {
                    if (isGrabbedObjectFacingRight == subItem.IsFacingRight)
                        frontBackOffset = logicData.backGrabOffset;
                    else
                        frontBackOffset = logicData.frontGrabOffset;
                }

                d2 = (item.position.x >> 16) + (subItem.IsFacingRight ? 1 : -1) * frontBackOffset;

                game.ActOnItem(attackedCharacterId, (ref GameModel _, ref ItemModel grabbedItem) =>
                {
                    grabbedItem.position.x = d2 << 16;
                });
            }

            // y limits in pixels: d2 is the maximum (camera y + 216) and lowerWall the minimum,
            // WallLimitsData[0] by default.
            d2 = game.cameraPosition.y;
            lowerWall = scene.WallLimitsData[0];
            d2 += 216;

            pos = item.position.y;
            pos += item.velocity2.y;

            fraction = pos & 0xFFFF;
            pos >>= 16;

            // When velocity2.y is positive, or the new y is already at or past the maximum, only
            // the maximum is tested. The default mode also does this when velocity2.y is zero;
            // improvements mode then tests the minimum instead.
            if ((!GameSessionConfiguration.data.hasImprovements && item.velocity2.y == 0) ||
                (item.velocity2.y > 0 || pos >= d2))
            {
                if (pos >= d2)
                {
                    if (GameSessionConfiguration.data.hasImprovements)
                        fraction = 0;
                    pos = d2;
                }
            }
            else
            {
                // Past the wall's start in x (WallLimitsData[2] under flag 1, [5] under flag 2
                // alone), the minimum y becomes WallLimitsData[1]. This uses the x already clamped
                // by this call.
                if (!wallFlags.HasFlag(1))
                {
                    if (wallFlags.HasFlag(2))
                    {
                        if (scene.WallLimitsData[5] <= item.position.x >> 16)
                        {
                            lowerWall = scene.WallLimitsData[1];
                        }
                    }
                }
                else if (scene.WallLimitsData[2] <= item.position.x >> 16)
                {
                    lowerWall = scene.WallLimitsData[1];
                }

                // A wall contact in x this call cancels the y move: the pixel goes back to the
                // previous y.
                if (hasVerticalCollision_d3)
                {
                    pos = item.position.y >> 16;
                    if (GameSessionConfiguration.data.hasImprovements)
                        fraction = 0;
                }

                if (pos <= lowerWall)
                {
                    pos = lowerWall;
                    if (GameSessionConfiguration.data.hasImprovements)
                        fraction = 0;
                }
            }

            pos <<= 16;
            pos += fraction;

            item.position.y = pos;

            // As with x, velocity3.y only shifts the drawn position, and velocity2.y is used up.
            pos += item.velocity3.y;
            subItem.screenPosition.y = pos;
            item.velocity2.y = 0;
        }

        /// <summary>
        /// Reuses the cached homingTargetId until homingTimer runs out, then picks again. It also
        /// picks again when the target's objectMode is 0 or 0x32 or above, or, in fullCheck, 6, 8
        /// or 10. It returns false only when picking again finds nobody; otherwise data holds pixel
        /// distances to the target.
        /// </summary>
        public bool CheckDistanceToPlayers(ref GameModel game, ref EnemyModel enemy, ref CheckDistanceData data, bool fullCheck = false)
        {
            ref var item = ref enemy.characterModel.itemModel;

            // Counts calls, not frames: a move that calls this twice in one frame uses up the
            // cache twice as fast.
            enemy.homingTimer--;
            if (enemy.homingTimer < 0)
            {
                return UpdateEnemyHomingTarget(ref game, ref enemy, ref data, fullCheck);
            }

            int targetObjectId = enemy.homingTargetId;
            int targetObjectMode = 0;
            IntVector2Model targetObjectPosition = new IntVector2Model();
            // If the callback does not run, targetObjectMode stays 0 and the branch below picks a
            // new target.
            game.ActOnCharacter(targetObjectId, (ref GameModel game, ref CharacterModel character) =>
            {
                targetObjectMode = character.itemModel.subItemModel.objectMode;
                targetObjectPosition = character.itemModel.position >> 16;
            });

            if (targetObjectMode == 0 || targetObjectMode >= 0x32 ||
                (fullCheck && (targetObjectMode == 10 || targetObjectMode == 6 || targetObjectMode == 8)))
            {
                return UpdateEnemyHomingTarget(ref game, ref enemy, ref data, fullCheck);
            }

            GetDistanceBetweenPoints(item.position >> 16, targetObjectPosition, ref data);

            CheckIfFacingOppositeDirectionAsTarget(ref game, ref enemy, ref data);

            return true;
        }

        private void GetDistanceBetweenPoints(IntVector2Model pos1, IntVector2Model pos2, ref CheckDistanceData data)
        {
            // Computes pos2 - pos1 per axis and stores absolute values with side flags. Both flags
            // start true, so a zero difference counts as right and above. Example: enemy (100,50)
            // and target (80,60) give dx 20 with right false, dy 10 with above true, and Manhattan
            // distance 30. "Above" means the target's y is greater or equal.
            IntVector2Model distanceVector = pos2;

            distanceVector -= pos1;

            data.isTargetToTheRight_d1_0 = true;
            data.isTargetAbove_d1_1 = true;

            if (distanceVector.x < 0)
            {
                distanceVector.x *= -1;
                data.isTargetToTheRight_d1_0 = false;
            }

            if (distanceVector.y < 0)
            {
                distanceVector.y *= -1;
                data.isTargetAbove_d1_1 = false;
            }

            data.distance_d2_d3 = distanceVector;

            data.manhattanDistance_d0 = distanceVector.x + distanceVector.y;
        }

        /// <summary>
        /// Chooses the nearest candidate by Manhattan distance. The strict &lt; keeps the first
        /// candidate found when there is a tie. Success sets homingTimer to 30 calls. Failure sets
        /// it to 0, so the next call's decrement goes negative and triggers another search; failure
        /// also leaves data with manhattanDistance_d0 at int.MaxValue.
        /// </summary>
        private bool UpdateEnemyHomingTarget(ref GameModel game, ref EnemyModel enemy, ref CheckDistanceData data, bool fullCheck)
        {
            ref var item = ref enemy.characterModel.itemModel;

            IntVector2Model enemyPosition = item.position >> 16;

            // PATCH: Use 'int.MaxValue' instead of short.MaxValue.
            var finalDistanceData = new CheckDistanceData() { manhattanDistance_d0 = int.MaxValue }; // F1C0 0x7FFF << 16

            int closestPlayerId = -1;

            game.players.Iterate(ref game, (ref GameModel game, ref PlayerModel player) =>
            {
                ref var playerItem = ref player.characterModel.itemModel;

                // Dead players are skipped; with fullCheck, players who are not vulnerable are
                // skipped too.
                if (!player.IsAlive || (fullCheck && !playerItem.IsVulnerable))
                {
                    return true;
                }

                CheckDistanceData data = new CheckDistanceData();

                GetDistanceBetweenPoints(enemyPosition, playerItem.position >> 16, ref data);

                if (data.manhattanDistance_d0 < finalDistanceData.manhattanDistance_d0)
                {
                    closestPlayerId = playerItem.subItemModel.objectIndex;
                    finalDistanceData = data;
                }

                return true;
            });

            // PATCH: Add enemy homing targets.
            if (GameSessionConfiguration.data.hasEnemiesHittingEachOther)
            {
                // Enemies that share this CodeId are excluded, which also excludes the searching
                // enemy itself.
                int enemyType = item.subItemModel.CodeId;

                game.enemies.Iterate(ref game, (ref GameModel game, ref EnemyModel enemy) =>
                {
                    ref var enemyItem = ref enemy.characterModel.itemModel;

                    // Exclude enemies of the same type.
                    if (enemyItem.subItemModel.CodeId == enemyType ||
                        !enemyItem.IsActive ||
                        enemy.enemyStatus.HasFlag(EnemyStatus.b4_IgnoreWalls) ||
                        (fullCheck && !enemyItem.IsVulnerable) ||
                        !IsItemInScreenBounds_1A94C(ref game, ref enemyItem))
                    {
                        return true;
                    }

                    CheckDistanceData data1 = new CheckDistanceData();

                    GetDistanceBetweenPoints(enemyPosition, enemyItem.position >> 16, ref data1);

                    if (data1.manhattanDistance_d0 < finalDistanceData.manhattanDistance_d0)
                    {
                        // Despite its name, closestPlayerId can hold an enemy's objectIndex in
                        // this mode.
                        closestPlayerId = enemyItem.subItemModel.objectIndex;
                        finalDistanceData = data1;
                    }

                    return true;
                });
            }

            enemy.homingTargetId = closestPlayerId;
            // data is overwritten even when no target was found.
            data = finalDistanceData;

            if (closestPlayerId == -1)
            {
                enemy.homingTimer = 0;
                return false;
            }

            enemy.homingTimer = 30;

            CheckIfFacingOppositeDirectionAsTarget(ref game, ref enemy, ref data);

            return true;
        }

        /// <summary>
        /// Only compares facings: the flag is true when the two face different ways, whether toward
        /// or away from each other, because positions are not checked.
        /// </summary>
        private void CheckIfFacingOppositeDirectionAsTarget(ref GameModel game, ref EnemyModel enemy, ref CheckDistanceData data)
        {
            int targetObjectId = enemy.homingTargetId;
            bool isTargetFacingRight = false;
            game.ActOnCharacter(targetObjectId, (ref GameModel game, ref CharacterModel character) =>
            {
                isTargetFacingRight = character.itemModel.subItemModel.IsFacingRight;
            });
            data.isTargetFacingOppositeDirection_d1_2 = isTargetFacingRight != enemy.characterModel.itemModel.subItemModel.IsFacingRight;
        }

        public void UpdateOrientation(ref GameModel game, ref EnemyModel enemy, bool isTargetToTheRight)
        {
            // Turns only when globalTimer is a multiple of 8 (e.g. 16 turns, 17 does not), so
            // facing changes at most once per eight ticks.
            if ((game.globalTimer & 7) != 0)
            {
                return;
            }

            enemy.characterModel.itemModel.subItemModel.IsFacingRight = isTargetToTheRight;
        }

        public bool CheckDirectionToReachDistance(ref GameModel game, ref EnemyModel enemy, ref CheckDistanceData data, int distanceToReach, out Direction direction)
        {
            ref var item = ref enemy.characterModel.itemModel;

            direction = Direction.Up_0;
            // The goal distance is spread by enemy slot: (slot * 8) - 20 + distanceToReach.
            // Example: slot 2 with distanceToReach 40 gives 36. This keeps enemies from stacking
            // at one range.
            int distanceToReach8x = (item.subItemModel.objectIndex - GameModel.EnemiesIndex) * 8;
            distanceToReach8x -= 20;
            distanceToReach8x += distanceToReach;

            // Default approach speed; it drops to 6 below when within 3 pixels of the goal.
            enemy.movementSpeed = enemy.SpeedMode_3_F3;

            // With no target, returns false and leaves direction as Up_0.
            if (!CheckDistanceToPlayers(ref game, ref enemy, ref data, false))
            {
                return false;
            }

            int manhattanDistanceToReach = data.manhattanDistance_d0;

            // On return, data.manhattanDistance_d0 holds the absolute gap to the goal, not the
            // distance to the target.
            data.manhattanDistance_d0 -= distanceToReach8x;

            if (data.manhattanDistance_d0 < 0)
            {
                data.manhattanDistance_d0 *= -1;
            }

            if (data.manhattanDistance_d0 <= 3)
            {
                enemy.movementSpeed = 6;
            }

            if (manhattanDistanceToReach == distanceToReach8x)
            {
                direction = Direction.Invalid;
                return true;
            }

            // Closer than the goal means backing away: a target on the right gives Left_6. Farther
            // means closing in.
            if (manhattanDistanceToReach < distanceToReach8x)
            {
                direction = data.isTargetToTheRight_d1_0 ? Direction.Left_6 : Direction.Right_2;
            }
            else
            {
                direction = data.isTargetToTheRight_d1_0 ? Direction.Right_2 : Direction.Left_6;
            }

            return true;
        }

        public void SetInactivityEnemyMode_0_Or_1(ref GameModel game, ref EnemyModel enemy)
        {
            ref var item = ref enemy.characterModel.itemModel;

            // Screen-relative x, computed the same way as in IsItemInScreenBounds_1A94C.
            int positionX = game.cameraPosition.x + (item.position.x >> 16);
            positionX += GameModel.HalfScreenExtraWidth;

            item.subItemModel.IsFacingRight = positionX <= 10;

            if (positionX < 0)
            {
                // Off the left edge: walk Right_2. Off the right edge: walk Left_6. Either way,
                // this overrides the random direction that SetEnemyMode_1 picked.
                SetEnemyMode_1(ref game, ref enemy);
                enemy.movingDinrection = 2;
                return;
            }

            if (positionX > GameModel.ScreenWidth)
            {
                SetEnemyMode_1(ref game, ref enemy);
                enemy.movingDinrection = 6;
                return;
            }

            // Low bytes 0–159 (160 of 256 values) choose idle mode 0; the rest walk in a random
            // direction.
            if ((game.ScrambleNumber() & 255) < 160)
            {
                SetEnemyMode_0(ref game, ref enemy);
                return;
            }

            SetEnemyMode_1(ref game, ref enemy);
        }

        public void UpdateEnemyMoveInertia(ref GameModel game, ref EnemyModel enemy, int backwardsWalkingAnimation_d3)
        {
            ref var item = ref enemy.characterModel.itemModel;

            Direction direction = (Direction)enemy.movingDinrection;
            int movementSpeed = enemy.movementSpeed;
            // Difficulty 12 scales the speed by 15/14 and 14 by 7/6, with integer division.
            // Example: 24 becomes 25 and 28.
            switch (game.difficulty)
            {
                case 12:
                    movementSpeed = movementSpeed * 15 / 14;
                    break;
                case 14:
                    movementSpeed = movementSpeed * 7 / 6;
                    break;
            }
            // For speeds under 256 this amounts to speed << 12, i.e. speed/16 pixels per frame in
            // 16.16. Example: 24 becomes 0x18000, or 1.5 px per frame. Diagonal moves use the full
            // speed on both axes.
            movementSpeed = (movementSpeed & 0xFF) << 16 | movementSpeed >> 0x10;

            movementSpeed >>= 4;

            IntVector2Model vel;

            switch (direction)
            {
                case Direction.Up_0:
                    vel = new IntVector2Model(0, -movementSpeed);
                    break;
                case Direction.UpRight_1:
                    vel = new IntVector2Model(movementSpeed, -movementSpeed);
                    break;
                case Direction.Right_2:
                    vel = new IntVector2Model(movementSpeed, 0);
                    break;
                case Direction.DownRight_3:
                    vel = new IntVector2Model(movementSpeed, movementSpeed);
                    break;
                case Direction.Down_4:
                    vel = new IntVector2Model(0, movementSpeed);
                    break;
                case Direction.DownLeft_5:
                    vel = new IntVector2Model(-movementSpeed, movementSpeed);
                    break;
                case Direction.Left_6:
                    vel = new IntVector2Model(-movementSpeed, 0);
                    break;
                case Direction.UpLeft_7:
                    vel = new IntVector2Model(-movementSpeed, -movementSpeed);
                    break;
                default:
                    vel = new IntVector2Model(0, 0);
                    break;
            }

            item.velocity2 += vel;

            // Walk is used when the facing matches the sign of horizontal motion; otherwise the
            // caller's backwards animation is used.
            if (item.subItemModel.IsFacingRight == vel.x > 0)
            {
                item.subItemModel.SetAnimation(AnimationId.i2_Walk);
            }
            else
            {
                item.subItemModel.SetAnimation(backwardsWalkingAnimation_d3);
            }

            IntVector2Model pos = item.position;

            UpdatePositionAndCheckWorldCollisions(ref game, ref enemy.characterModel, out _, out var hasHorizontalCollision_d5);

            // Zeroing modeTimer when blocked at a side or when position did not change lets the
            // current timed mode run out instead of pushing against a wall.
            if (hasHorizontalCollision_d5 || (pos.x == item.position.x && pos.y == item.position.y))
            {
                enemy.modeTimer = 0;
            }
        }

        public bool SetRandomEnemyMode(ref GameModel game, ref EnemyModel enemy)
        {
            // Picks a mode by subtracting the weights E0..E4 from the roll in turn; the first to
            // go negative wins. Example: E0=20, E1=30 and a roll of 35 give 15, then -15, which
            // chooses mode 1. A roll past the sum of all weights returns false with the mode
            // unchanged.
            int probability = game.GetRandomValue_2(100);

            probability -= enemy.ProbabilityMode_E0;
            if (probability < 0)
            {
                SetEnemyMode_0(ref game, ref enemy);
                return true;
            }

            probability -= enemy.ProbabilityMode_E1;
            if (probability < 0)
            {
                SetEnemyMode_1(ref game, ref enemy);
                return true;
            }

            probability -= enemy.ProbabilityMode_E2;
            if (probability < 0)
            {
                SetEnemyMode_2(ref game, ref enemy);
                return true;
            }

            probability -= enemy.ProbabilityMode_E3;
            if (probability < 0)
            {
                SetEnemyMode_3(ref game, ref enemy);
                return true;
            }

            probability -= enemy.ProbabilityMode_E4;
            if (probability < 0)
            {
                SetEnemyMode_4(ref game, ref enemy);
                return true;
            }

            return false;
        }

        public Direction GetDirectionTowardsTarget(ref GameModel game, ref EnemyModel enemy, ref CheckDistanceData data)
        {
            // With no target, heads Down_4.
            if (!CheckDistanceToPlayers(ref game, ref enemy, ref data, false))
            {
                return Direction.Down_4;
            }

            // Within 2 pixels of the target's y, moves purely sideways. Within 16 pixels of its x,
            // moves purely vertically. Otherwise moves diagonally. Example: target 30 right with
            // greater y gives DownRight_3.
            if (data.distance_d2_d3.y <= 2)
            {
                return data.isTargetToTheRight_d1_0 ? Direction.Right_2 : Direction.Left_6;
            }

            if (data.isTargetAbove_d1_1)
            {
                if (data.distance_d2_d3.x <= 16)
                {
                    return Direction.Down_4;
                }

                return data.isTargetToTheRight_d1_0 ? Direction.DownRight_3 : Direction.DownLeft_5;
            }

            if (data.distance_d2_d3.x <= 16)
            {
                return Direction.Up_0;
            }

            return data.isTargetToTheRight_d1_0 ? Direction.UpRight_1 : Direction.UpLeft_7;
        }

        /// <summary>
        /// Picks a direction at right angles to the line toward the target. The even base index is
        /// chosen the same way as in GetDirectionTowardsTarget, and the low bit of the previous
        /// Manhattan distance picks one of the two side options. Example: target right on the same
        /// row gives index 4 or 5, so Down_4 or Up_0.
        /// </summary>
        public Direction GetCirclingDirection(ref GameModel game, ref EnemyModel enemy, ref CheckDistanceData data)
        {
            // Read before CheckDistanceToPlayers overwrites data, so the parity comes from the
            // caller's previous distance.
            int targetDistanceManhattan_a1 = data.manhattanDistance_d0;

            int directionIndex_d1;

            if (!CheckDistanceToPlayers(ref game, ref enemy, ref data, false))
            {
                // With no target this gives Right_2 or Left_6, the same as a target close in x
                // with a lower y.
                directionIndex_d1 = 0;
            }
            else if (data.distance_d2_d3.y <= 2)
            {
                directionIndex_d1 = data.isTargetToTheRight_d1_0 ? 0x4 : 0xC;
            }
            else if (data.isTargetAbove_d1_1)
            {
                if (data.distance_d2_d3.x <= 0x10)
                {
                    directionIndex_d1 = 0x8;
                }
                else
                {
                    directionIndex_d1 = data.isTargetToTheRight_d1_0 ? 0x6 : 0xA;
                }
            }
            else if (data.distance_d2_d3.x <= 0x10)
            {
                directionIndex_d1 = 0x0;
            }
            else
            {
                directionIndex_d1 = data.isTargetToTheRight_d1_0 ? 0x2 : 0xE;
            }

            directionIndex_d1 += (targetDistanceManhattan_a1 & 1);

            Direction[] nextDirections =
            {
                Direction.Right_2, Direction.Left_6, Direction.DownRight_3, Direction.UpLeft_7, Direction.Down_4, Direction.Up_0, Direction.DownLeft_5, Direction.UpRight_1,
                Direction.Left_6, Direction.Right_2, Direction.UpLeft_7, Direction.DownRight_3, Direction.Up_0, Direction.Down_4, Direction.UpRight_1, Direction.DownLeft_5
            };

            return nextDirections[directionIndex_d1];
        }

        /// <summary>
        /// Knocks down every enemy except boss-mode enemies, CodeId 24, the exception index, and
        /// objectModes 0, 6 and 8. Mode 6 is the one set here, so calling this again does not knock
        /// the same enemy down twice.
        /// </summary>
        public static void KillAllEnemies(ref GameModel game, int exception = -1)
        {
            game.enemies.Iterate(ref game, delegate (ref GameModel game, ref EnemyModel enemy) {
                ref var character = ref enemy.characterModel;
                ref var item = ref character.itemModel;
                ref var subItem = ref item.subItemModel;

                // Exclude toilet and exempted enemies.
                if (enemy.enemyStatus.HasFlag(EnemyStatus.b2_IsBossMode) ||
                    subItem.CodeId == 24 ||
                    subItem.objectIndex == exception ||
                    subItem.objectMode == 0 ||
                    subItem.objectMode == 6 ||
                    subItem.objectMode == 8)
                {
                    return true;
                }

                // Kill an enemy.
                character.lives = 0;
                character.health = 0;
                subItem.SetAnimation(AnimationId.i14_KnockedDown);
                // Zeroing status1 clears every flag at once, including Vulnerable and both grab
                // flags.
                item.status1 = 0;
                subItem.objectMode = 6;
                character.knockedAndThrownVelocityX = 2;
                // Upward launch of 0x53C00 in 16.16, about 5.23 px per frame, with a horizontal
                // knockback value of 2.
                item.velocity.y = -0x53C00;
                // Drops any held weapon before the enemy falls.
                DisposeWeapon(ref game, ref character);

                return true;
            });

            // Fix #41: Enemies can spawn randomly after game over in arcade stage.
            game.spawnEnemyIndex1 = int.MaxValue;
            // All four spawn counters are pushed to int.MaxValue together.
            game.spawnEnemyIndex2 = int.MaxValue;
            game.spawnExtraEnemyIndex1 = int.MaxValue;
            game.spawnExtraEnemyIndex2 = int.MaxValue;
        }

        public static int GetRandomValue_1(ref GameModel game, int min, int random)
        {
            // Shifts the game's random draw by min; the range of the draw comes from
            // game.GetRandomValue_1.
            return min + game.GetRandomValue_1(random);
        }

        public static int GetRandomValue_2(ref GameModel game, int min, int random)
        {
            return min + game.GetRandomValue_2(random);
        }

        public void SetEnemyMode_0(ref GameModel game, ref EnemyModel enemy)
        {
            enemy.mode = 0;
            // Each SetEnemyMode_N sets mode and fills the timer, speed, direction or distance that
            // mode uses, from the enemy's own per-mode parameters.
            enemy.modeTimer = GetRandomValue_1(ref game, enemy.MinTimerMode_0_E6, enemy.RandomTimerMode_0_E7);
        }

        public void SetEnemyMode_1(ref GameModel game, ref EnemyModel enemy)
        {
            enemy.mode = 1;
            enemy.movementSpeed = GetRandomValue_1(ref game, enemy.MinSpeedMode_1_EA, enemy.RandomSpeedMode_1_EB);
            enemy.movingDinrection = game.GetRandomValue_2(8);
            enemy.modeTimer = GetRandomValue_1(ref game, enemy.MinTimerMode_1_E8, enemy.RandomTimerMode_1_E9);
        }

        public void SetEnemyMode_2(ref GameModel game, ref EnemyModel enemy)
        {
            enemy.mode = 2;
            enemy.movementSpeed = GetRandomValue_1(ref game, enemy.MinSpeedMode_2_ED, enemy.RandomSpeedMode_2_EE);
            // Mode 2 uses a fixed timer rather than a random one.
            enemy.modeTimer = enemy.TimerMode_2_EC;
        }

        public void SetEnemyMode_3(ref GameModel game, ref EnemyModel enemy)
        {
            enemy.mode = 3;
            enemy.modeTimer = GetRandomValue_1(ref game, enemy.MinTimerMode_3_F1, enemy.RandomTimerMode_3_F2);
            enemy.distance = GetRandomValue_1(ref game, enemy.MinDistanceMode_3_EF, enemy.RandomDistanceMode_3_F0);
            enemy.movementSpeed = enemy.SpeedMode_3_F3;
        }

        public void SetEnemyMode_4(ref GameModel game, ref EnemyModel enemy)
        {
            enemy.mode = 4;
            enemy.movementSpeed = GetRandomValue_1(ref game, enemy.MinSpeedMode_4_F6, enemy.RandomSpeedMode_4_F7);
            enemy.distance = game.GetRandomValue_2(2);
            enemy.modeTimer = GetRandomValue_1(ref game, enemy.MinTimerMode_4_F4, enemy.RandomTimerMode_4_F5);
        }

        public void SetEnemyMode_5(ref GameModel game, ref EnemyModel enemy)
        {
            enemy.mode = 5;
            enemy.movementSpeed = GetRandomValue_1(ref game, enemy.MinSpeedMode_5_FA, enemy.RandomSpeedMode_5_FB);
            enemy.modeTimer = GetRandomValue_1(ref game, enemy.MinTimerMode_5_F8, enemy.RandomTimerMode_5_F9);
        }

        public void SetEnemyMode_6(ref GameModel game, ref EnemyModel enemy)
        {
            enemy.mode = 6;
            // Fixed values: speed 24 (1.5 px per frame through UpdateEnemyMoveInertia) and 30
            // timer ticks; distance is the random draw minus 1.
            enemy.movementSpeed = 24;
            enemy.modeTimer = 30;
            enemy.distance = game.GetRandomValue_2(3) - 1;
        }

        /// <summary>
        /// Distances are whole pixels and absolute; the flags carry the side. Filled by
        /// GetDistanceBetweenPoints and CheckIfFacingOppositeDirectionAsTarget.
        /// </summary>
        public struct CheckDistanceData
        {
            public int manhattanDistance_d0;
            public bool isTargetToTheRight_d1_0;
            public bool isTargetAbove_d1_1;
            public bool isTargetFacingOppositeDirection_d1_2;
            public IntVector2Model distance_d2_d3;
        }

        public void InitEnemyByPlayerDistance(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var character = ref enemy.characterModel;
            ref var item = ref character.itemModel;
            ref var subItem = ref item.subItemModel;

            // A hit or grab takes priority, and the enemy stays dormant this frame.
            if (CheckHitsAndGrabs(frameInfo, ref character))
                return;

            // Enemies with screen x below 48 wake without any player check. Beyond that, they need
            // a target within 112 pixels in x and must not be lower than camera y + 218.
            if (game.cameraPosition.x + (item.position.x >> 16) >= 48)
            {
                var data = new EnemyController.CheckDistanceData();

                if (!CheckDistanceToPlayers(ref game, ref enemy, ref data, false) ||
                    data.distance_d2_d3.x > 112 ||
                        ((item.position.y >> 16) > game.cameraPosition.y + 218))
                {
                    // A dormant enemy skips the wall clamp in UpdateEnemy for this frame.
                    enemy.enemyStatus.SetFlag(EnemyStatus.b4_IgnoreWalls, true);
                    return;
                }
            }

            // Wake-up: idle mode with a 20-tick timer, and objectMode 2 so the next
            // CallEnemySpecificMove finds the row's index-1 controller.
            enemy.mode = 0;
            enemy.modeTimer = 20;
            subItem.objectMode = 2;
        }

        public static bool IsItemInScreenBounds_1A94C(ref GameModel game, ref ItemModel item)
        {
            int pos = game.cameraPosition.x + (item.position.x >> 16);
            pos += GameModel.HalfScreenExtraWidth;
            // Both edges are inclusive: 0 and ScreenWidth count as on screen.
            return pos >= 0 && pos <= GameModel.ScreenWidth;
        }

        /// <summary>
        /// second_display.
        /// </summary>
        public void TriggerSlowMotion(IUpdateFrameControllableInfo frameInfo, int numFrames)
        {
            // Replaces any remaining slow-motion count rather than adding to it.
            frameInfo.EditableGameState.slowMotionFramesLeft = numFrames;
        }

        /// <summary>
        /// SUB_F736.
        /// </summary>
        public int GetGroundWeaponToPickUp_F736(ref GameModel game, ref CharacterModel character)
        {
            // x comes from screenPosition and y from position, for both the character and each
            // candidate item.
            ref var item = ref character.itemModel;
            int positionX = item.subItemModel.screenPosition.x >> 16;
            int positionY = item.position.y >> 16;
            BoundingBox boundingBox = item.CollisionBox;
            int weaponIndexToPick = -1;

            game.items.Iterate(ref game, delegate (ref GameModel game, ref ItemModel item) {
                // Skips items that are inactive, already held, or not flagged vulnerable.
                if (!item.status4.HasFlag(ObjectStatus4.b7_IsActive) ||
                    item.status4.HasFlag(ObjectStatus4.b0_HasWeapon) ||
                    !item.status1.HasFlag(ObjectStatus1.b7_Vulnerable))
                {
                    return true;
                }

                ref var subItem = ref item.subItemModel;

                int d2;

                // Depth test: d2 = (charY + charDepth) - (itemY - itemDepth) must lie in
                // 0..2*(charDepth+itemDepth). That is the same as |charY - itemY| <= charDepth +
                // itemDepth.
                d2 = boundingBox.depth;
                int d3 = d2;
                d2 += positionY;
                int d0 = item.position.y >> 16;
                int d1 = item.CollisionBox.depth;
                d0 -= d1;
                d2 -= d0;
                if (d2 < 0)
                {
                    return true;
                }

                d1 += d1;
                d3 += d3;
                d1 += d3;

                if (d2 > d1)
                {
                    return true;
                }

                // The x test is one-sided and does not depend on facing: itemX - charX must be at
                // least cW - iW and below 3*cW + iW. Example: cW 10 and iW 6 allow offsets 4
                // through 35.
                d0 = (subItem.screenPosition.x >> 16) + item.CollisionBox.rect.width;
                d2 = positionX + boundingBox.rect.width;
                d0 -= d2;

                // this changes when the item is behind the chacter
                if (d0 < 0)
                {
                    return true;
                }

                d2 = boundingBox.rect.width * 2;
                d2 += item.CollisionBox.rect.width * 2;

                if (d0 >= d2)
                {
                    return true;
                }

                if (subItem.CodeId >= 70)
                {
                    // skip non-items
                    return true;
                }

                // The callback returns false only here, on a match, while every other path returns
                // true. The index is -1 if nothing matches.
                weaponIndexToPick = subItem.objectIndex;
                return false;
            });

            return weaponIndexToPick;
        }

        /// <summary>
        /// CALL_F7AC, F7B0.
        /// </summary>
        public void PickUpWeapon_F7AC(IUpdateFrameControllableInfo frameInfo, ref CharacterModel character, int itemIdToPick)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var item = ref character.itemModel;
            ref var subItem = ref item.subItemModel;

            // Read before being set, so the swap branch sees whether a weapon was held before this
            // call.
            bool itemHasWeapon = item.status4.HasFlag(ObjectStatus4.b0_HasWeapon);
            item.status4.SetFlag(ObjectStatus4.b0_HasWeapon, true);
            if (itemHasWeapon)
            {
                IntVector2Model weaponPos = new IntVector2Model();
                game.ActOnItem(itemIdToPick, delegate (ref GameModel game, ref ItemModel pickedUpItem) {
                    weaponPos = pickedUpItem.position;
                });

                // Swap: the old weapon is released at the new weapon's position with zero
                // velocity3, objectMode 8 and nextAnimationId 4.
                game.ActOnItem(item.heldItemId, delegate (ref GameModel game, ref ItemModel heldItem) {
                    ref var subItem = ref heldItem.subItemModel;

                    heldItem.status4.SetFlag(ObjectStatus4.b0_HasWeapon, false);
                    heldItem.position = weaponPos;
                    heldItem.velocity3 = new IntVector2Model(0, 0);
                    subItem.objectMode = 8;
                    subItem.nextAnimationId = 4;
                });
            }

            // The link is two-way: the character stores the item and the item stores the
            // character's objectIndex.
            item.heldItemId = itemIdToPick; // F7B4

            int objectId = subItem.objectIndex;
            bool wasThrownByPlayer = false;
            game.ActOnItem(itemIdToPick, delegate (ref GameModel game, ref ItemModel item) {
                // Must be read before heldItemId is overwritten below: an item in objectMode 6
                // whose heldItemId is a player counts as a player throw.
                wasThrownByPlayer = item.subItemModel.objectMode == 6 && GameModel.IsPlayer(item.heldItemId);
                
                item.status4.SetFlag(ObjectStatus4.b0_HasWeapon, true);
                item.heldItemId = objectId;

                item.subItemModel.objectMode = 2;
                item.status4.SetFlag(ObjectStatus4.b1_EffectPlayersOnly, false);
            });

            if (wasThrownByPlayer)
            {
                frameInfo.ScheduleTrigger(() => new AchievementTrigger(AchievementsService.Achievement.CatchThis));
            }
        }

        /// <summary>
        /// The enemies' hit check: by default it strikes the players only (see
        /// CheckHittingEntities); returns whether someone was hit this frame.
        /// </summary>
        internal bool CheckHittingEntities_4FB2(IUpdateFrameControllableInfo frameInfo, ref CharacterModel character,
            bool checkPlayers = true, bool checkEnemies = false, bool checkContainers = false)
        {
            // Passes the call straight through; the defaults target players only.
            return CheckHittingEntities(frameInfo, ref character, checkPlayers, checkEnemies, checkContainers);
        }

        /// <summary>
        /// EnemyCheckHitting, SUB_F812, enemy in.
        /// </summary>
        public void CheckHittingEntitiesIfNotVeryEasy_1D56E(IUpdateFrameControllableInfo frameInfo, ref CharacterModel character)
        {
            // Difficulty 0 makes enemies skip their hit check entirely.
            if (frameInfo.EditableGameState.difficulty != 0)
                CheckHittingEntities_4FB2(frameInfo, ref character, true, false);
        }

        public void CheckComboReductionAchievement(ref GameModel game, ref CharacterModel character)
        {
            // Masking off bit 0 maps ids 12–19 into 12–18. While in those animations, including
            // i14_KnockedDown, the counter does not decay.
            if (((character.itemModel.subItemModel.nextAnimationId
                    & ~1) >= 12) && ((character.itemModel.subItemModel.nextAnimationId
                    & ~1) <= 18))
                {
                    return;
                }
                // Decays by one every 18 global ticks and stops at zero.
                if (character.beingComboedCount > 0 && (game.globalTimer % 18) == 0)
                {
                    character.beingComboedCount--;
                }
        }

        public void CheckComboAchievement(IUpdateFrameControllableInfo frameInfo, ref CharacterModel character, int increment = 1)
        {
            // Reaching 10 or more schedules the Combo trigger and resets to 0, dropping any
            // excess. Example: 8 + 3 gives 11, which triggers and resets.
            character.beingComboedCount += increment;
            if (character.beingComboedCount >= 10)
            {
                frameInfo.ScheduleTrigger(() => new AchievementTrigger(AchievementsService.Achievement.Combo));
                character.beingComboedCount = 0;
            }
        }
    }
}
