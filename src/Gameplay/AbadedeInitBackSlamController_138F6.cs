/*
 * Waits out modeTimer, then tries to turn the boss's grab into a back slam. It clears his grabbing
 * bit and the target's being-grabbed bit. If either was not set, he is reset to standing.
 * Otherwise he enters object mode 48, invulnerable, with the enemy-move flag set. The target is
 * made invulnerable and gets InitiateThrow, and a voice effect is scheduled.
 */
using UnityEngine;
using Sor2NewEra;
using Sor2NewEra.Gameplay;
namespace Sor2NewEra.Gameplay {
public class AbadedeInitBackSlamController_138F6 : IEnemyMoveController {
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
        ref GameModel game = ref frameInfo.EditableGameState;
        ref CharacterModel character = ref enemy.characterModel;
        ref ItemModel item = ref enemy.characterModel.itemModel;
        ref SubItemModel componentData = ref enemy.characterModel.itemModel.subItemModel;
        // The timer is decremented before the test, so a timer of 3 fires on the third frame.
        enemy.modeTimer--;
        if (enemy.modeTimer != 0)
            return;
        componentData.currentAnimationId = -1;
        componentData.SetAnimation(68);
        bool isGrabbing = (item.status1 & ObjectStatus1.b5_IsGrabbing) != 0;
        item.status1 &= ~ObjectStatus1.b5_IsGrabbing;
        if (!isGrabbing) {
            AbadedeController_13954.loc_1397C(ref enemy);
            return;
        }
        bool wasTargetGrabbed = false;
        // The target here is attackedCharacterId, the character the boss holds, not the one
        // hitting him.
        game.ActOnItem(character.attackedCharacterId, (ref GameModel game, ref ItemModel item) => {
            wasTargetGrabbed = (item.status1 & ObjectStatus1.b4_IsBeingGrabbed) != 0;
            item.status1 &= ~ObjectStatus1.b4_IsBeingGrabbed;
        });
        if (!wasTargetGrabbed) {
            AbadedeController_13954.loc_1397C(ref enemy);
            return;
        }
        FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, true);
        FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, false);
        componentData.objectMode = 48;
        int objectIndex = componentData.objectIndex;
        game.ActOnCharacter(character.attackedCharacterId, (ref GameModel game, ref CharacterModel character) => {
            ref ItemModel item = ref character.itemModel;
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, false);
            // InitiateThrow is the same bit the being-grabbed controllers here test to leave the
            // struggle and start their slam.
            FlagUtilities.SetFlag(ref item.status5, ObjectStatus5.b7_InitiateThrow, true);
            if (GameSessionConfiguration.data.hasImprovements == true) {
                // With improvements on, the target's attackerCharacterId is pointed at this boss,
                // so reads of the attacker during the slam find him.
                character.attackerCharacterId = objectIndex;
            }
        });
        frameInfo.Schedule(() => new AudioEffect(objectIndex, ContentPacks.OriginalPackHash, "46", AudioEffect.Channel.voice), 0);
    }
}
}
