/*
 * Starts a kickboxer's fall from the sky: he becomes visible again, switches to objectMode 44 with
 * the falling animation and zero velocity, and no longer counts as executing an enemy move.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class KickboxerInitFallFromSkyController_1994A : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            Update(ref enemy);
        }

        public static void Update(ref EnemyModel enemy)
        {
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);

            subItem.ignoreRendering = false;
            subItem.objectMode = 44;
            subItem.SetAnimation(AnimationId.i1E_FallingFromSky);
            item.velocity = IntVector2Model.zero;
        }
    }
}
