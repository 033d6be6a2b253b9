namespace Sor2NewEra.Gameplay
{
    /* Location: 0x15826 - 0x1582C */
    public class BarbonBlockController_15826 : IEnemyMoveController
    {
        /// <summary>
        /// Holds the guard for the time the standing logic drew; hits landing meanwhile are
        /// blocked. When the time is up the guard drops and Barbon stands.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var itemModel = ref enemy.characterModel.itemModel;
            if (controller.CheckHitsAndGrabs(frameInfo, ref enemy.characterModel))
            {
                return;
            }
            if (--enemy.modeTimer >= 0)
            {
                return;
            }
            FlagUtilities.SetFlag(ref itemModel.status5, ObjectStatus5.b0_IsBlocking, false);
            BarbonThrowController_15682.ReturnToStanding_15712(frameInfo, ref enemy, controller);
        }
    }
}
