
/*
 * Runs Galsia's knife lunge. When the enemy.distance counter runs out, Galsia aims at its target
 * through Sub_F618 and speeds up by half. It then holds a 40-frame wind-up, and moves for 60 plus
 * a random number of frames while counting down. While moving it needs a knife item: the first
 * moving frame takes a free item slot, links it both ways and configures it through
 * SetupEnemyWeapon_1429E. Later frames test the knife against other entities.
 */
namespace Sor2NewEra.Gameplay
{
    public class KnifeGalsiaController : IEnemyMoveController
    {
        /// <summary>
        /// 151552 is 0x25000, 2.3125 pixels per frame in 16.16; the caller's increase by half
        /// raises the top speed to 227328.
        /// </summary>
        const int MaxVelocity = 151552;

        public static void GalsiaWeapon(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var charModel = ref enemy.characterModel;
            ref var itemModel = ref charModel.itemModel;
            ref var subItemModel = ref itemModel.subItemModel;

            // Animation 56 is set first each frame and stays unless the wind-up, no-player or
            // no-slot branches replace it.
            subItemModel.SetAnimation(56);

            if (controller.CheckHitsAndGrabs(frameInfo, ref charModel))
            {
                return;
            }
            if (enemy.distance <= 0)
            {
                var enemyData = new EnemyController.CheckDistanceData();
                
                if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref enemyData))
                {
                    subItemModel.SetAnimation(AnimationId.i0_Standing);
                    return;
                }

                // Far targets over 120 on x trigger a new aim. With improvements on, so does a
                // Galsia whose velocity is zero, even when close.
                if (enemyData.distance_d2_d3.x > 120 || (GameSessionConfiguration.data.hasImprovements && itemModel.velocity.x == 0 && itemModel.velocity.y == 0))
                {
                    Sub_F618(frameInfo, ref enemy, controller, ref enemyData);
                    // Adds half again: 0x18000 (1.5 pixels) becomes 0x24000 (2.25 pixels).
                    itemModel.velocity += itemModel.velocity >> 1;

                    enemy.distance = game.GetRandomValue_2(60) + 60;
                    enemy.modeTimer = 40;
                }
                else
                {
                    // distance++ cancels the distance-- below, so the counter stays at 0. Galsia
                    // keeps its old velocity and re-checks next frame.
                    enemy.distance++;
                }
            }

            // The 40-frame wind-up: velocity2 is not updated while it runs, and the early return
            // leaves the counter untouched.
            if (enemy.modeTimer != 0)
            {
                enemy.modeTimer--;
                subItemModel.SetAnimation(54);
                return;
            }

            enemy.distance--;

            itemModel.velocity2 = itemModel.velocity;

            // Facing is set toward the target but the aim point sits 12 pixels short of it. With
            // the target 5 pixels to the right, x velocity points left while Galsia faces right,
            // and the trigger is scheduled.
            if ((itemModel.velocity2.x < 0 && subItemModel.IsFacingRight)
                || (itemModel.velocity2.x > 0 && !subItemModel.IsFacingRight))
            {
                frameInfo.ScheduleTrigger(() =>
                    new AchievementTrigger(AchievementsService.Achievement.Moonwalker));
            }

            if (itemModel.status4.HasFlag(ObjectStatus4.b0_HasWeapon))
            {
                controller.CheckHittingEntities_4FB2(frameInfo, ref charModel, true, false, false);
                return;
            }

            int freeObjSlot = frameInfo.Controller.GetFreeItemSlot_10F6C(ref game);
            // A negative slot means no free item; Galsia shows standing for this frame and tries
            // again on the next.
            if (freeObjSlot < 0)
            {
                subItemModel.SetAnimation(AnimationId.i0_Standing);
                return;
            }

            itemModel.heldItemId = freeObjSlot;
            FlagUtilities.SetFlag(ref itemModel.status4, ObjectStatus4.b0_HasWeapon, true);

            var objIndex = subItemModel.objectIndex;
            // ref locals cannot be captured in a lambda, so objectIndex is copied out first; both
            // items now hold each other's index through heldItemId.
            game.ActOnItem(freeObjSlot, (ref GameModel gameState, ref ItemModel item) =>
            {
                ref var subItem = ref item.subItemModel;
                item.heldItemId = objIndex;
                subItem.pack = ContentPacks.OriginalPackHash;
                subItem.entityType = 0x1E;
            });

