/*
 * Turns an enemy's spawn variant, stored in enemy.mode, into its starting object mode and
 * animation on its first update. UpdateMove reads the variant and resets enemy.mode to 0 before
 * dispatching, so each setup starts from mode 0 unless it writes its own. Values outside 0–8 get
 * the normal setup. Several setups then run the first update of the matching controller at once:
 * the manhole jump, the knife weapon, standing from lying down, the fall from above, or standing
 * looking right.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class GalsiaInitializationController : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            int mode = enemy.mode;
            // The reset must come before the switch: SetLyingDown writes mode 1 inside it, and a
            // later reset would wipe that out.
            enemy.mode = 0;
            switch (mode)
            {
                case 0:
                    SetNormal(frameInfo, ref enemy, controller);
                    break;
                case 1:
                    SetSitting(frameInfo, ref enemy, controller);
                    break;
                case 2:
                    SetManholeJump(frameInfo, ref enemy, controller);
                    break;
                case 3:
                    SetKnifeGalsia(frameInfo, ref enemy, controller);
                    break;
                case 4:
                    SetPipeDonovan(frameInfo, ref enemy, controller);
                    break;
                case 5:
                    SetLyingDown(frameInfo, ref enemy, controller);
                    break;
                case 6:
                    SetFallFromSkyByDistanceActivation(frameInfo, ref enemy, controller);
                    break;
                case 7:
                    SetFallFromSky(frameInfo, ref enemy, controller);
                    break;
                case 8:
                    SetDistanceLookingRightActivation(frameInfo, ref enemy, controller);
                    break;
                default:
                    SetNormal(frameInfo, ref enemy, controller);
                    break;
            }
        }

        private void SetNormal(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller)
        {
            ref SubItemModel subItemModel = ref enemy.characterModel.itemModel.subItemModel;
            FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
            // Object mode 2 with the standing animation is the plain state that
            // GalsiaPickUpWeaponController also returns an enemy to.
            subItemModel.objectMode = 2;
            subItemModel.SetAnimation(AnimationId.i0_Standing);
        }

        private void SetSitting(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller)
        {
            ref SubItemModel subItemModel = ref enemy.characterModel.itemModel.subItemModel;
            FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
            subItemModel.objectMode = 22;
            subItemModel.SetAnimation(AnimationId.i44_GalsiaSitting);
            controller.InitEnemyByPlayerDistance(frameInfo, ref enemy);
        }

        private void SetManholeJump(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller)
        {
            ref SubItemModel subItemModel = ref enemy.characterModel.itemModel.subItemModel;
            // Mode 28 and the manhole animation last only while JumpFromManhole waits; on its jump
            // update it replaces them with mode 32 and the jump animation.
            subItemModel.objectMode = 28;
            subItemModel.SetAnimation(AnimationId.i42_DonovanOnManhole);
            DonovanManholeController.JumpFromManhole(frameInfo, ref enemy, controller);
        }

        public static void SetKnifeGalsia(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller)
        {
            FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
            // distance is zeroed before GalsiaWeapon runs. The method is public because
            // GalsiaPickUpWeaponController calls it when a picked-up item matches.
            enemy.distance = 0;
            enemy.characterModel.itemModel.subItemModel.objectMode = 34;
            KnifeGalsiaController.GalsiaWeapon(frameInfo, ref enemy, controller);
        }

        private void SetPipeDonovan(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller)
        {
            // SpawnWeapon gets 31, the entity type SpawnPipe also gives its item, and the same 24
            // and 2 that SpawnPipe passes to SetupEnemyWeapon_1429E; the enemy then stands
            // normally.
            BikerInitializationController_1C2EA.SpawnWeapon(frameInfo, ref enemy, controller, 31, 24, 2);
            SetNormal(frameInfo, ref enemy, controller);
        }

        private void SetLyingDown(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller)
        {
            ref ItemModel itemModel = ref enemy.characterModel.itemModel;
            ref SubItemModel subItemModel = ref itemModel.subItemModel;
            FlagUtilities.SetFlag(ref itemModel.status1, ObjectStatus1.b7_Vulnerable, false);
            // Mode 1 and a timer of 60 are set before CallMove, so its first run already sees
            // them.
            enemy.mode = 1;
            enemy.modeTimer = 60;
            subItemModel.objectMode = 36;
            subItemModel.SetAnimation(AnimationId.i16_LyingDown);
            StandLyingDownController.CallMove(frameInfo, ref enemy, controller);
        }

        private void SetFallFromSkyByDistanceActivation(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller)
        {
            ref ItemModel itemModel = ref enemy.characterModel.itemModel;
            ref SubItemModel subItemModel = ref itemModel.subItemModel;
            // -16777216 is -256.0 in 16.16 fixed point, so the enemy starts 256 pixels up, and
            // screenPosition.y is moved by the same amount.
            itemModel.velocity3.y = -16777216;
            subItemModel.screenPosition.y -= 16777216;
            subItemModel.ignoreRendering = true;
            // Mode 40 and the sitting animation stay only while the activation check keeps
            // waiting; once it passes, GalsiaController_143B4.Update replaces them with mode 32.
            subItemModel.objectMode = 40;
            subItemModel.SetAnimation(AnimationId.i44_GalsiaSitting);
            GalsiaFallFromSkyDistanceActivationController.Update(frameInfo, ref enemy, controller);
        }

        private void SetFallFromSky(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller)
        {
            ref ItemModel itemModel = ref enemy.characterModel.itemModel;
            ref SubItemModel subItemModel = ref itemModel.subItemModel;
            itemModel.velocity3.y = -16777216;
            subItemModel.screenPosition.y -= 16777216;
            subItemModel.ignoreRendering = true;
            // GalsiaController_143B4.Update runs at once, so mode 42 and the sitting animation are
            // replaced in this same call by mode 32, the falling animation and visibility. Fed
            // from rest to GalsiaFallFromSkyController.Fall, the height after k updates is -256 +
            // 0.125·k·(k-1), which first reaches 0 on update 46 (46·45 = 2070 ≥ 2048).
            subItemModel.objectMode = 42;
            subItemModel.SetAnimation(AnimationId.i44_GalsiaSitting);
            GalsiaController_143B4.Update(frameInfo, ref enemy, controller);
        }

        private void SetDistanceLookingRightActivation(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller)
        {
            ref SubItemModel subItemModel = ref enemy.characterModel.itemModel.subItemModel;
            FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
            // Object mode 44 is set before StandLookingRightController.CallMove runs its first
            // update.
            subItemModel.objectMode = 44;
            subItemModel.SetAnimation(AnimationId.i0_Standing);
            StandLookingRightController.CallMove(frameInfo, ref enemy, controller);
        }
    }
}
