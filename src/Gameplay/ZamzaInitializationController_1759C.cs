/*
 * Picks one of four entrances from enemy.mode at spawn, reading it and then resetting it to 0 so
 * later controllers start from a clean mode. Each branch sets the object mode and animation, then
 * calls the matching controller in the same frame so the first step runs at once: standing,
 * waiting for a player, the shadow drop, or the drop from the sky.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    //0x01759C in SOR2.
    public class ZamzaInitializationController_1759C : IEnemyMoveController
    {
        //0x01759E.
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            //0x0175A0.
            FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b3_ActivateInvincibilityTimer, true);

            //0x0175A8.
            int currentMode = enemy.mode;

            //0x0175AA.
            enemy.mode = 0;

            //0x0175B0.
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            switch (currentMode)
            {
                // Any mode other than 1, 2 or 3 takes this standing branch.
                case 0:
                default:
                    //0x017608.
                    FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
                    FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b2_IsBossMode, true);
                    subItem.objectMode = 2;

                    //0x017622.
                    subItem.SetAnimation(AnimationId.i0_Standing);

                    //0x017628.
                    ZamzaStandingController_1783C standingControl = ZamzaStandingController_1783C.Instance;
                    // The standing controller is reached through its Instance, and this first
                    // update is skipped if that is null.
                    if (standingControl != null)
                        standingControl.UpdateMove(frameInfo, ref enemy, controller);
                    break;
                case 1:
                    //0x0175C0.
                    FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
                    FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b2_IsBossMode, true);

                    //0x0175D6.
                    FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, false);
                    // He is not vulnerable while waiting; ZamzaController_17BAC sets vulnerability
                    // and object mode 2 when its check passes.
                    subItem.objectMode = 22;
                    subItem.SetAnimation(AnimationId.i0_Standing);

                    //0x0175FC.
                    ZamzaController_17BAC.Update(frameInfo, ref enemy, controller);
                    break;
                case 2:
                    //0x017630.
                    FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b3_ActivateInvincibilityTimer, true);
                    FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b2_IsBossMode, true);

                    //0x017646.
                    FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, false);
                    subItem.objectMode = 50;
                    subItem.SetAnimation(0);

                    //0x017670.
                    item.position.x = 123731968;
                    item.position.y = 13500416;

                    //0x01767A.
                    item.velocity3.y = -16777216;
                    // velocity3.y was set to -16777216, which is -256 << 16, so he starts 256
                    // units up, and the screen y is moved by the same amount.
                    subItem.screenPosition.y -= 16777216;
                    // mode is 0 here, so this sets 1, which makes
                    // ZamzaShadowInitializationController_1830E wait for a player before it counts
                    // modeTimer down.
                    enemy.mode++;

                    //0x017692.
                    enemy.modeTimer = 60;
                    // paletteLine -2 is the first of the steps -2, -1, 0 that the later shadow
                    // modes go through; modeTimer 60 is the wait after the player check passes.
                    subItem.paletteLine = -2;

                    //0x01769C.
                    ZamzaShadowInitializationController_1830E.Update(frameInfo, ref enemy, controller);
                    break;
                case 3:
                    //0x0177B0.
                    FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, false);

                    //0x0177BE.
                    subItem.objectMode = 60;
                    subItem.SetAnimation(0);
                    // Same height as the shadow entrance; ZamzaController_1845A then holds him
                    // there until a player is within 96 on x.
                    item.velocity3.y = -16777216;
                    subItem.screenPosition.y -= 16777216;

                    //0x0177DE.
                    ZamzaController_1845A.Update(frameInfo, ref enemy, controller);
                    break;
            }
        }
    }
}
