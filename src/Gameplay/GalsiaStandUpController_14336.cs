namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Declared here with no members; any moves it has are not shown.
    /// </summary>
    public class GalsiaStandUpController_14336 : IEnemyMoveController
    {
        /// <summary>
        /// The landing crouch after a drop: it can be hit, and stands up when the crouch ends.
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
