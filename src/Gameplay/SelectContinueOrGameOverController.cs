/*
 * Lets a hidden player toggle between continue and game over with Up or Down, scheduling the HUD
 * and a sound. Confirming either empties the slot and forfeits continues, or moves on to character
 * selection. In both cases isSelectingGameOver is reset so the next menu opens on continue.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class SelectContinueOrGameOverController : IPlayerMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, PlayerController controller)
        {
            ref CharacterModel character = ref player.characterModel;
            ref SubItemModel subItem = ref character.itemModel.subItemModel;
            int playerNumber = subItem.objectIndex;
            int characterId = subItem.entityType;
            int continuesLeft = character.continues;
            subItem.ignoreRendering = true;

            if ((player.inputState & (InputButtons.Up | InputButtons.Down)) != 0)
            {
                // Any Up or Down press flips the choice, so either direction works as a toggle
                // between the two options.
                player.isSelectingGameOver = !player.isSelectingGameOver;
                HudContinueEffect.ContinueState selectState = (player.isSelectingGameOver == true) ? HudContinueEffect.ContinueState.SelectGameOver : HudContinueEffect.ContinueState.SelectContinue;
                frameInfo.Schedule(() => { return new HudContinueEffect(selectState, playerNumber, characterId, continuesLeft); });
                frameInfo.Schedule(() => { return new AudioEffect(playerNumber, ContentPacks.OriginalPackHash, "SE23", AudioEffect.Channel.sfx); });
            }
            else if ((player.inputState & (InputButtons.Start | InputButtons.A | InputButtons.B | InputButtons.C)) != 0)
            {
                subItem.objectMode = player.isSelectingGameOver == true ? ObjectMode.EMPTY : ObjectMode.SELECTCHARACTERTOCONTINUE;
                if (player.isSelectingGameOver)
                {
                    // Choosing game over sets continues to -1. The HUD still gets continuesLeft,
                    // which was read before this change.
                    character.continues = -1;
                }

                HudContinueEffect.ContinueState selectState = (player.isSelectingGameOver == true) ? HudContinueEffect.ContinueState.GameOver : HudContinueEffect.ContinueState.SelectPlayer;
                frameInfo.Schedule(() => { return new HudContinueEffect(selectState, playerNumber, characterId, continuesLeft); });
                // The full game-over screen is only scheduled when this was the last active
                // player.
                if (player.isSelectingGameOver && RespawnMoveController.IsGameOver(frameInfo.EditableGameState))
                {
                    frameInfo.Schedule(() => { return new HudGameOverEffect(); });
                }
                player.isSelectingGameOver = false;
            }
        }
    }
}
