/*
 * Handles the particle enemy while it is grabbed from the front, on each update. It follows the
 * same steps as the back grab, but keys the break-free rule on attacker objectMode 0x1a and
 * switches to objectMode 0x10 on the throw. The throw also disposes of the enemy's weapon and
 * picks the slam animation from the attacker's CodeId and next animation id. Breaking free reuses
 * loc_1E4D6 from the back-grab controller.
 */
namespace Sor2NewEra.Gameplay
{
    public class ParticleBeingFrontGrabbedController_1E3F8 : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref CharacterModel character = ref enemy.characterModel;
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            if (GameSessionConfiguration.data.hasImprovements)
            {
                frameInfo.Controller.ClearReferencedItems_570A(ref game, ref subItem);
            }
            if (!item.status5.HasFlag(ObjectStatus5.b7_InitiateThrow))
            {
                bool opponentIsGrabbing = false;
                bool isOpponentObjectMode1A = false;
                game.ActOnItem(character.attackerCharacterId, (ref GameModel game, ref ItemModel item) =>
                {
                    opponentIsGrabbing = item.status1.HasFlag(ObjectStatus1.b5_IsGrabbing);
                    isOpponentObjectMode1A = (item.subItemModel.objectMode == 0x1a);
                });
                if (opponentIsGrabbing)
                {
                    if (!controller.CheckBeingHit(frameInfo, ref character))
                    {
                        // Same break-free countdown as the back grab: it only decrements when the
                        // attacker is in objectMode 0x1a and aggressiveness is at least 3.
                        if (isOpponentObjectMode1A && enemy.enemyAgressiveness >= 3 && (--enemy.abadedeSpecificTargetId_C8) < 0)
                        {
                            ParticleBeingBackGrabbedController_1E476.loc_1E4D6(frameInfo, ref enemy, controller);
                        }
                    }
                }
                else
                {
                    EnemyController.ReturnToStanding(ref enemy, true);
                }
            }
            else
            {
                subItem.objectMode = 0x10;
                item.hitPauseTimer = 0;
                // Unlike the back grab, the throw disposes of the enemy's weapon first.
                CharacterController.DisposeWeapon(ref game, ref character);
                // If the callback doesn't run, these defaults (CodeId 0 and standing) lead to
                // i24_FrontSlammedByMax below.
                int opponentCodeId = 0;
                AnimationId opponentNextAnimation = AnimationId.i0_Standing;
                game.ActOnSubItem(character.attackerCharacterId, (ref GameModel game, ref SubItemModel subItem) =>
                {
                    opponentCodeId = subItem.CodeId;
                    opponentNextAnimation = (AnimationId)subItem.nextAnimationId;
                });
                AnimationId animationId;
                // Checked in order: CodeId 2 with a next animation at or past i4E_WaitingHooked,
                // then CodeId 0 with a next animation of at least 0x50. CodeId 0 with a next
                // animation below 0x50 falls through to the default.
                if (opponentCodeId == 2 && opponentNextAnimation >= AnimationId.i4E_WaitingHooked)
                {
                    animationId = AnimationId.i2A_FrontSlammedByBlaze;
                }
                else if (opponentCodeId == 0 && opponentNextAnimation >= (AnimationId)0x50)
                {
                    animationId = AnimationId.i2C_ThrownByMax;
                }
                else
                {
                    animationId = AnimationId.i24_FrontSlammedByMax;
                }
                subItem.SetAnimation(animationId);
            }
        }

    }
}
