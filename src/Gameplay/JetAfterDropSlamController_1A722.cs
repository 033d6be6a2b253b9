using System.Runtime.CompilerServices;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Move controller for Jet; it defines no behaviour of its own.
    /// </summary>
    public class JetAfterDropSlamController_1A722 : IEnemyMoveController
    {
        /// <summary>
        /// After letting go he keeps the sideways push from the slam and hovers back up, then
        /// stands again when the animation ends.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref ItemModel itemModel = ref enemy.characterModel.itemModel;
            if (controller.CheckHitsAndGrabs(frameInfo, ref enemy.characterModel))
            {
                return;
            }
            itemModel.velocity2.x = itemModel.velocity.x;
            JetController_1A77E.Hover_1A060(frameInfo, ref enemy, controller);
            if (itemModel.subItemModel.IsAnimationOver())
            {
                itemModel.velocity = IntVector2Model.zero;
                JetController_1A3FE.ReturnToStanding_1A2F8(ref enemy);
            }
        }
    }
}
