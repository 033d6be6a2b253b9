
namespace Sor2NewEra.Gameplay
{
    public partial class BikerBackgroundJumpController_1D206 : IEnemyMoveController
    {
        /// <summary>
        /// The biker jumps down from his seat; he can be hit meanwhile and stands once the jump
        /// animation ends.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            if (controller.CheckHitsAndGrabs(frameInfo, ref enemy.characterModel))
                return;
            if (enemy.characterModel.itemModel.subItemModel.IsAnimationOver())
                EnemyController.ReturnToStanding(ref enemy);
        }
    }
}
