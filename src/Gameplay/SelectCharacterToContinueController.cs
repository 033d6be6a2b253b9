/*
 * Lets a hidden player cycle character ids 0 to 3 with Right and Left; Right is checked first.
 * Start, A, B or C confirms: the score is reset, lives are set to the starting count, all enemies
 * are marked for knockdown, and the player respawns. The HUD then gets the selection, a score of 0
 * and the lives.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class SelectCharacterToContinueController : IPlayerMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, PlayerController controller)
        {
            ref CharacterModel character = ref player.characterModel;
            ref SubItemModel subItem = ref character.itemModel.subItemModel;
            int playerNumber = subItem.objectIndex;
            subItem.ignoreRendering = true;

            if ((player.inputState & InputButtons.Right) != 0)
            {
                // The selection wraps in both directions: Right from 3 goes to 0, and Left from 0
                // goes to 3.
                subItem.entityType = subItem.entityType < 3 ? subItem.entityType + 1 : 0;
                int characterId = subItem.entityType;
                // Each change redraws the HUD selection and plays the menu sound.
                frameInfo.Schedule(() => { return new HudContinueEffect(HudContinueEffect.ContinueState.SelectPlayer, playerNumber, characterId ); });
                frameInfo.Schedule(() => { return new AudioEffect(playerNumber, ContentPacks.OriginalPackHash, "SE23", AudioEffect.Channel.sfx); });
            }
            else if ((player.inputState & InputButtons.Left) != 0)
            {
                subItem.entityType = subItem.entityType > 0 ? subItem.entityType - 1 : 3;
                int characterId = subItem.entityType;
                frameInfo.Schedule(() => { return new HudContinueEffect(HudContinueEffect.ContinueState.SelectPlayer, playerNumber, characterId); });
                frameInfo.Schedule(() => { return new AudioEffect(playerNumber, ContentPacks.OriginalPackHash, "SE23", AudioEffect.Channel.sfx); });
            }
            else if ((player.inputState & (InputButtons.Start | InputButtons.A | InputButtons.B | InputButtons.C)) != 0)
            {
                character.score = 0;
                character.lives = GameSessionConfiguration.startingLives;
                // Rendering stays hidden on every frame before confirmation, and is only restored
                // here before the respawn.
                subItem.ignoreRendering = false;
                frameInfo.EditableGameState.requestedToKnockdownAllEnemies = true;
                controller.Respawn(frameInfo, ref player);

                int characterId = subItem.entityType;

                frameInfo.Schedule(() => { return new HudContinueEffect(HudContinueEffect.ContinueState.SelectionComplete, playerNumber, characterId); });
                frameInfo.Schedule(() => { return new HudScoreEffect(playerNumber, 0); });
                frameInfo.Schedule(() => { return new HudLivesEffect(playerNumber, GameSessionConfiguration.startingLives); });
            }
        }
    }
}
