namespace Sor2NewEra.Gameplay
{
    public partial class Electra_UNUSED_Controller_1623E : IEnemyMoveController
    {
        /// <summary>
        /// Unused mode 40: a non-attacking animation that can be interrupted by hits and ends in
        /// standing.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            if (controller.CheckHitsAndGrabs(frameInfo, ref enemy.characterModel))
            {
                return;
            }
            if (enemy.characterModel.itemModel.subItemModel.IsAnimationOver())
            {
                EnemyController.ReturnToStanding(ref enemy);
            }
        }
    }
}
