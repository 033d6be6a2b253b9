/*
 * Sets up a kickboxer according to the mode it spawned with, then clears mode to 0. Mode 1 starts
 * the spinning-counter animation in objectMode 38 and calls InitEnemyByPlayerDistance. Modes 2 and
 * 3 lift him 256 pixels and hide him; mode 3 starts the fall at once and mode 2 goes through the
 * distance check. Any other mode makes him stand and runs the standing controller in the same
 * frame.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class KickboxerInitializationController_190D6 : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            int mode = enemy.mode;
            // Read before clearing, so the switch uses the spawn mode while every branch leaves
            // mode at 0.
            enemy.mode = 0;

            switch (mode)
            {
                default:
                    FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
                    subItem.objectMode = 2;
                    subItem.SetAnimation(AnimationId.i0_Standing);
                    KickboxerStandingController_1930A instance = KickboxerStandingController_1930A.Instance;
                    // If no standing controller instance exists, he is set to stand without its
                    // first update this frame.
                    if (instance != null)
                    {
                        instance.UpdateMove(frameInfo, ref enemy, controller);
                    }
                    break;
                case 1:
                    FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
                    subItem.objectMode = 38;
                    subItem.SetAnimation(AnimationId.i1A_SpinningCounter);
                    controller.InitEnemyByPlayerDistance(frameInfo, ref enemy);
                    break;
                case 2:
                    // -16777216 is -256 pixels in 16.16 fixed point. Height and screen y move up
                    // together, and rendering stays off until
                    // KickboxerInitFallFromSkyController_1994A turns it back on.
                    item.velocity3.y = -16777216;
                    subItem.screenPosition.y -= 16777216;
                    subItem.ignoreRendering = true;
                    subItem.objectMode = 40;
                    subItem.SetAnimation(AnimationId.i1A_SpinningCounter);

                    KickboxerCheckDistanceToFallFromSkyController_19924.Update(frameInfo, ref enemy, controller);
                    break;
                case 3:
                    item.velocity3.y = -16777216;
                    subItem.screenPosition.y -= 16777216;
                    subItem.ignoreRendering = true;
                    subItem.objectMode = 42;
                    subItem.SetAnimation(AnimationId.i1A_SpinningCounter);

                    KickboxerInitFallFromSkyController_1994A.Update(ref enemy);
                    break;
            }
        }
    }
}
