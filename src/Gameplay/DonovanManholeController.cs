/*
 * Starts a hidden enemy's leap out of a manhole once a player comes near. Each UpdateMove call
 * reruns JumpFromManhole, which keeps the enemy invisible and ignoring walls until three things
 * hold: a player is found, that player is within 80 horizontally, and the enemy is inside the
 * screen bounds. On that update SpawnPipe gives the enemy a linked weapon item. The enemy then
 * becomes visible and vulnerable and is launched with negative x and y speeds in object mode 32.
 * ManholeOffEffect then throws the rightmost active CodeId 39 item into the air.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class DonovanManholeController : IEnemyMoveController
    {
        public static void JumpFromManhole(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel itemModel = ref enemy.characterModel.itemModel;
            ref SubItemModel subItemModel = ref itemModel.subItemModel;
            // Vulnerability is cleared on every call, so the enemy can't be hit while it waits;
            // only the jump branch turns it on again.
            FlagUtilities.SetFlag(ref itemModel.status1, ObjectStatus1.b7_Vulnerable, false);
            EnemyController.CheckDistanceData distanceData = default;
            // Any single failure keeps the enemy waiting: no player found, a horizontal distance
            // over 80, or the enemy outside the screen bounds.
            if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref distanceData, false)
                || distanceData.distance_d2_d3.x > 80
                || !EnemyController.IsItemInScreenBounds_1A94C(ref game, ref itemModel))
            {
                subItemModel.ignoreRendering = true;
                FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b4_IgnoreWalls, true);
            }
            else
            {
                SpawnPipe(frameInfo, ref enemy, controller);
                subItemModel.ignoreRendering = false;
                FlagUtilities.SetFlag(ref itemModel.status1, ObjectStatus1.b7_Vulnerable, true);
                FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
                // Speeds are 16.16 fixed point (0x10000 per pixel): y is -4.0 and x is -2.0 per
                // update.
                itemModel.velocity.y = -262144;
                itemModel.velocity.x = -131072;
                subItemModel.SetAnimation(AnimationId.i40_DonovanManholeJump);
                // Object mode 32 is also the default mode GalsiaController_143B4.Update gives an
                // enemy for its drop.
                subItemModel.objectMode = 32;
                ManholeOffEffect(ref game, ref itemModel);
            }
        }

        private static void SpawnPipe(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel itemModel = ref enemy.characterModel.itemModel;
            ref SubItemModel subItemModel = ref itemModel.subItemModel;
            // A result of -1 means no item slot is free, and no weapon item is made.
            int freeItemSlot_10F6C = frameInfo.Controller.GetFreeItemSlot_10F6C(ref game);
            if (freeItemSlot_10F6C == -1)
            {
                subItemModel.ignoreRendering = true;
                FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b4_IgnoreWalls, true);
            }
            else
            {
                // The enemy and the new item point at each other: the enemy's heldItemId is the
                // slot, and the item's heldItemId is the enemy's objectIndex.
                itemModel.heldItemId = freeItemSlot_10F6C;
                FlagUtilities.SetFlag(ref itemModel.status4, ObjectStatus4.b0_HasWeapon, true);
                // objectIndex is copied into a plain local because a lambda can't capture a ref
                // local such as subItemModel.
                int objectIndex = subItemModel.objectIndex;
                game.ActOnItem(freeItemSlot_10F6C, delegate (ref GameModel game, ref ItemModel item)
                {
                    ref SubItemModel subItemModel = ref item.subItemModel;
                    item.heldItemId = objectIndex;
                    subItemModel.pack = ContentPacks.OriginalPackHash;
                    // Entity type 31 is the value SetPipeDonovan also passes to SpawnWeapon, and
                    // the one the pick-up checks pair with CodeId 5.
                    subItemModel.entityType = 31;
                });
                KnifeGalsiaController.SetupEnemyWeapon_1429E(frameInfo, ref enemy, controller, 24, 2);
            }
        }

        private static void ManholeOffEffect(ref GameModel game, ref ItemModel item)
        {
            // Both start at -1. The scan keeps the largest position.x among active CodeId 39
            // items, and an equal x replaces the earlier pick; for example, x 100 then 300 leaves
            // 300.
            int manholeItemX = -1;
            int manholeItemId = -1;
            bool PickManhole(ref GameModel game, ref ItemModel item)
            {
                ref SubItemModel subItem_0 = ref item.subItemModel;
                if (!subItem_0.IsActive
                    || subItem_0.CodeId != 39
                    || item.position.x < manholeItemX)
                {
                    // PickManhole returns true for every item, whether it picks it or skips it.
                    return true;
                }
                manholeItemX = item.position.x;
                manholeItemId = subItem_0.objectIndex;
                return true;
            }
            game.items.Iterate(ref game, PickManhole, false);
            // Nothing is thrown when no candidate was found or the best one sat at x below 0.
            if (manholeItemX >= 0)
            {
                game.ActOnItem(manholeItemId, delegate (ref GameModel game, ref ItemModel item)
                {
                    ref SubItemModel subItem = ref item.subItemModel;
                    subItem.objectMode = 6;
                    subItem.nextAnimationId = 2;
                    // The pending height in velocity3.y is folded into position.y first. Only then
                    // is velocity3.y set to -4.0, with velocity x and y at 6.0 and -4.0.
                    item.position.y += item.velocity3.y;
                    item.velocity.x = 393216;
                    item.velocity.y = -262144;
                    item.velocity3.y = -262144;
                    subItem.hasJustTeleported = true;
                });
            }
        }

        public void UpdateMove(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller)
        {
            JumpFromManhole(frameInfo, ref enemy, controller);
        }
    }
}
