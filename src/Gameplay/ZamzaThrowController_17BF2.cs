
/*
 * Counts down a held grab and then throws. Once modeTimer reaches 0, his grabbing flag is cleared.
 * If the target is still held, its throw flag is set and he switches to object mode 38 with a
 * voice cue. When either side of the grab has already been let go, he returns to standing through
 * the shared end routine instead.
 */
namespace Sor2NewEra.Gameplay
{
    public class ZamzaThrowController_17BF2 : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref CharacterModel character = ref enemy.characterModel;
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            // Pre-decrement: a timer of 6 throws on the sixth frame.
            if (--enemy.modeTimer != 0)
            {
                return;
            }

            subItem.SetAnimation(48);
            // The flag is read before it is cleared, so a grab that already ended takes the
            // standing route.
            bool wasGrabbing = item.status1.HasFlag(ObjectStatus1.b5_IsGrabbing);
            item.status1.SetFlag(ObjectStatus1.b5_IsGrabbing, false);
            if (!wasGrabbing)
            {
                ZamzaThrowEndController_17E30.loc_17E4E(frameInfo, ref enemy, controller);
                return;
            }

            int objectIndex = subItem.objectIndex;

            game.ActOnCharacter(character.attackedCharacterId, (ref GameModel game, ref CharacterModel character) =>
            {
                ref ItemModel item = ref character.itemModel;
                // wasGrabbing is reused for the target's side. The lambda overwrites it, and if
                // the lambda does not run it stays true.
                wasGrabbing = item.status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed);
                item.status1.SetFlag(ObjectStatus1.b4_IsBeingGrabbed, false);
                if (!wasGrabbing)
                {
                    return;
                }

                item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, false);
                item.status5.SetFlag(ObjectStatus5.b7_InitiateThrow, true);
                // Only with improvements on does the thrown target record him as its attacker.
                if (GameSessionConfiguration.data.hasImprovements)
                {
                    character.attackerCharacterId = objectIndex;
                }
            });

            if (!wasGrabbing)
            {
                ZamzaThrowEndController_17E30.loc_17E4E(frameInfo, ref enemy, controller);
                return;
            }

            // He stays not vulnerable while the throw runs as an enemy move.
            enemy.enemyStatus.SetFlag(EnemyStatus.b0_IsExecutingAnEnemyMove, true);
            item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, false);
            subItem.objectMode = 38;
            frameInfo.Schedule(() => new AudioEffect(objectIndex, ContentPacks.OriginalPackHash, "15", AudioEffect.Channel.voice, false), 0);
        }
    }
}
