namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Move controller that takes over once a throw ends or fails.
    /// </summary>
    public class ZamzaThrowEndController_17E30 : IEnemyMoveController
    {
        /// <summary>
        /// Waits for the throw animation to end.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            if (enemy.characterModel.itemModel.subItemModel.IsAnimationOver())
                loc_17E4E(frameInfo, ref enemy, controller);
        }

        /// <summary>
        /// Shared way back to standing: the grab is let go, the move flag is cleared, and mode and
        /// timer restart at 0.
        /// </summary>
        public static void loc_17E4E(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b5_IsGrabbing, false);
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, true);
            FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
            enemy.mode = 0;
            enemy.modeTimer = 0;
            subItem.SetAnimation(AnimationId.i0_Standing);
            subItem.objectMode = 2;
        }
    }
}
