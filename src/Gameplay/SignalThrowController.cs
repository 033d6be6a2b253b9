/*
 * Holds a grabbed target for modeTimer frames with the jumping animation, then either throws it or
 * lets go. On the frame the decrement lands exactly on zero, it clears the enemy's grabbing flag
 * and the being-grabbed flag of attackedCharacterId; if either flag was not set, ReturnToStanding
 * restores the idle state. Otherwise the enemy is marked as executing a move, both sides lose
 * vulnerability, the target gets the throw-start flag in status5, the enemy switches to the
 * throwing object mode and a voice sound is scheduled.
 */
using Sor2NewEra;

namespace Sor2NewEra.Gameplay
{
    public class SignalThrowController : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var character = ref enemy.characterModel;
            ref var item = ref character.itemModel;
            ref var subItem = ref item.subItemModel;

            subItem.SetAnimation(AnimationId.i30_Jumping);
            // Any result other than zero keeps waiting; only the frame where the decrement lands
            // exactly on zero goes on.
            if (--enemy.modeTimer != 0)
            {
                return;
            }
            bool wasGrabbing = item.status1.HasFlag(ObjectStatus1.b5_IsGrabbing);
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b5_IsGrabbing, false);
            if (!wasGrabbing)
            {
                ReturnToStanding(ref enemy);
                return;
            }
            
            game.ActOnItem(character.attackedCharacterId, (ref GameModel game, ref ItemModel item) =>
            {
                // The same local now holds the target's flag, so the check below covers the
                // target's side of the grab.
                wasGrabbing = item.status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed);
                FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b4_IsBeingGrabbed, false);
            });

            if (!wasGrabbing)
            {
                ReturnToStanding(ref enemy);
                return;
            }

            FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, true);
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, false);
            int objectIndex = subItem.objectIndex;
            game.ActOnCharacter(character.attackedCharacterId, (ref GameModel game, ref CharacterModel character) =>
            {
                ref var item = ref character.itemModel;
                FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, false);
                FlagUtilities.SetFlag(ref item.status5, ObjectStatus5.b7_InitiateThrow, true);
                // The target records who threw it only when improvements are on.
                if (GameSessionConfiguration.data.hasImprovements)
                {
                    character.attackerCharacterId = objectIndex;
                }
            });
            
            subItem.objectMode = ObjectMode.i20_Throwing;
            
            frameInfo.Schedule((() => new AudioEffect(objectIndex, ContentPacks.OriginalPackHash, "12", AudioEffect.Channel.voice, false)), 0);
        }

        /// <summary>
        /// Can also be called from outside this class. It restores vulnerability, clears both grab
        /// flags, resets mode and timer to 0, and sets the standing animation with the walking
        /// object mode.
        /// </summary>
        public static void ReturnToStanding(ref EnemyModel enemy)
        {
            ref var item = ref enemy.characterModel.itemModel;
            // Signals are always vulnerable
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, true);
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b4_IsBeingGrabbed, false);
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b5_IsGrabbing, false);
            enemy.mode = 0;
            enemy.modeTimer = 0;
            item.subItemModel.SetAnimation(AnimationId.i0_Standing);
            item.subItemModel.objectMode = ObjectMode.i02_Walking;
        }
    }
}
