namespace Sor2NewEra.Gameplay
{
    public partial class NinjaThrowController_1BA82 : IEnemyMoveController
    {
        /// <summary>
        /// The throw animation plays out after the victim was sent flying; then he stands again.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            if (enemy.characterModel.itemModel.subItemModel.IsAnimationOver())
            {
                FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
                NinjaInitThrowController_1BA28.ReturnToStanding_1BAA6(ref enemy);
            }
        }
    }
}
