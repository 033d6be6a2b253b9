using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public partial class KickboxerBlockController_198BE : IEnemyMoveController
    {
        /// <summary>
        /// Holds the guard for the 10 to 20 frames Block_1965E drew; hits that land meanwhile are
        /// absorbed by the blocking flag. Then the guard drops and he stands again.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref ItemModel item = ref enemy.characterModel.itemModel;

            if (controller.CheckBeingHit(frameInfo, ref enemy.characterModel))
            {
                return;
            }

            if (--enemy.modeTimer >= 0)
            {
                return;
            }

            FlagUtilities.SetFlag(ref item.status5, ObjectStatus5.b0_IsBlocking, false);
            KickboxerFallFromSkyController_19972.ReturnToStanding_197DA(ref enemy);
        }
    }
}
