
/*
 * When the background biker's throw animation ends, UpdateMove spawns a grenade in a free item
 * slot. The grenade is tagged with the thrower's objectIndex, copied to an offset from him and
 * given random speeds and a random killCount. A voice and a sound effect are then scheduled. The
 * biker then moves down and switches to object mode 46 whether or not a grenade was spawned.
 */
namespace Sor2NewEra.Gameplay
{
    public partial class BikerBackgroundThrowGrenadeController_1D30E : IEnemyMoveController
    {
        public void ThrowGrenade_1D34E(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var character = ref enemy.characterModel;
            ref var item = ref character.itemModel;
            ref var subItem = ref item.subItemModel;
            var freeSlotId = frameInfo.Controller.GetFreeItemSlot_10F6C(ref game);
            // With no free slot, nothing is spawned and no sound plays. UpdateMove still moves the
            // biker on.
            if (freeSlotId == -1) return;
            int objectIndex;
            bool isFacingRight;

            // Copied into plain locals because ref locals cannot be captured by the local
            // functions.
            objectIndex = subItem.objectIndex;
            isFacingRight = subItem.IsFacingRight;

            void onGrenadeSpawned(ref GameModel game, ref ItemModel item)
            {
                ref var subItem = ref item.subItemModel;
                item.heldItemId = objectIndex;
                subItem.pack = ContentPacks.OriginalPackHash;
                subItem.entityType = 35;
                subItem.ignoreRendering = false;
            }
            game.ActOnItem(freeSlotId, onGrenadeSpawned);

            // -19 and -75 shifted left by 16, in the same shifted units as the positions.
            IntVector2Model offset = new(-19 << 16, -75 << 16);
            controller.CopyPosition_10FC8(ref game, ref item, freeSlotId, offset);

            // Runs after CopyPosition_10FC8, because it adjusts the copied position.
            void onGrenadeOffseted(ref GameModel game, ref ItemModel item)
            {
                ref var subItem = ref item.subItemModel;

                subItem.SetAnimation(AnimationId.i14_Alert, isFacingRight);
                subItem.objectMode = 12;
                item.CollisionBox.rect.width = 8;
                item.CollisionBox.rect.height = 8;
                item.CollisionBox.depth = 8;
                item.customDamage_28 = 16;

                int tmpVelocity = game.ScrambleNumber();
                tmpVelocity -= 0x8000;
                item.velocity.x = tmpVelocity;
                item.velocity.y = -0x60000;

                tmpVelocity = game.ScrambleNumber();
                tmpVelocity >>= 1;
                // Half a scrambled value plus 0x3000 as a base.
                item.grenadeVelocity_78 = tmpVelocity + 0x3000;
                // Folds velocity3.x into both positions and zeroes it.
                item.position.x += item.velocity3.x;
                subItem.screenPosition.x += item.velocity3.x;
                item.velocity3.x = 0;
                // 0x500000 is 80 << 16 and 0x4B0000 is 75 << 16, in the same units as the offset
                // above.
                item.position.y = item.position.y + 0x500000;
                item.velocity3.y = -0x4B0000;
                item.killCount = EnemyController.GetRandomValue_2(ref game, 80, 200);
            }
            game.ActOnItem(freeSlotId, onGrenadeOffseted);

            // Play noise
            frameInfo.Schedule(() => new AudioEffect(objectIndex, ContentPacks.OriginalPackHash, "32",
                AudioEffect.Channel.voice, false), 0);
            frameInfo.Schedule(() => new AudioEffect(objectIndex, ContentPacks.OriginalPackHash, "SE29",
                AudioEffect.Channel.sfx, false), 0);
        }

        /// <summary>
        /// The background biker raised for a throw: when the throw animation ends the grenade
        /// leaves his hand and he drops back 16 px to keep waiting in object mode 46.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var subItem = ref enemy.characterModel.itemModel.subItemModel;
            // Set on every frame of this state.
            FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b4_IgnoreWalls, true);
            if (!subItem.IsAnimationOver()) return;
            ThrowGrenade_1D34E(frameInfo, ref enemy, controller);
            subItem.screenPosition.y += 1048576;
            subItem.objectMode = 46;
        }
    }
}
