/*
 * Lands a kickboxer falling from the sky. ReturnToStanding_197DA puts a kickboxer back to standing
 * and is shared by the block, jump-knee and falling controllers.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public partial class KickboxerFallFromSkyController_19972 : IEnemyMoveController
    {
        /// <summary>
        /// Falls from the height the initialization set, with gravity of a quarter pixel per frame,
        /// and stands on landing.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref ItemModel item = ref enemy.characterModel.itemModel;

            // The height advances by the old velocity before gravity is added, so the first frame
            // from rest does not move him.
            item.velocity3.y += item.velocity.y;
            item.velocity.y += 16384;
            if (item.velocity3.y < 0)
            {
                return;
            }

            // On landing, the height is clamped to zero, all motion stops and he becomes hittable
            // again.
            item.velocity3.y = 0;
            item.velocity = IntVector2Model.zero;
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, true);
            ReturnToStanding_197DA(ref enemy);
        }

        public static void ReturnToStanding_197DA(ref EnemyModel enemy)
        {
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            // Clears the mode and its timer and sets the same objectMode 2 that initialization
            // uses before running KickboxerStandingController_1930A.
            enemy.mode = 0;
            enemy.modeTimer = 0;
            subItem.SetAnimation(AnimationId.i0_Standing);
            subItem.objectMode = 2;
        }
    }
}
