/*
 * Takes a breakable container from idle, through its break, to the item it holds.
 * ContainerBreakController_10C28 removes an idle container once it is far enough from the camera.
 * On a frame where it finds the hit flag, it starts a break and plays a sound. The break sets a
 * frame counter, a saved x and a launch velocity, which BreakingContainerController_10D0C consumes
 * to bounce and flicker the container before switching it off. SpawnItemFromCrate rewrites the
 * same item slot as the contents. With hasImprovements this happens at the hit, and a copy of the
 * container in a free slot plays the break; otherwise it happens when the break ends.
 */
using Sor2NewEra.RomExtract;

namespace Sor2NewEra.Gameplay
{
    public class BreakingContainerController_10D0C : IItemMoveController
    {
        /// <summary>
        /// grabComboCount is the frame counter that the hit sets to 40. From that start the
        /// container moves for 40 calls, and the 41st call finishes the break.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref ItemModel item)
        {
            ref var model = ref frameInfo.EditableGameState;
            ref var subItemModel = ref item.subItemModel;
            if ((model.globalTimer & 1) == 0)
                subItemModel.ignoreRendering = !subItemModel.ignoreRendering;
            if (--item.grabComboCount >= 0)
            {
                item.velocity2.x = item.velocity.x;
                item.velocity3.y += item.velocity.y;
                item.velocity.y += 128 * 128;
                // velocity3.y is a height offset built up from velocity.y, and a value of 0 or
                // more counts as landing. Example: with height 0 and the hit's vy of -131072, plus
                // 16384 a frame, height is back to 0 on the 17th frame, when vy is 147456. The
                // shift and negation then give vy -73728, and the sideways speed is halved.
                if (item.velocity3.y >= 0)
                {
                    item.velocity >>= 1;
                    item.velocity.y = -item.velocity.y;
                    item.velocity3.y = 0;
                }

                EnemyController.UpdateItemPositionAndCheckWorldCollisions(ref model, ref item, out _, out _);
            }
            else
            {
                // Restores the x saved at the hit, so anything spawned from this item below starts
                // at the x where the container was struck.
                item.position.x = item.unknownPosition4_62_66.x;
                if (subItemModel.CodeId == 69)
                {
                    var point = new IntVector2Model(0, item.position.y);
                    CharacterController.SpawnExplosion(frameInfo, ref item, point, 10, 3);
                }

                subItemModel.objectMode = 0;
                item.status1 = (ObjectStatus1)0;
                subItemModel.ignoreRendering = false;
                // With hasImprovements the contents were already released when the hit registered,
                // so they are not released a second time here.
                if (GameSessionConfiguration.data.hasImprovements)
                    return;
                var players = GameController.GetNumberOfActivePlayers(in model, true);
                // A forced count of 1 keeps contents marked two-players-only inside.
                if (GameSessionConfiguration.data.hasNinpoKageBunshin)
                    players = 1;
                if (item.containedItemEntityId != -1 && (players > 1 || !item.insideForTwoPlayersOnly))
                    SpawnItemFromCrate(frameInfo, ref item);
            }
        }

