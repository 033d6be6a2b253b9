/*
 * Runs an enemy held from behind. Until b7_InitiateThrow is set on its own item, it stays held
 * while the attacker keeps b5_IsGrabbing, taking hits through CheckBeingHit, and it stands again
 * once the attacker lets go. When the throw flag appears, it records a combo, drops any weapon,
 * enters object mode 18 and picks a slam animation from the attacker's CodeId.
 */
namespace Sor2NewEra.Gameplay
{
    public class EnemyBeingBackGrabbedController : IEnemyMoveController
    {
        public void UpdateMove(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller
        )
        {
            Update(frameInfo, ref enemy, controller);
        }

        public static void Update(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller
        )
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref var character = ref enemy.characterModel;
            ref var item = ref character.itemModel;
            ref var subItem = ref item.subItemModel;

            // The throw flag is read on this enemy's own item, not on the attacker's.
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

            subItem.objectMode = 18;
            // The hit pause is cleared so the slam animation starts without a frozen delay.
            item.hitPauseTimer = 0;

            CharacterController.DisposeWeapon(ref game, ref character);

            var opponentCodeId = 0;

            game.ActOnSubItem(
                character.attackerCharacterId,
                (ref GameModel game, ref SubItemModel subItem) =>
                {
                    opponentCodeId = subItem.CodeId;
                }
            );

            AnimationId animation;

            // CodeId 0 or 2 gives the i28 slam, and any other CodeId gives the i26 slam. If the
            // callback did not run, opponentCodeId stays 0 and the i28 slam is used.
            if ((opponentCodeId == 0) || (opponentCodeId == 2))
            {
                animation = AnimationId.i28_BackSlammedByMax;
            }
            else
            {
                animation = AnimationId.i26_BackSlammedByAxel;
            }

            subItem.SetAnimation(animation);
        }
    }
}
