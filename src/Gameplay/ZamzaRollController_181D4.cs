using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    //0x0181D4 in SOR2.
    public class ZamzaRollController_181D4 : IEnemyMoveController
    {
        //0x0181D6.
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref CharacterModel character = ref enemy.characterModel;
            ref ItemModel item = ref character.itemModel;

            if (controller.CheckBeingHit(frameInfo, ref character))
                return;

            if (item.hitPauseTimer != 0)
            {
                item.hitPauseTimer--;
                return;
            }

            // SetRollingAttack_17A74 stored the signed roll speed in velocity.y.
            item.velocity2.x = item.velocity.y;
            controller.CheckHittingEntities_4FB2(frameInfo, ref character, true, false, false);
            // The roll ends with its timer, or as soon as it leaves the screen.
            if (--enemy.modeTimer >= 0 && EnemyController.IsItemInScreenBounds_1A94C(ref game, ref item))
                return;

            item.velocity = IntVector2Model.zero;
            ZamzaThrowEndController_17E30.loc_17E4E(frameInfo, ref enemy, controller);
        }
    }
}
