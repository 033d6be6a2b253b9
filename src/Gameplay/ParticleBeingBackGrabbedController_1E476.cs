/*
 * Handles the particle enemy while it is grabbed from behind, on each update. Until the throw flag
 * is set, it checks whether the attacker still holds the grab. If so, hits are processed and the
 * enemy may break free; if not, it returns to standing. Once the throw starts, it switches to
 * objectMode 0x12 and picks the slam animation from the attacker's CodeId. loc_1E4D6, shared with
 * the front-grab controller, clears both grab flags and then either blows the enemy up or drops it
 * with invincibility.
 */
namespace Sor2NewEra.Gameplay
{
    public class ParticleBeingBackGrabbedController_1E476 : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref CharacterModel character = ref enemy.characterModel;
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            // The referenced items are cleared only when the session's hasImprovements flag is
            // set.
            if (GameSessionConfiguration.data.hasImprovements)
            {
                frameInfo.Controller.ClearReferencedItems_570A(ref game, ref subItem);
            }
            if (!item.status5.HasFlag(ObjectStatus5.b7_InitiateThrow))
            {
                bool opponentIsGrabbing = false;
                bool isOpponentObjectMode1C = false;
                game.ActOnItem(character.attackerCharacterId, (ref GameModel game, ref ItemModel item) =>
                {
                    opponentIsGrabbing = item.status1.HasFlag(ObjectStatus1.b5_IsGrabbing);
                    isOpponentObjectMode1C = (item.subItemModel.objectMode == 0x1c);
                });
                if (opponentIsGrabbing)
                {
                    // Being hit ends the break-free check for this update.
                    if (!controller.CheckBeingHit(frameInfo, ref character))
                    {
                        // Because && short-circuits, abadedeSpecificTargetId_C8 only drops when
                        // the attacker is in objectMode 0x1c and aggressiveness is at least 3. A
                        // counter of 2 breaks free on the third such update (1, 0, -1).
                        if (isOpponentObjectMode1C && enemy.enemyAgressiveness >= 3 && (--enemy.abadedeSpecificTargetId_C8) < 0)
                        {
                            loc_1E4D6(frameInfo, ref enemy, controller);
                        }
                    }
                }
                else
                {
                    // Once the attacker is no longer grabbing, the enemy is released to standing.
                    EnemyController.ReturnToStanding(ref enemy, true);
                }
            }
            else
            {
                subItem.objectMode = 0x12;
                item.hitPauseTimer = 0;
                // Stays 0 if the callback doesn't run, which selects the CodeId 0 animation.
                int opponentCodeId = 0;
                game.ActOnSubItem(character.attackerCharacterId, (ref GameModel game, ref SubItemModel subItem) =>
                {
                    opponentCodeId = subItem.CodeId;
                });
                AnimationId animationId;
                if (opponentCodeId == 0 || opponentCodeId == 2)
                {
                    animationId = AnimationId.i28_BackSlammedByMax;
                }
                else
                {
                    animationId = AnimationId.i26_BackSlammedByAxel;
                }
                subItem.SetAnimation(animationId);
            }
        }

        static public void loc_1E4D6(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref CharacterModel character = ref enemy.characterModel;
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            game.ActOnItem(character.attackerCharacterId, (ref GameModel game, ref ItemModel item) =>
            {
                FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b5_IsGrabbing, false);
            });
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b4_IsBeingGrabbed, false);
            // On the last life with 16 health or less (for example lives 0 and health 10),
            // breaking free blows the enemy up through the clear controller instead.
            if (character.lives == 0 && character.health <= 16)
            {
                ParticleClearController_1DD7E.Update(frameInfo, ref enemy, controller);
            }
            else
            {
                // Gives 0x14 (20) updates of invincibility while it is lifted and dropped.
                item.invincibilityTimer = 0x14;
                subItem.SetAnimation(AnimationId.i38_LiftedUpAndFallingOnGround);
                subItem.objectMode = 0x22;
            }
        }

    }
}
