/*
 * Keeps a waiting player hidden until Start is pressed. Start switches the player to character
 * selection and schedules the HUD to show selection with that player's character id and remaining
 * continues.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class PressStartToJoinController : IPlayerMoveController
    {

        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, PlayerController controller)
        {
            ref CharacterModel character = ref player.characterModel;
            ref SubItemModel subItem = ref character.itemModel.subItemModel;
            // These values are copied into plain locals because the scheduled lambda cannot
            // capture ref variables.
            int playerNumber = subItem.objectIndex;
            int characterId = subItem.entityType;
            int continuesLeft = character.continues;
            subItem.ignoreRendering = true;

            if ((player.inputState & InputButtons.Start) != 0)
            {
                subItem.objectMode = ObjectMode.SELECTCHARACTERTOCONTINUE;
                HudContinueEffect.ContinueState selectState = HudContinueEffect.ContinueState.SelectPlayer;
                frameInfo.Schedule(() => { return new HudContinueEffect(selectState, playerNumber, characterId, continuesLeft); });

                player.isSelectingGameOver = false;
            }
        }
    }
}
