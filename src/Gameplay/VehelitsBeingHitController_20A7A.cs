using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public partial class VehelitsBeingHitController_20A7A : IEnemyMoveController
    {
        /// <summary>
        /// Reached when common code puts the machine into a hit or knock-down mode (2 or 5): it
        /// cannot be knocked about, so it stays vulnerable, drops any knock-down state and goes
        /// on flying through the hit reaction.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref ItemModel item = ref enemy.characterModel.itemModel;

            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, true);
            item.status5 = 0;
            item.modeSpecificTimer = 16;
            item.subItemModel.objectMode = 22;
            VehelitsHitReactionController_20B16.Update(frameInfo, ref enemy, controller);
        }
    }
}
