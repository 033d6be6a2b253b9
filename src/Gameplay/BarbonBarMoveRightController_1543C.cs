namespace Sor2NewEra.Gameplay
{
    /* Location: 0x1543C - 0x15458 */
    public class BarbonBarMoveRightController_1543C : IEnemyMoveController
    {
        /// <summary>
        /// Barbon steps right, out from behind the bar, through the bar's wall; when the step
        /// animation ends he is a standing, hittable boss.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var itemModel = ref enemy.characterModel.itemModel;
            FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b4_IgnoreWalls, true);
            if (!itemModel.subItemModel.IsAnimationOver())
            {
                // One pixel per frame in 16.16 fixed point; walls are ignored, so the screen
                // position is moved along by hand.
                itemModel.position.x += 0x10000;
                itemModel.subItemModel.screenPosition.x += 0x10000;
                return;
            }
            FlagUtilities.SetFlag(ref itemModel.status1, ObjectStatus1.b7_Vulnerable, true);
            BarbonThrowController_15682.ReturnToStanding_15712(frameInfo, ref enemy, controller);
        }
    }
}
