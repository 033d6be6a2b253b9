/*
 * Last step of the shadow entrance. After modeTimer runs out, Zamza becomes an ordinary vulnerable
 * enemy, stands through loc_17E4E, and music M2 is scheduled.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    //0x0183D8 in SOR2.
    public class ZamzaShadowFadeInController_183D8 : IEnemyMoveController
    {
        //0x0183DA.
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            // Fully shown: after the timer the fight starts with the boss music.
            if (--enemy.modeTimer > 0)
                return;

            // With the 30 set by ZamzaShadowStay2Controller_183C6, the decrement-then-test ends
            // the wait on the 30th update.
            FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, true);
            ZamzaThrowEndController_17E30.loc_17E4E(frameInfo, ref enemy, controller);
            frameInfo.Schedule(() => new MusicEffect(ContentPacks.OriginalPackHash, "M2", true), 0);
        }
    }
}
