/*
 * Runs one frame of Mr X's upward burst. UpdateMove passes a fixed muzzle offset to the public
 * static Fire_1F05A. On frames where modeTimer is a multiple of 8, Fire_1F05A spawns a bullet into
 * a free item slot and releases one casing from the chain hanging off the holder item in
 * lastAttackedCharacterId. modeTimer counts down the burst and is then rearmed as the 24-frame
 * lowering time.
 */
namespace Sor2NewEra.Gameplay
{
    public partial class MrXVerticalFireController_1F03C : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            // In 16.16 fixed point these are -16 and -52 whole units.
            Fire_1F05A(frameInfo, ref enemy, controller, new IntVector2Model(-16 << 16, -52 << 16));
        }

        /// <summary>
        /// One frame of a burst from the muzzle offset (16.16, mirrored for facing): the bullet
        /// and its casing follow the one-in-eight cadence of modeTimer. When the burst time is up
        /// the gun is lowered for 24 frames while the last casings fall (mode 32).
        /// </summary>
        public static void Fire_1F05A(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, IntVector2Model muzzle)
        {
            // While hits or grabs claim the frame, nothing fires and modeTimer does not move, so
            // the burst pauses.
            if (controller.CheckHitsAndGrabs(frameInfo, ref enemy.characterModel))
            {
                return;
            }

            // Both spawners test modeTimer before it is decremented, so they fire on the same
            // frames. The z-order argument 1 is shifted by 16, and 0x8000 is the base added to the
            // casing's random x velocity.
            TrySpawnBullet_1F0FE(frameInfo, ref enemy, controller, muzzle, 114);
            TrySpawnBulletRicochet_1F1D4(frameInfo, ref enemy, controller, 0x8000, 1);
            if (--enemy.modeTimer >= 0)
            {
                return;
            }

            enemy.modeTimer = 24;
            enemy.characterModel.itemModel.subItemModel.objectMode = 32;
        }

        /// <summary>
        /// Fires only when the low three bits of modeTimer are zero. The table entry at the current
        /// index gives y and the entry 9 further on gives x, both scaled by &lt;&lt; 14. The bullet
        /// is owned by Mr X through heldItemId and has a 4-unit cubic box and damage 16.
        /// </summary>
        public static void TrySpawnBullet_1F0FE(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, IntVector2Model offset_d0_d1, int animationId)
        {
            var controller_ = frameInfo.Controller;
            ref var game = ref frameInfo.EditableGameState;
            ref var item = ref enemy.characterModel.itemModel;
            ref var subItem = ref item.subItemModel;
            int enemyObjectId = subItem.objectIndex;

            if ((enemy.modeTimer & 7) != 0)
            {
                return;
            }

            // Get velocity
            int enemySpecific_C0 = enemy.enemySpecific_C0;
            // The index is read before it is stepped, so the first shot uses the start index. Only
            // a negative index wraps, by adding 36. Without a free slot the angle still advances
            // but no bullet or sound is made.
            enemy.enemySpecific_C0 += enemy.abadedeSpecific_C2;
            if (enemy.enemySpecific_C0 < 0)
            {
                enemy.enemySpecific_C0 += 36;
            }
            int d3 = ParticleRoundSpikeController_1E230.byte_1E646[enemySpecific_C0 + 9];
            int d4 = ParticleRoundSpikeController_1E230.byte_1E646[enemySpecific_C0];
            d3 = d3 << 14;
            d4 = d4 << 14;

            // Check if a sub item slot is available
            int freeSlot = controller_.GetFreeItemSlot_10F6C(ref game);
            if (freeSlot < 0)
            {
                return;
            }

            controller.CopyPosition_10FC8(ref game, ref item, freeSlot, offset_d0_d1);
            bool isFacingRight = subItem.IsFacingRight;
            game.ActOnItem(freeSlot, (ref GameModel game, ref ItemModel item) =>
            {
                item.velocity.x = d3;
                item.velocity.y = d4;
                ref SubItemModel subItem = ref item.subItemModel;
                item.heldItemId = enemyObjectId;
                subItem.pack = ContentPacks.OriginalPackHash;
                subItem.entityType = EntityType.Homer;
                subItem.paletteLine = 1;
                subItem.ignoreRendering = false;
                subItem.SetAnimation(animationId, isFacingRight);
                subItem.objectMode = 44;
                int size = 4;
                item.CollisionBox = new BoundingBox()
                {
                    rect = new IntRect2Model() { width = size, height = size },
                    depth = size
                };
                item.customDamage_28 = 16;

                // Negating x for right-facing lets one table entry serve both facings.
                if (isFacingRight)
                {
                    item.velocity.x = -item.velocity.x;
                }

                item.position.x += item.velocity3.x;
                subItem.screenPosition.x += item.velocity3.x;
                item.velocity3.x = 0;
                item.custom_52 = 40;
            });
            frameInfo.Schedule(() =>
            {
                return new AudioEffect(enemyObjectId, ContentPacks.OriginalPackHash, "SE36", AudioEffect.Channel.sfx);
            });
        }

        /// <summary>
        /// Works on the same one-in-eight frames, and only when a holder is set. It moves the
        /// holder's y to the z order, then walks the referencedObjectId chain to the first sub-item
        /// in mode -1. That casing gets mode 1, one of animations 74 to 81, a 54-frame lifetime,
        /// and a random velocity. It is placed 16 units off Mr X in x (the sign follows facing) and
        /// 64 units up on screen.
        /// </summary>
        public static void TrySpawnBulletRicochet_1F1D4(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, int d4, int d5)
        {
            var controller_ = frameInfo.Controller;
            ref var game = ref frameInfo.EditableGameState;
            ref var characterModel = ref enemy.characterModel;
            ref var item = ref characterModel.itemModel;
            ref var subItem = ref item.subItemModel;

            if (((enemy.modeTimer & 7) != 0) || (characterModel.lastAttackedCharacterId < 0))
            {
                return;
            }

            IntVector2Model position = item.position;
            int zOrder = position.y + (d5 << 16);
            bool isFacingRight = subItem.IsFacingRight;

            int referencedSubItem_d1 = 0;
            game.ActOnItem(characterModel.lastAttackedCharacterId, (ref GameModel game, ref ItemModel targettedItem) =>
            {
                targettedItem.position.y = zOrder;
                referencedSubItem_d1 = targettedItem.subItemModel.referencedObjectId;
            });

            bool isSubItemBusy = true;
            // Casings not in mode -1 are skipped by following their link. A negative link ends the
            // walk, and then no casing is released.
            while ((referencedSubItem_d1 >= 0) && isSubItemBusy)
            {
                // Test if the targeting sub items are busy (self-targeted items do not count):
                game.ActOnSubItem(referencedSubItem_d1, (ref GameModel game, ref SubItemModel e) =>
                {
                    isSubItemBusy = !(e.objectMode == -1);
                    if (isSubItemBusy)
                    {
                        referencedSubItem_d1 = e.referencedObjectId;
                    }
                });
            }
            if (referencedSubItem_d1 < 0)
            {
                return;
            }

            game.ActOnSubItem(referencedSubItem_d1, (ref GameModel game, ref SubItemModel subItem) =>
            {
                subItem.ignoreRendering = false;

                subItem.SetAnimation(74 + (game.ScrambleNumber() & 7));

                subItem.objectMode = 1;
                subItem.customBulletLifetimeDecBuffer_18 = 54;
                subItem.customVelocity2_DecBuffer_8_C = new IntVector2Model(
                    (game.ScrambleNumber() & ((0x2000 << 1) - 1)) + d4,
                    (game.ScrambleNumber() & (0x2000 - 1)) - (20 * 4096));
                subItem.customDecBuffer_10 = -(game.ScrambleNumber() & (0x2000 - 1));

                subItem.customVelocity_DecBuffer_0_4 = position;
                subItem.customDecBuffer_14 = -0x400 * 4096;
                int offsetX = -0x100 * 4096;

                if (isFacingRight)
                {
                    subItem.customVelocity2_DecBuffer_8_C.x = -subItem.customVelocity2_DecBuffer_8_C.x;
                    offsetX = -offsetX;
                }

                subItem.customVelocity_DecBuffer_0_4.x += offsetX;
                subItem.screenPosition = subItem.customVelocity_DecBuffer_0_4;
                subItem.screenPosition.y += subItem.customDecBuffer_14;
                subItem.customZOrder = zOrder;
            });
        }
    }
}
