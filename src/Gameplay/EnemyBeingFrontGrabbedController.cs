/*
 * Runs an enemy held from the front, with the same hold and release rules as the back grab. Once
 * b7_InitiateThrow is set, it records a combo, clears the hit pause, drops any weapon and enters
 * object mode 16. The animation depends on both the attacker's CodeId and the attacker's next
 * animation.
 */
namespace Sor2NewEra.Gameplay
{
    public class EnemyBeingFrontGrabbedController : IEnemyMoveController
    {
        public void UpdateMove(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller
        )
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref var character = ref enemy.characterModel;
            ref var item = ref character.itemModel;
            ref var subItem = ref item.subItemModel;

            if (!((ObjectStatus5)item.status5).HasFlag(ObjectStatus5.b7_InitiateThrow))
            {
                var opponentIsGrabbing = false;

                game.ActOnItem(
                    character.attackerCharacterId,
                    (ref GameModel game, ref ItemModel item) =>
                    {
                        opponentIsGrabbing = ((ObjectStatus1)item.status1).HasFlag(ObjectStatus1.b5_IsGrabbing);
                    }
                );

                if (opponentIsGrabbing)
                {
                    controller.CheckBeingHit(frameInfo, ref character);
                }
                else
                {
                    EnemyController.ReturnToStanding(ref enemy, true);
                }
                return;
            }

            controller.CheckComboAchievement(frameInfo, ref character, 5);

            subItem.objectMode = 16;
            item.hitPauseTimer = 0;

            CharacterController.DisposeWeapon(ref game, ref character);

            int opponentCodeId = 0;
            AnimationId opponentNextAnimation = AnimationId.i0_Standing;

            game.ActOnSubItem(
                character.attackerCharacterId,
                (ref GameModel game, ref SubItemModel subItem) =>
                {
                    opponentCodeId = subItem.CodeId;
                    opponentNextAnimation = (AnimationId)subItem.nextAnimationId;
                }
            );

            // The tests compare enum values, so they rely on animation ids being ordered. CodeId 2
            // at or past i4E gives the Blaze slam, and CodeId 0 at or past i50 gives the Max
            // throw. Anything else, including the defaults CodeId 0 and i0_Standing, gives i24.
            if ((opponentCodeId == 2) && (opponentNextAnimation >= AnimationId.i4E_AxelDashing))
            {
                subItem.SetAnimation(AnimationId.i2A_FrontSlammedByBlaze);
            }
            else
            {
                if ((opponentCodeId == 0) && (opponentNextAnimation >= AnimationId.i50_MaxDashing))
                {
                    subItem.SetAnimation(AnimationId.i2C_ThrownByMax);
                }
                else
                {
                    subItem.SetAnimation(AnimationId.i24_FrontSlammedByMax);
                }
            }
        }
    }
}
