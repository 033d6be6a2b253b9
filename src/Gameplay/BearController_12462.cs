using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// No per-frame behaviour is shown for this controller.
    /// </summary>
    public class BearController_12462 : IEnemyMoveController
    {
        /// <summary>
        /// Only the animation set on entry plays; the bear stands when it ends.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            if (enemy.characterModel.itemModel.subItemModel.IsAnimationOver())
                EnemyController.ReturnToStanding(ref enemy);
        }
    }
}
