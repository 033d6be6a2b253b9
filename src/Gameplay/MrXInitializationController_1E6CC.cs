namespace Sor2NewEra.Gameplay
{
    public partial class MrXInitializationController_1E6CC : IEnemyMoveController
    {
        /// <summary>
        /// Runs once per frame. Once the boss-mode flag is set, every later call only retries the
        /// ricochet reservation, so the setup below happens a single time.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var item = ref enemy.characterModel.itemModel;
            ref var subItem = ref item.subItemModel;

            // Check boss mode
            if (enemy.enemyStatus.HasFlag(EnemyStatus.b2_IsBossMode))
            {
                PrepareBulletsRicochetReservation_1E748(frameInfo, ref enemy, controller);
                return;
            }

            // Get enemy next mode and reset it to avoid this method to be called again
            var mode = enemy.mode;
            // Clearing mode here means a nonzero mode is consumed once. The next call falls into
            // the mode 0 setup branch unless something sets mode again.
            enemy.mode = 0;

            if (mode == 0)
            {
                // Set out timer
                enemy.enemyStatus.SetFlag(EnemyStatus.b3_ActivateInvincibilityTimer, true);

                // Set boss mode
                enemy.enemyStatus.SetFlag(EnemyStatus.b2_IsBossMode, true);

                // Disable all (touch) attacks
                item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, false);

                // Set Homer's animation
                subItem.SetAnimation(82);

                // Prepare bullets ricochets
                PrepareBulletsRicochetReservation_1E748(frameInfo, ref enemy, controller);

                // Set Mr X's sprite position
                item.position.x += 16 * 4096;
                // Positions are fixed point with 12 fractional bits, so 16 * 4096 is 16 units
                // right and 6 * 16 * 4096 is 96 units down.
                item.position.y += 6 * 16 * 4096;
                // The Z order is taken from the position before the 96-unit drop, so the sprite
                // keeps sorting at its original depth.
                subItem.customZOrder = item.position.y - 6 * 16 * 4096;
                subItem.screenPosition = item.position;

                return;
            }

            enemy.enemyStatus.SetFlag(EnemyStatus.b0_IsExecutingAnEnemyMove, false);

            // Reset Homer's animation
            subItem.objectMode = 2;
            subItem.SetAnimation(AnimationId.i0_Standing);

            // Prepare bullets ricochets
            PrepareBulletsRicochetReservation_1E748(frameInfo, ref enemy, controller);

            // Instance is only set when a standing controller is constructed. If none exists yet,
            // this hand-off does nothing.
            MrXStandingController_1E8BC.Instance?.UpdateMove(frameInfo, ref enemy, controller);
        }

        /// <summary>
        /// Turns the free item slot into the holder of the gun's casings: it runs the casing
        /// physics (mode 42) and links up to 12 sub-items reserved in mode -1, which the ricochet
        /// spawners take and the physics releases. Mr X keeps the holder in
        /// lastAttackedCharacterId.
        /// </summary>
        void ReserveMachineGunRicochet_1E864(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, int freeSlot)
        {
            var controller_ = frameInfo.Controller;
            ref var game = ref frameInfo.EditableGameState;
            int enemyId = enemy.characterModel.itemModel.subItemModel.objectIndex;

            game.ActOnItem(freeSlot, (ref GameModel game, ref ItemModel holder) =>
            {
                holder.subItemModel.pack = ContentPacks.OriginalPackHash;
                holder.subItemModel.entityType = EntityType.Homer;
                holder.subItemModel.ignoreRendering = true;
                holder.subItemModel.objectMode = 42;
                holder.heldItemId = enemyId;
            });
            enemy.characterModel.lastAttackedCharacterId = freeSlot;

            int previous = freeSlot;
            for (int i = 0; i < 12; i++)
            {
                int casing = controller_.GetFreeSubItemSlot(ref game);
                if (casing < 0)
                {
                    return;
                }

                game.ActOnSubItem(previous, (ref GameModel game, ref SubItemModel subItem) => subItem.referencedObjectId = casing);
                game.ActOnSubItem(casing, (ref GameModel game, ref SubItemModel subItem) =>
                {
                    subItem.pack = ContentPacks.OriginalPackHash;
                    subItem.entityType = EntityType.Homer;
                    subItem.ignoreRendering = true;
                    subItem.objectMode = -1;
                    subItem.referencedObjectId = -1;
                });
                previous = casing;
            }
        }

        void PrepareBulletsRicochetReservation_1E748(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            var controller_ = frameInfo.Controller;
            ref var game = ref frameInfo.EditableGameState;
            ref var subItem = ref enemy.characterModel.itemModel.subItemModel;

            // Check if a sub item slot is available
            int freeSlot = controller_.GetFreeItemSlot_10F6C(ref game);
            // With no free slot nothing is reserved and objectMode stays unchanged, so the switch
            // to the send controller waits for a later call.
            if (freeSlot < 0)
            {
                return;
            }

            ReserveMachineGunRicochet_1E864(frameInfo, ref enemy, controller, freeSlot);

            // Switch to Homer's 'Send Shiva' controller
            subItem.objectMode = 24;
            MrXWaitToSendShivaController_1EBC0.Update(frameInfo, ref enemy, controller);
        }
    }
}
