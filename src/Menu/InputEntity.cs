using Sor2NewEra.Gameplay;

namespace Sor2NewEra.Menu
{
    public partial class InputEntity
    {
        /// <summary>
        /// Compares a control's device state with the held state the running game keeps for this
        /// entity's player, so a press or release the game missed is sent again. Slots the game
        /// does not keep (X, Y, Back, Z) read as not pressed there. The UI entity, which has no
        /// player, and any entity while no game runs never differ.
        /// </summary>
        private bool IsPressDifferentThanInGame(int controlIndex, bool isPressed)
        {
            GameSessionBehavior session = GameSessionBehavior.Instance;

            if (playerId < 0 || session == null || !session.IsGameRunning)
            {
                return false;
            }

            bool isPressedInGame = isPressed;
            session.GameStateReadonly.players.Observe(PlayerId, session.GameStateReadonly, (in GameModel game, in PlayerModel player) =>
            {
                isPressedInGame = InputButtonsExtensions.IsPressed(player.inputState, controlIndex);
            });

            return isPressedInGame != isPressed;
        }
    }
}
