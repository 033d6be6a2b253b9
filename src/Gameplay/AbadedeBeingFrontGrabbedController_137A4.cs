/*
 * Drives the boss each frame while a player holds him from the front. It follows the same struggle
 * path as the back-grab controller, but counts down while the holder is in object mode 26. On the
 * InitiateThrow bit it enters object mode 16 and picks the slam from the holder's CodeId and next
 * animation.
 */
using UnityEngine;
using Sor2NewEra;
using Sor2NewEra.Gameplay;
namespace Sor2NewEra.Gameplay {
public class AbadedeBeingFrontGrabbedController_137A4 : IEnemyMoveController {
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
        ref GameModel game = ref frameInfo.EditableGameState;
        ref CharacterModel character = ref enemy.characterModel;
        ref ItemModel item = ref enemy.characterModel.itemModel;
        ref SubItemModel componentData = ref enemy.characterModel.itemModel.subItemModel;
        if ((item.status5 & ObjectStatus5.b7_InitiateThrow) == 0) {
            bool opponentIsGrabbing = false;
            game.ActOnItem(character.attackerCharacterId, (ref GameModel game, ref ItemModel item) => {
                opponentIsGrabbing = ((item.status1 & ObjectStatus1.b5_IsGrabbing) != 0);
            });
            if (opponentIsGrabbing) {
                if (controller.CheckBeingHit(frameInfo, ref character)) {
                    return;
                }
                // The counter is the same abadedeSpecificCounter_CC that the back-grab controller
                // spends, so points used in one hold are gone for the other.
                bool isTargetMode1A = false;
                game.ActOnSubItem(character.attackerCharacterId, (ref GameModel game, ref SubItemModel subItem) => {
                    isTargetMode1A = (subItem.objectMode == 26);
                });
                if (isTargetMode1A) {
                    enemy.abadedeSpecificCounter_CC--;
                    if (enemy.abadedeSpecificCounter_CC < 0) {
                        // The break-out is shared with the back grab, so both holds end the same
                        // way.
                        AbadedeBeingBackGrabbedController_13826.DefensiveSpecial_13880(frameInfo, ref enemy);
                    }
                }
            } else {
                EnemyController.ReturnToStanding(ref enemy);
            }
            return;
        }
        componentData.objectMode = 16;
        item.hitPauseTimer = 0;
        CharacterController.DisposeWeapon(ref game, ref character);
        int opponentCodeId = 0;
        AnimationId opponentNextAnimation = 0;
        game.ActOnSubItem(character.attackerCharacterId, (ref GameModel game, ref SubItemModel subItem) => {
            opponentCodeId = subItem.CodeId;
            opponentNextAnimation = (AnimationId)subItem.nextAnimationId;
        });
        AnimationId animationId;
        // CodeId 2 with next animation 78 or more gets the Blaze slam. CodeId 0 with 80 or more is
        // thrown as by Max. Everything else, such as CodeId 2 at 77 or CodeId 0 at 79, gets the
        // Max front slam.
        if ((opponentCodeId == 2) && ((int)opponentNextAnimation >= 78))
            animationId = AnimationId.i2A_FrontSlammedByBlaze;
        else if ((opponentCodeId == 0) && ((int)opponentNextAnimation >= 80))
            animationId = AnimationId.i2C_ThrownByMax;
        else
            animationId = AnimationId.i24_FrontSlammedByMax;
        componentData.SetAnimation(animationId);
    }
}
}
