/*
 * Runs Zamza's slide. After the hit and hit-pause checks, he moves in his facing direction, hits
 * whoever he crosses and loses speed each frame until it is spent, then stands again.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    //0x01812E in SOR2.
    public class ZamzaSlideController_1812E : IEnemyMoveController
    {
        //0x018130.
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref CharacterModel character = ref enemy.characterModel;
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            if (controller.CheckBeingHit(frameInfo, ref character))
                return;

            if (item.hitPauseTimer != 0)
            {
                item.hitPauseTimer--;
                return;
            }

            // velocity.x is the slide speed and velocity.y the friction taken off it each frame.
            item.velocity2.x = subItem.IsFacingRight ? item.velocity.x : -item.velocity.x;
            controller.CheckHittingEntities_4FB2(frameInfo, ref character, true, false, false);
            item.velocity.x -= item.velocity.y;
            // The speed is tested after friction, so a speed of 262144 with friction 16384 ends on
            // the 16th frame.
            if (item.velocity.x > 0)
                return;

            item.velocity = IntVector2Model.zero;
            ZamzaThrowEndController_17E30.loc_17E4E(frameInfo, ref enemy, controller);
        }
    }
}
