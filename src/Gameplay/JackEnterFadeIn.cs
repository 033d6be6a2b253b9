/*
 * Plays Jack's entrance. Nothing happens until the current animation ends. Then Jack is set up as
 * a vulnerable, standing enemy with mode and timer cleared.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public partial class JackEnterFadeIn : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) 
        {
            // The static EnterFadeIn lets other code run the same step without an instance.
            EnterFadeIn(frameInfo, ref enemy, controller);
        }

        /// <summary>
        /// Jack's entrance at his fixed start point: he stays invulnerable while the entrance
        /// animation plays, then becomes a vulnerable, standing enemy.
        /// </summary>
        public static void EnterFadeIn(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref ItemModel itemModel = ref enemy.characterModel.itemModel;
            ref SubItemModel subItemModel = ref itemModel.subItemModel;
            // No hit or grab check runs before the animation ends, so this method does not react
            // to attacks during the entrance.
            if (!subItemModel.IsAnimationOver())
            {
                return;
            }
            FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
            FlagUtilities.SetFlag(ref itemModel.status1, ObjectStatus1.b7_Vulnerable, true);
            // Clearing mode and timer makes the standing logic begin from mode 0 with no pending
            // delay.
            enemy.mode = 0;
            enemy.modeTimer = 0;
            subItemModel.SetAnimation(AnimationId.i0_Standing);
            subItemModel.objectMode = SubItemModel.ObjectMode.Idle_02;
        }
    }
}
