using UnityEngine;
using static Sor2NewEra.Gameplay.EnemyController;

namespace Sor2NewEra.Gameplay
{
    //0x017E7C in SOR2.
    public partial class ZamzaBeingHitController_17E7C : IEnemyMoveController
    {
        //0x017E7E.
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            // The instance entry point forwards to the static Update, so other controllers can
            // call the same logic directly.
            Update(frameInfo, ref enemy, controller);
        }

        /// <summary>
        /// Hit stagger: a new hit or a grab restarts the reaction, hit pause holds it, and when the
        /// animation ends he either raises his guard (a chance of RandomTimerMode_7_FF out of 256)
        /// or stands again.
        /// </summary>
        public static void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref CharacterModel character = ref enemy.characterModel;
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            if (controller.CheckHitsAndGrabs(frameInfo, ref character))
                return;

            if (item.hitPauseTimer != 0)
            {
                item.hitPauseTimer--;
                return;
            }

            if (!subItem.IsAnimationOver())
                return;

            if (!item.status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed) &&
                (game.ScrambleNumber() & 255) < enemy.RandomTimerMode_7_FF)
            {
                FlagUtilities.SetFlag(ref item.status5, ObjectStatus5.b0_IsBlocking, true);
                item.velocity.x = 0;
                enemy.modeTimer = GetRandomValue_2(ref game, 10, 20);
                subItem.SetAnimation(AnimationId.i6_BlockingAnimation);
                subItem.objectMode = 36;
                return;
            }

            ZamzaThrowEndController_17E30.loc_17E4E(frameInfo, ref enemy, controller);
        }
    }
}
