/*
 * Runs the active part of Zamza's counter attacks. After the hit and hit-pause checks it keeps him
 * in place and tests his attack against others every frame, then returns him to standing when the
 * animation ends.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    //0x01804A in SOR2.
    public class ZamzaJumpKickController_1804A : IEnemyMoveController
    {
        //0x01804C.
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            Update(frameInfo, ref enemy, controller);
        }

        /// <summary>
        /// Shared with the uppercut of ZamzaUppercutController_1823E.
        /// </summary>
        public static void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref CharacterModel character = ref enemy.characterModel;
            ref ItemModel item = ref character.itemModel;

            // A hit takes priority and ends the attack, and during hit pause the attack neither
            // moves nor checks hits.
            if (controller.CheckBeingHit(frameInfo, ref character))
                return;

            if (item.hitPauseTimer != 0)
            {
                item.hitPauseTimer--;
                return;
            }

            // The counter kick hits while its animation plays, then he stands again.
            item.velocity2 = IntVector2Model.zero;
            // velocity2 is cleared first so he does not drift while the attack is checked.
            controller.CheckHittingEntities_4FB2(frameInfo, ref character, true, false, false);
            if (item.subItemModel.IsAnimationOver())
                ZamzaThrowEndController_17E30.loc_17E4E(frameInfo, ref enemy, controller);
        }
    }
}