        /// <summary>
        /// Rewrites this item slot in place as the container's contents. It clears motion, status
        /// and references, and takes pack and entity type from the contained fields. It then sets
        /// those fields to -1, so the contents come out only once. Both callers check
        /// containedItemEntityId first.
        /// </summary>
        public static void SpawnItemFromCrate(IUpdateFrameControllableInfo frameInfo, ref ItemModel item)
        {
            ref var subItemModel = ref item.subItemModel;
            subItemModel.currentAnimationId = -1;
            item.velocity3 = item.velocity2 = new IntVector2Model();
            item.status1 = (ObjectStatus1)0;
            item.status5 = (ObjectStatus5)0;
            item.status4 = (ObjectStatus4)0;
            subItemModel.referencedObjectId = -1;
            subItemModel.paletteLine = 0;
            item.grabComboCount = 3;
            subItemModel.pack = item.containedItemPackHash;
            subItemModel.entityType = item.containedItemEntityId;
            item.containedItemPackHash = -1;
            item.containedItemEntityId = -1;
            // Weapons come first in containedItemsSettings and goodies follow them. A weapon uses
            // its offset from ContainerableWeaponsBaseId, while a goodie at
            // ContainerableGoodiesBaseId + 2 uses index ContainerableWeaponsCount + 2.
            var index = subItemModel.entityType;
            if (index >= RomGuide.ContainerableGoodiesBaseId)
                index = index - RomGuide.ContainerableGoodiesBaseId + RomGuide.ContainerableWeaponsCount;
            else index -= RomGuide.ContainerableWeaponsBaseId;
            var settings = RomGuide.containedItemsSettings[index];
            // 5 sets bits 0 and 2 and leaves bit 1 clear: the item becomes vulnerable and active,
            // and the obstacle flag is cleared.
            const int flags = 5;
            item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, (flags & (1 << 0)) > 0);
            item.status4.SetFlag(ObjectStatus4.b6_IsObstacle, (flags & (1 << 1)) > 0);
            item.status4.SetFlag(ObjectStatus4.b7_IsActive, (flags & (1 << 2)) > 0);
            subItemModel.nextAnimationId = settings.nextAnimation;
            subItemModel.IsFacingRight = settings.isFacingRight;
            subItemModel.objectMode = settings.objectMode;
            item.CollisionBox = settings.collisionBox;
            subItemModel.ignoreRendering = false;
        }
    }

    public class ContainerBreakController_10C28 : IItemMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref ItemModel item)
        {
            ref var model = ref frameInfo.EditableGameState;
            ref var subItemModel = ref item.subItemModel;
            if (model.cameraPosition.x + (item.position.x >> 16) < -32 - GameModel.HalfScreenExtraWidth)
            {
                subItemModel.objectMode = 0;
                item.status1 = (ObjectStatus1)0;
                subItemModel.ignoreRendering = false;
                return;
            }

            // The flag is cleared right after it is read, so each hit starts the break only once.
            var wasHit = item.status1.HasFlag(ObjectStatus1.b2_IsBeingHit);
            item.status1.SetFlag(ObjectStatus1.b2_IsBeingHit, false);
            if (!wasHit)
                return;
            subItemModel.objectMode = 4;
            subItemModel.SetAnimation(2);
            item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, false);
            item.status4.SetFlag(ObjectStatus4.b6_IsObstacle, false);
            // Sets up what BreakingContainerController_10D0C reads: a 40-frame counter, the x to
            // restore at the end, and a launch of -2.0 vertically and 1.0 sideways in 16.16 units,
            // with the sideways part mirrored when the container is hit from the right.
            item.grabComboCount = 40;
            item.unknownPosition4_62_66.x = item.position.x;
            item.velocity.y = -2 * 65536;
            item.velocity.x = 65536;
            if (item.status1.HasFlag(ObjectStatus1.b0_WasHitFromRight))
                item.velocity.x = -item.velocity.x;
            var soundName = "SE14";
            switch (subItemModel.CodeId)
            {
                case 48:
                    soundName = "SE47";
                    break;
                case 63:
                    soundName = "SE49";
                    break;
                case 69:
                    soundName = "SE48";
                    break;
            }

            var itemIndex = subItemModel.objectIndex;
            frameInfo.Schedule(() =>
                new AudioEffect(itemIndex, ContentPacks.OriginalPackHash, soundName, AudioEffect.Channel.prioritary,
                    false), 0);
            if (!GameSessionConfiguration.data.hasImprovements)
                return;
            var players = GameController.GetNumberOfActivePlayers(in model, true);
            if (GameSessionConfiguration.data.hasNinpoKageBunshin)
                players = 1;
            // The contents come out at once here. A copy of this container goes into a free slot
            // to play the break, and this item becomes the contents. If no slot is free, the copy
            // is skipped but the contents still appear.
            if (item.containedItemEntityId != -1 && (players > 1 || !item.insideForTwoPlayersOnly))
            {
                var controller = frameInfo.Controller;
                var freeItemIndex = controller.GetFreeItemSlot_10F6C(ref model);
                if (freeItemIndex != -1)
                {
                    model.ActOnItem(freeItemIndex, (ref GameModel game, ref ItemModel newItem) =>
                    {
                        var copy = default(ItemModel);
                        game.ActOnItem(itemIndex,
                            (ref GameModel sourceGame, ref ItemModel originalItem) => copy = originalItem);
                        newItem = copy;
                        ref var newSubItemModel = ref newItem.subItemModel;
                        newSubItemModel.objectIndex = freeItemIndex;
                        // The copy keeps every field of the source except its index, which becomes
                        // the free slot's, and its z-order, set to its screen y plus 0x10000.
                        newSubItemModel.customZOrder = newSubItemModel.screenPosition.y + 0x10000;
                    });
                }

                BreakingContainerController_10D0C.SpawnItemFromCrate(frameInfo, ref item);
            }
        }
    }
}