            SetupEnemyWeapon_1429E(frameInfo, ref enemy, controller, 8);
        }

        public static void SetupEnemyWeapon_1429E(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, int boxWidth, int objectMode = 2)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var enemyItemModel = ref enemy.characterModel.itemModel;

            // The knife first takes Galsia's position, then the rest of its state is set.
            controller.CopyPosition_10FC8(ref game, ref enemyItemModel, enemyItemModel.heldItemId, default);

            var isFacingRight = enemyItemModel.subItemModel.IsFacingRight;
            game.ActOnItem(enemyItemModel.heldItemId, (ref GameModel gameState, ref ItemModel item) =>
            {
                ref var itemSubItem = ref item.subItemModel;
                // This is an assignment, not SetFlag, so every other status1 flag on the knife is
                // cleared.
                item.status1 = ObjectStatus1.b7_Vulnerable;
                itemSubItem.SetAnimation(0, isFacingRight);
                itemSubItem.objectMode = objectMode;
                int height = 8;
                int width = height;
                // The box is boxWidth wide and 8 high and deep; GalsiaWeapon passes a width of 8.
                item.CollisionBox = new BoundingBox
                {
                    rect = new IntRect2Model { width = boxWidth, height = height },
                    depth = width
                };
                item.status4.SetFlag(ObjectStatus4.b7_IsActive, true);
                item.status4.SetFlag(ObjectStatus4.b0_HasWeapon, true);
                item.grabComboCount = 3;
                itemSubItem.ignoreRendering = false;
            });
        }

        /// <summary>
        /// Writes Galsia's velocity toward a point 12 pixels short of the target on Galsia's side,
        /// keeping the x to y ratio of the offset. Galsia is turned to face the target first, which
        /// fixes which side that point is on.
        /// </summary>
        public static void Sub_F618(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var itemModel = ref enemy.characterModel.itemModel;
            ref var subItemModel = ref itemModel.subItemModel;

            IntVector2Model targetPosition = new IntVector2Model();
            game.ActOnItem(enemy.homingTargetId, (ref GameModel gameState, ref ItemModel item) =>
            {
                targetPosition = item.position;
            });

            subItemModel.IsFacingRight = data.isTargetToTheRight_d1_0;
            int var_xVelocity = 786432 * (subItemModel.IsFacingRight ? -1 : 1);
            var_xVelocity += targetPosition.x;
            var_xVelocity -= itemModel.position.x;
            // >> 8 scales the 16.16 offsets before the doubling loop below brings them up.
            var_xVelocity >>= 8;

            int var_yVelocity = targetPosition.y - itemModel.position.y;
            var_yVelocity >>= 8;

            // When the offsets add up to zero, for example both zero, x becomes 0x10000; that
            // value has bit 16 set, so the loop below does not run.
            if (var_xVelocity + var_yVelocity == 0)
            {
                var_xVelocity = 0x10000;
            }

            int xSum = var_xVelocity;
            if (xSum < 0)
            {
                xSum = -xSum;
            }

            int ySum = var_yVelocity;
            if (ySum < 0)
            {
                ySum = -ySum;
            }

            // Doubles both components together until bit 16 of either size is set. For example,
            // 0x3000 and 0x1000 become 0x18000 and 0x8000 after three doublings, which is 1.5 and
            // 0.5 pixels per frame.
            while ((xSum & 0x10000) == 0 && (ySum & 0x10000) == 0)
            {
                xSum <<= 1;
                ySum <<= 1;
                var_xVelocity <<= 1;
                var_yVelocity <<= 1;
            }

            // With improvements on, each axis is clamped to plus or minus MaxVelocity separately,
            // before the caller adds half.
            if (GameSessionConfiguration.data.hasImprovements)
            {
                if (var_xVelocity > MaxVelocity)
                {
                    var_xVelocity = MaxVelocity;
                }
                else if (var_xVelocity < -MaxVelocity)
                {
                    var_xVelocity = -MaxVelocity;
                }

                if (var_yVelocity > MaxVelocity)
                {
                    var_yVelocity = MaxVelocity;
                }
                else if (var_yVelocity < -MaxVelocity)
                {
                    var_yVelocity = -MaxVelocity;
                }
            }

            itemModel.velocity.x = var_xVelocity;
            itemModel.velocity.y = var_yVelocity;
        }

        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            GalsiaWeapon(frameInfo, ref enemy, controller);
        }
    }
}
