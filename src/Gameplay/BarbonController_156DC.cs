namespace Sor2NewEra.Gameplay
{
    /* Location: 0x156DC - 0x15718 */
    public class BarbonController_156DC : IEnemyMoveController
    {
        /// <summary>
        /// After the throw is released: Barbon stays invulnerable while the throw animation ends,
        /// then the move ends and he stands, hittable again, with the grab flags cleared.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            if (!enemy.characterModel.itemModel.subItemModel.IsAnimationOver())
            {
                return;
            }
            FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
            BarbonThrowController_15682.CancelGrab_15700(frameInfo, ref enemy, controller);
        }
    }
}
