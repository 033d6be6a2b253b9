/*
 * Runs Abadede's grab-and-throw hold each frame. It returns the boss to standing when grabbing
 * stops or the animation ends, and defers to hit handling. It counts enemySpecific_C3 down to set
 * the target's throw flag, and steps enemy.mode from 0 to a side-dependent 1 or 2, then 3, as the
 * boss turns at animation frame 10.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class AbadedeThrowController_1323A : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var character = ref enemy.characterModel;
            ref var item = ref character.itemModel;
            ref var subItem = ref item.subItemModel;
            if (!item.status1.HasFlag(ObjectStatus1.b5_IsGrabbing))
            {
                ReturnToStanding_132DA(ref enemy, controller);
                return;
            }
            if (controller.CheckBeingHit(frameInfo, ref character))
                return;
            if (subItem.IsAnimationOver())
            {
                ReturnToStanding_132DA(ref enemy, controller);
                return;
            }
            // Only a nonzero C3 counts: from 22 the throw flag is set on the 22nd frame, and a C3
            // of 0 never sets it here.
            if (enemy.enemySpecific_C3 != 0
                && (--enemy.enemySpecific_C3) <= 0)
            {
                var objectIndex = subItem.objectIndex;
                game.ActOnCharacter(character.attackedCharacterId, (ref GameModel game, ref CharacterModel character) => {
                    ref var item = ref character.itemModel;
                    item.status5.SetFlag(ObjectStatus5.b7_InitiateThrow, true);
                    if (GameSessionConfiguration.data.hasImprovements)
                    {
                        item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, false);
                        character.attackerCharacterId = objectIndex;
                    }
                });
            }
            switch (enemy.mode)
            {
                case 0: {
                    EnemyController.CheckDistanceData data = default(EnemyController.CheckDistanceData);
                    controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, false);
                    // Mode 0 runs once: the target's side picks the turn mode, and both characters
                    // become invulnerable for the hold.
                    enemy.mode = data.isTargetToTheRight_d1_0 ? 1 : 2;
                    enemy.enemyStatus.SetFlag(EnemyStatus.b0_IsExecutingAnEnemyMove, true);
                    item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, false);
                    game.ActOnItem(character.attackedCharacterId, (ref GameModel game, ref ItemModel item) => {
                        item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, false);
                    });
                    break;
                }
                case 1: {
                    // Mode 1 turns the boss left and mode 2 turns it right at frame progress 10;
                    // mode 3 has no case, so nothing more changes until the hold ends.
                    if (subItem.currentAnimationFrameProgress == 10)
                    {
                        subItem.IsFacingRight = false;
                        enemy.mode = 3;
                    }
                    break;
                }
                case 2: {
                    if (subItem.currentAnimationFrameProgress == 10)
                    {
                        subItem.IsFacingRight = true;
                        enemy.mode = 3;
                    }
                    break;
                }
            }
        }
        /// <summary>
        /// Public and static so the standing state can be restored without an instance; sub_13382
        /// runs before the standing fields are reset.
        /// </summary>
        public static void ReturnToStanding_132DA(ref EnemyModel enemy, EnemyController controller)
        {
            AbadedeHeadBashContinuationController_1339C.sub_13382(ref enemy, controller);
            ref var item    = ref enemy.characterModel.itemModel;
            ref var subItem = ref item.subItemModel;
            item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, true);
            enemy.enemyStatus.SetFlag(EnemyStatus.b0_IsExecutingAnEnemyMove, false);
            enemy.mode = 0;
            enemy.modeTimer = 0;
            subItem.SetAnimation(AnimationId.i0_Standing);
            subItem.objectMode = 2;
        }
    }
}
