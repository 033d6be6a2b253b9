/*
 * Drives players through scripted entrances and exits. Callers first set each player's input with
 * ForceAutoMoveInput, then call UpdatePlayersMovingIn once per frame. That call runs each living
 * player's own movement code and then the shared item, scroll and weapon updates.
 */
namespace Sor2NewEra.Gameplay
{
    public static class PlayersAutoMove
    {
        public static void UpdatePlayersMovingIn(IUpdateFrameControllableInfo frameInfo, PlayerController[] controllers)
        {
            ref GameModel gameState = ref frameInfo.EditableGameState;
            gameState.players.Iterate(ref gameState, (ref GameModel game, ref PlayerModel player) =>
            {
                if (!player.IsAlive)
                {
                    return true;
                }

                // The object index also picks the slot in controllers, so the array needs an entry
                // for each player index in use.
                int playerIndex = player.characterModel.itemModel.subItemModel.objectIndex;
                UpdatePlayerEntrance(frameInfo, ref player, playerIndex, controllers[playerIndex]);
                return true;
            });

            frameInfo.Controller.UpdateItems(frameInfo);
            GameController.UpdateScroll(ref gameState);
            GameController.UpdateWeaponsHandling(frameInfo);
        }

        /// <summary>
        /// Input is always cleared first, so passing default leaves the player with no buttons
        /// held. A character with negative lives keeps the cleared input and gets nothing added.
        /// </summary>
        public static void ForceAutoMoveInput(ref GameModel game, ref PlayerModel player, InputButtons input = InputButtons.HoldRight)
        {
            ref CharacterModel character = ref player.characterModel;
            player.ClearInput(false, false);

            if (character.lives < 0)
            {
                return;
            }

            player.inputState |= input;
        }

        private static void UpdatePlayerEntrance(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, int playerIndex, PlayerController controller)
        {
            ref ItemModel item = ref player.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            // The timer is reset to 120 on every scripted frame, so it cannot run out while the
            // player is being moved.
            item.invincibilityTimer = 120;
            PlayerController.CallPlayerSpecificMove(frameInfo, ref player, controller);
            // velocity2 is applied once and zeroed below, so it acts as a one-frame displacement.
            // Screen position then adds velocity3 on top of the world position.
            item.position += item.velocity2;
            subItem.screenPosition = item.position + item.velocity3;
            item.velocity2 = default;
        }
    }
}
