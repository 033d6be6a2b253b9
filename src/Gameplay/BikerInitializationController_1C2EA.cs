/*
 * Turns a freshly spawned biker's start mode into its first state and then runs that state's
 * controller in the same frame. Mode 7 is routed first, to the background grenade-waiting setup.
 * Every other mode first consumes the one-shot pipe request and clears the mode to 0, then
 * dispatches on the original value. Modes 1-6 mount the bike with a counter of 0-5, mode 8 starts
 * by player distance, and modes 9-12 become non-vulnerable waiting states. Any other value ends in
 * normal standing.
 */
using Sor2NewEra.Gameplay;

namespace Sor2NewEra.Gameplay
{
    using static ObjectStatus4;

    public class BikerInitializationController_1C2EA : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            var mode = enemy.mode;
            if (mode == 7)
            {
                SetupBikerWaitingToThrowGrenadesFromBackground(frameInfo, ref enemy, controller);
                return;
            }
            // The request is cleared before spawning, so it fires at most once, even when no free
            // item slot is found.
            var useBikerPipe = enemy.useBikerPipe;
            enemy.useBikerPipe = false;
            if (useBikerPipe)
            {
                SpawnPipe_1C4EC(frameInfo, ref enemy, controller);
            }
            enemy.mode = 0;
            switch (mode)
            {
            case 1:
                loc_1C3AC(frameInfo, ref enemy, controller);
                return;
            case 2:
                loc_1C3D0(frameInfo, ref enemy, controller);
                return;
            case 3:
                loc_1C3D8(frameInfo, ref enemy, controller);
                return;
            case 4:
                loc_1C3E0(frameInfo, ref enemy, controller);
                return;
            case 5:
                loc_1C3EC(frameInfo, ref enemy, controller);
                return;
            case 6:
                loc_1C3F4(frameInfo, ref enemy, controller);
                return;
            case 7:
                SetupBikerWaitingToThrowGrenadesFromBackground(frameInfo, ref enemy, controller);
                return;
            case 8:
                loc_1C3FC(frameInfo, ref enemy, controller);
                return;
            case 9:
                loc_1C41A(frameInfo, ref enemy, controller);
                return;
            case 10:
                loc_1C448(frameInfo, ref enemy, controller);
                return;
            case 11:
                loc_1C466(frameInfo, ref enemy, controller);
                return;
            case 12:
                loc_1C484(frameInfo, ref enemy, controller);
                return;
            default:
                SetNormal_1C390(frameInfo, ref enemy, controller);
                return;
            }
        }
        private void SpawnPipe_1C4EC (IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            SpawnWeapon(frameInfo, ref enemy, controller, 31, 0x18, 2);
        }
        /// <summary>
        /// Returns false and changes nothing when no item slot is free. Otherwise it links both
        /// ways: the biker's heldItemId names the new slot, and the slot's heldItemId names the
        /// biker. Both callers in this class ignore the result.
        /// </summary>
        public static bool SpawnWeapon(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, int weaponEntityId, int boxWidth, int objectMode)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref var subItem = ref item.subItemModel;
            // A result of -1 means there is no free item slot.
            var index = frameInfo.Controller.GetFreeItemSlot_10F6C(ref game);
            if (index == -1)
            {
                return false;
            }
            item.heldItemId = index;
            item.status4.SetFlag(b0_HasWeapon, true);
            var enemyIndex = subItem.objectIndex;
            // Here item is the new weapon slot, so its heldItemId holds the owner's index,
            // enemyIndex, which was copied out because ref locals cannot be captured.
            game.ActOnItem(index, (ref GameModel game, ref ItemModel item) => {
                ref var subItem = ref item.subItemModel;
                item.heldItemId = enemyIndex;
                subItem.pack = ContentPacks.OriginalPackHash;
                subItem.entityType = weaponEntityId;
            });
            KnifeGalsiaController.SetupEnemyWeapon_1429E(frameInfo, ref enemy, controller, boxWidth, objectMode);
            return true;
        }
        /// <summary>
        /// Reached for mode 0 and for any value outside 1-12. It also clears the move flag before
        /// the standing update runs.
        /// </summary>
        private void SetNormal_1C390(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref SubItemModel subItem = ref enemy.characterModel.itemModel.subItemModel;
            enemy.enemyStatus.SetFlag(EnemyStatus.b0_IsExecutingAnEnemyMove, false);
            subItem.objectMode = 2;
            subItem.SetAnimation(AnimationId.i0_Standing);
            BikerStandingController_1C5CA.UpdateStandingMode(frameInfo, ref enemy, controller);
        }
        private void loc_1C3AC (IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            loc_1C3B0(frameInfo, ref enemy, controller, 0);
        }
        /// <summary>
        /// Shared by modes 1-6. Mode n stores n-1 in bikerSecialCounter_CB, so mode 4 gives 3, then
        /// marks the biker as riding and visible.
        /// </summary>
        private void loc_1C3B0 (IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, int bikerCounterValue)
        {
            ref SubItemModel subItem = ref enemy.characterModel.itemModel.subItemModel;
            enemy.bikerSpecialCounter_CB = bikerCounterValue;
            subItem.objectMode = 66;
            subItem.SetAnimation(48);
            enemy.isBikerRidingBike_CA = true;
            subItem.ignoreRendering = false;
            BikerBikeRidingInitializationController_1CA04.Update(frameInfo, ref enemy, controller);
        }
        private void loc_1C3D0 (IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            loc_1C3B0(frameInfo, ref enemy, controller, 1);
        }
        private void loc_1C3D8 (IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            loc_1C3B0(frameInfo, ref enemy, controller, 2);
        }
        private void loc_1C3E0 (IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            // Only mode 4 also spawns a weapon (entity 35, box width 8, object mode 14) before
            // mounting.
            sub_1C566(frameInfo, ref enemy, controller);
            loc_1C3B0(frameInfo, ref enemy, controller, 3);
        }
        private void loc_1C3EC (IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            loc_1C3B0(frameInfo, ref enemy, controller, 4);
        }
        private void loc_1C3F4 (IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            loc_1C3B0(frameInfo, ref enemy, controller, 5);
        }
        /// <summary>
        /// The mode is cleared here as well, because this path returns before the dispatcher's own
        /// reset.
        /// </summary>
        private void SetupBikerWaitingToThrowGrenadesFromBackground (IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            enemy.mode = 0;
            // A shift right by 3 divides by 8, so 40 gives 5.
            enemy.movingDinrection = enemy.initialNinjaHookHeigh >> 3;
            item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, false);
            subItem.customZOrder = -51052544;
            // In 16.16 units, screenPosition.y moves down 16 pixels (0x100000) and position.y
            // moves up 80 pixels (0x500000).
            subItem.screenPosition.y += 1048576;
            item.position.y -= 5242880;
            subItem.objectMode = 46;
            subItem.SetAnimation(0);
            BikerController_1D276.Update(frameInfo, ref enemy, controller);
        }
        private void loc_1C3FC (IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref SubItemModel subItem = ref enemy.characterModel.itemModel.subItemModel;
            enemy.enemyStatus.SetFlag(EnemyStatus.b0_IsExecutingAnEnemyMove, false);
            subItem.objectMode = 32;
            subItem.SetAnimation(32);
            controller.InitEnemyByPlayerDistance(frameInfo, ref enemy);
        }
        /// <summary>
        /// Clears b7_Vulnerable and sets the object mode and animation together. Modes 9-12 use it.
        /// </summary>
        private void SetInvincibleModeAndAnimation (ref EnemyModel enemy, int mode, int animation)
        {
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, false);
            subItem.objectMode = mode;
            subItem.SetAnimation(animation);
        }
        private void loc_1C41A (IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref var subItem = ref item.subItemModel;
            // -1572864 is -0x180000, which is -24 pixels. The same value goes into velocity3.y and
            // also shifts screenPosition.y.
            item.velocity3.y = -1572864;
            subItem.screenPosition.y -= 1572864;
            SetInvincibleModeAndAnimation(ref enemy, 34, 34);
            BikerSitWaitingController_1D4C2.Update(frameInfo, ref enemy, controller);
        }
        /// <summary>
        /// Modes 10, 11 and 12 differ only in their mode and animation pairs, (36,26), (38,28) and
        /// (40,30). All three then run the same wait controller.
        /// </summary>
        private void loc_1C448 (IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            SetInvincibleModeAndAnimation(ref enemy, 36, 26);
            BikerWaitForFirstEnemyToDieController_1D49A.Update(frameInfo, ref enemy, controller);
        }
        private void loc_1C466 (IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            SetInvincibleModeAndAnimation(ref enemy, 38, 28);
            BikerWaitForFirstEnemyToDieController_1D49A.Update(frameInfo, ref enemy, controller);
        }
        private void loc_1C484 (IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            SetInvincibleModeAndAnimation(ref enemy, 40, 30);
            BikerWaitForFirstEnemyToDieController_1D49A.Update(frameInfo, ref enemy, controller);
        }
        private void sub_1C566 (IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            SpawnWeapon(frameInfo, ref enemy, controller, 35, 8, 14);
        }
    }
}
