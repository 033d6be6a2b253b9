namespace Sor2NewEra.Gameplay
{
    /* Location: 0x1562A - 0x156A4 */
    public class BarbonRoundKickController_1562A : IEnemyMoveController
    {
        /// <summary>
        /// The round kick plays to its end while it checks for hits, like the other attacks.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            EnemyAttackController.Update(frameInfo, ref enemy, controller);
        }
    }
}
