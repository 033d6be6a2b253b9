/*
 * Drives the boss each frame while a player holds him from behind. Until his own InitiateThrow bit
 * is set he struggles: if the holder no longer grabs he stands, and if he is hit the frame ends.
 * While the holder's sub item sits in object mode 28, each frame spends one point of
 * abadedeSpecificCounter_CC, and he breaks out with DefensiveSpecial_13880 once it drops below
 * zero. When the bit is set he enters object mode 18 and plays the back slam picked by the
 * holder's CodeId.
 */
using UnityEngine;
using Sor2NewEra;
using Sor2NewEra.Gameplay;
namespace Sor2NewEra.Gameplay {
public class AbadedeBeingBackGrabbedController_13826 : IEnemyMoveController {
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
        ref GameModel game = ref frameInfo.EditableGameState;
        ref CharacterModel character = ref enemy.characterModel;
        ref ItemModel item = ref enemy.characterModel.itemModel;
        ref SubItemModel componentData = ref enemy.characterModel.itemModel.subItemModel;
        // The boss's own InitiateThrow bit decides between struggling in the hold and being
        // slammed.
        if ((item.status5 & ObjectStatus5.b7_InitiateThrow) == 0) {
            bool opponentIsGrabbing = false;
            // The flag starts false, so it stays false unless the callback reads a set grabbing
            // bit on the holder. A false flag releases the boss to standing.
            game.ActOnItem(character.attackerCharacterId, (ref GameModel game, ref ItemModel item) => {
                opponentIsGrabbing = ((item.status1 & ObjectStatus1.b5_IsGrabbing) != 0);
            });
            if (opponentIsGrabbing) {
                if (controller.CheckBeingHit(frameInfo, ref character)) {
                    return;
                }
                bool isTargetMode1C = false;
                game.ActOnSubItem(character.attackerCharacterId, (ref GameModel game, ref SubItemModel subItem) => {
                    isTargetMode1C = (subItem.objectMode == 28);
                });
                if (isTargetMode1C) {
                    // The counter only drops on frames where the holder is in mode 28. For
                    // example, a counter of 2 goes 1, 0, -1, so the break-out comes on the third
                    // such frame.
                    enemy.abadedeSpecificCounter_CC--;
                    if (enemy.abadedeSpecificCounter_CC < 0) {
                        DefensiveSpecial_13880(frameInfo, ref enemy);
                    }
                }
            } else {
                EnemyController.ReturnToStanding(ref enemy);
            }
            return;
        }
        componentData.objectMode = 18;
        item.hitPauseTimer = 0;
        CharacterController.DisposeWeapon(ref game, ref character);
        int opponentCodeId = 0;
        game.ActOnSubItem(character.attackerCharacterId, (ref GameModel game, ref SubItemModel subItem) => {
            opponentCodeId = subItem.CodeId;
        });
        AnimationId animationId;
        // CodeId 0 or 2 gets the Max slam, and every other CodeId gets the Axel slam.
        if ((opponentCodeId == 0) || (opponentCodeId == 2))
            animationId = AnimationId.i28_BackSlammedByMax;
        else
            animationId = AnimationId.i26_BackSlammedByAxel;
        componentData.SetAnimation(animationId);
    }
    /// <summary>
    /// Both sides are released here: the holder loses its grabbing bit and the boss loses its
    /// being-grabbed bit. The boss also gets invincibilityTimer 40, a reset mode and timer, object
    /// mode 34 with animation 64, and a scheduled voice effect. The front-grab and being-hit
    /// controllers call this too.
    /// </summary>
    public static void DefensiveSpecial_13880(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy) {
        ref GameModel game = ref frameInfo.EditableGameState;
        ref CharacterModel character = ref enemy.characterModel;
        ref ItemModel item = ref enemy.characterModel.itemModel;
        ref SubItemModel subItem = ref enemy.characterModel.itemModel.subItemModel;
        game.ActOnItem(character.attackerCharacterId, (ref GameModel game, ref ItemModel item) => {
            item.status1 &= ~ObjectStatus1.b5_IsGrabbing;
        });
        item.status1 &= ~ObjectStatus1.b4_IsBeingGrabbed;
        item.invincibilityTimer = 40;
        enemy.mode = 0;
        enemy.modeTimer = 0;
        subItem.objectMode = 34;
        subItem.SetAnimation(64);
        // The index is copied to a plain local because a lambda cannot capture a ref local.
        int objectIndex = subItem.objectIndex;
        frameInfo.Schedule(() => new AudioEffect(objectIndex, ContentPacks.OriginalPackHash, "46", AudioEffect.Channel.voice), 0);
    }
}
}
