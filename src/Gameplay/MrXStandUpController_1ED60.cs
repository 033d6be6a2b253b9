using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public partial class MrXStandUpController_1ED60 : IEnemyMoveController
    {
        /// <summary>
        /// Shiva is dead: Mr X stays seated through the 92-frame pause set while the music fades,
        /// then gets up from his chair; the boss phase starts when that animation ends (mode 34).
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            enemy.enemyStatus.SetFlag(EnemyStatus.b4_IgnoreWalls, true);
            if (item.hitPauseTimer != 0)
            {
                item.hitPauseTimer--;
                return;
            }

            subItem.SetAnimation(AnimationId.i18_StandUp);
            subItem.objectMode = 34;
        }
    }
}
