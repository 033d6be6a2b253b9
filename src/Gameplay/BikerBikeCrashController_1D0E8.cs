
/*
 * Moves the loose bike each frame. loc_1D144 applies gravity while airborne, mirrors the
 * horizontal speed by facing, brakes it, checks hits and moves with world collisions. Landing from
 * a fall or entering a solid explodes the bike. UpdateMove counts modeTimer down only while the
 * bike is in object mode 30 and stopped, then explodes it.
 */
namespace Sor2NewEra.Gameplay
{
    public partial class BikerBikeCrashController_1D0E8 : IEnemyMoveController
    {
        private void loc_1D144(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var character = ref enemy.characterModel;
            ref var item = ref character.itemModel;
            ref var subItem = ref item.subItemModel;

            item.velocity2.x = item.velocity.x;
            if (item.velocity3.y != 0)
            {
                // Apply gravity
                item.velocity3.y += item.velocity.y;
                // Gravity grows by 32768 per frame until the height reaches zero.
                item.velocity.y = item.velocity.y + 32768; // 0x8000
                if (item.velocity3.y >= 0)
                {
                    item.velocity3.y = 0;
                    ExplodeBike_1D19E(frameInfo, ref enemy, controller);
                    return;
                }
            }

            if (!subItem.IsFacingRight)
                item.velocity2.x *= -1;

            // lastAttackedCharacterId is reused as the braking amount per frame. The speed is
            // clamped at zero, so the bike stops rather than rolling backward.
            item.velocity.x -= character.lastAttackedCharacterId;
            if (item.velocity.x < 0)
                item.velocity.x = 0;

            controller.CheckHittingEntitiesIfNotVeryEasy_1D56E(frameInfo, ref character);
            controller.UpdatePositionAndCheckWorldCollisions(ref game, ref enemy.characterModel,
                out _, out var enteredSolid);
            if (enteredSolid)
                ExplodeBike_1D19E(frameInfo, ref enemy, controller);
        }

        private void ExplodeBike_1D19E(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var item = ref enemy.characterModel.itemModel;
            ref var subItem = ref item.subItemModel;
            var freeSlotId = frameInfo.Controller.GetFreeSubItemSlot(ref game);
            // With no free slot the explosion does nothing. The object mode and the spent timer
            // are kept, so in the timer path it is attempted again next frame.
            if (freeSlotId < 4) return;

            subItem.objectMode = 0;
            // Zeroing objectMode and every status flag ends the bike object before its explosion
            // is spawned.
            item.status1 = 0;
            if (GameSessionConfiguration.data.hasImprovements)
                CharacterController.SpawnExplosion(frameInfo, ref item, IntVector2Model.zero, 10, 3);
            else
                CharacterController.SpawnExplosion(frameInfo, ref item, item.position, 10, 3);
        }

        /// <summary>
        /// The loose bike rolls on and brakes; once stopped it lies for modeTimer frames and then
        /// explodes. A wall or the ground after a fall blows it up at once.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var item = ref enemy.characterModel.itemModel;
            loc_1D144(frameInfo, ref enemy, controller);
            // Short-circuiting means the timer only decrements while the bike is stopped in mode
            // 30. Example: a timer of 60 explodes it on the 60th stopped frame.
            if (item.subItemModel.objectMode == 30 && item.velocity.x == 0 && --enemy.modeTimer <= 0)
                ExplodeBike_1D19E(frameInfo, ref enemy, controller);
        }
    }
}
