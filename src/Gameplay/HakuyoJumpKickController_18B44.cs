/*
 * Runs each frame of Hakuyo's jump kick. A hit taken ends the frame. A grounded Hakuyo only waits
 * for its landing pose to end. An airborne one tests the kick against other entities before the
 * shared jump arc advances.
 */
using System.Diagnostics.CodeAnalysis;

namespace Sor2NewEra.Gameplay
{
    public class HakuyoJumpKickController_18B44 : IEnemyMoveController
    {
        /// <summary>
        /// The kick started in mid-jump: it hits while the jump arc goes on to the landing.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var itemModel = ref enemy.characterModel.itemModel;
            if (controller.CheckBeingHit(frameInfo, ref enemy.characterModel))
            {
                return;
            }
            if (itemModel.velocity3.y == 0)
            {
                HakuyoJumpController_18A54.loc_18A7E(frameInfo, ref enemy, controller);
                return;
            }
            controller.CheckHittingEntities_4FB2(frameInfo, ref enemy.characterModel, true, false, false);
            // Once objectMode is 32, loc_18AAE skips its kick trigger and only moves the arc and
            // handles the landing.
            HakuyoJumpController_18A54.loc_18AAE(frameInfo, ref enemy, controller);
        }
    }
}
