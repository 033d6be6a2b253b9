using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public partial class KickboxerFallFromSkyController_19972 : IEnemyMoveController
    {
        /// <summary>
        /// Resets the enemy to standing in mode 0 with objectMode 2.
        /// </summary>
        public static void ReturnToStanding_197DA(ref EnemyModel enemy)
        {
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            enemy.mode = 0;
            enemy.modeTimer = 0;
            subItem.SetAnimation(AnimationId.i0_Standing);
            subItem.objectMode = 2;
        }
    }
}
