
namespace Sor2NewEra.Gameplay
{
    public partial class BikerBeingHitController_1CFEC : IEnemyMoveController
    {
        /// <summary>
        /// A hit while riding knocks the biker off his bike; on foot he takes the usual hit stun.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            if (enemy.isBikerRidingBike_CA)
            {
                BikerController_1CB80.loc_1CD36(frameInfo, ref enemy, controller);
                return;
            }
            EnemyBeingHitController.Update(frameInfo, ref enemy, controller);
        }
    }
}
