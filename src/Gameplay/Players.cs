/*
 * Holds exactly four player models and walks them by reference, so callbacks change the structs
 * stored inside the GameModel. The Iterate overloads chain calls with &&, so an iterator returning
 * false stops the walk and the overload returns false. Inactive players count as passed unless
 * includeInactive is set. ActOn and Observe reach one player by index 0 to 3 and log an error for
 * any other index. The Observe overloads without an index visit all four players.
 */
using System;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    [Serializable]
    public struct Players
    {
        public PlayerModel player1;
        public PlayerModel player2;
        public PlayerModel player3;
        public PlayerModel player4;

        /// <summary>
        /// The count is fixed and matches the four fields. GameCycle sizes its InputBuffer with it.
        /// </summary>
        public static int Count => 4;

        public delegate bool PlayersIterator(ref GameModel gameModel, ref PlayerModel player);
        /// <summary>
        /// Order is player1 to player4. After the first false, the remaining players are not
        /// visited.
        /// </summary>
        public bool Iterate(ref GameModel gameModel, PlayersIterator iterator, bool includeInactive = false)
        {
            return
                IteratePlayer(iterator, ref gameModel, ref player1, includeInactive) &&
                IteratePlayer(iterator, ref gameModel, ref player2, includeInactive) &&
                IteratePlayer(iterator, ref gameModel, ref player3, includeInactive) &&
                IteratePlayer(iterator, ref gameModel, ref player4, includeInactive);
        }

        /// <summary>
        /// The given character is passed alongside each player's character model, so one character
        /// can be checked against every player.
        /// </summary>
        public bool Iterate(ref GameModel gameModel, ref CharacterModel character, GameModel.CharacterToCharactersIterator iterator, bool includeInactive = false)
        {
            return
                IterateCharacterToCharacter(iterator, ref gameModel, ref character, ref player1, includeInactive) &&
                IterateCharacterToCharacter(iterator, ref gameModel, ref character, ref player2, includeInactive) &&
                IterateCharacterToCharacter(iterator, ref gameModel, ref character, ref player3, includeInactive) &&
                IterateCharacterToCharacter(iterator, ref gameModel, ref character, ref player4, includeInactive);
        }

        /// <summary>
        /// Whether inactive items are skipped is decided by Items.IterateItem, not by the player's
        /// IsActive.
        /// </summary>
        public bool Iterate(ref GameModel gameModel, Items.ItemsIterator iterator, bool includeInactive = false)
        {
            return
                Items.IterateItem(iterator, ref gameModel, ref player1.characterModel.itemModel, includeInactive) &&
                Items.IterateItem(iterator, ref gameModel, ref player2.characterModel.itemModel, includeInactive) &&
                Items.IterateItem(iterator, ref gameModel, ref player3.characterModel.itemModel, includeInactive) &&
                Items.IterateItem(iterator, ref gameModel, ref player4.characterModel.itemModel, includeInactive);
        }

        public delegate void ActionOnPlayer(ref GameModel gameModel, ref PlayerModel player);

        /// <summary>
        /// The player is passed by ref, so the action's changes land in this struct. An
        /// out-of-range index only logs.
        /// </summary>
        public void ActOn(int playerIndex, ref GameModel gameModel, ActionOnPlayer action)
        {
            switch (playerIndex)
            {
                case 0:
                    action(ref gameModel, ref player1);
                    break;
                case 1:
                    action(ref gameModel, ref player2);
                    break;
                case 2:
                    action(ref gameModel, ref player3);
                    break;
                case 3:
                    action(ref gameModel, ref player4);
                    break;
                default:
                    Debug.LogError($"Player index out of range {playerIndex}");
                    break;
            }
        }

        public delegate void ObservationOnPlayer(in GameModel gameModel, in PlayerModel player);

        /// <summary>
        /// A read-only counterpart of ActOn with the same index mapping and the same error on any
        /// other index.
        /// </summary>
        public void Observe(int playerIndex, in GameModel gameModel, ObservationOnPlayer observer)
        {
            switch (playerIndex)
            {
                case 0:
                    observer.Invoke(in gameModel, in player1);
                    break;
                case 1:
                    observer.Invoke(in gameModel, in player2);
                    break;
                case 2:
                    observer.Invoke(in gameModel, in player3);
                    break;
                case 3:
                    observer.Invoke(in gameModel, in player4);
                    break;
                default:
                    Debug.LogError($"Player index out of range {playerIndex}");
                    break;
            }
        }

        bool IteratePlayer(PlayersIterator iterator, ref GameModel gameModel, ref PlayerModel player, bool includeInactive)
        {
            // A skipped player returns true so the && chain continues to the next player.
            if (includeInactive == false && player.IsActive == false)
            {
                return true;
            }

            return iterator(ref gameModel, ref player);
        }

        bool IterateCharacterToCharacter(GameModel.CharacterToCharactersIterator iterator, ref GameModel gameModel, ref CharacterModel character, ref PlayerModel player, bool includeInactive)
        {
            if (includeInactive == false && player.IsActive == false)
            {
                return true;
            }

            // Only the player's character model is handed over, not the whole PlayerModel.
            return iterator(ref gameModel, ref character, ref player.characterModel);
        }

        /// <summary>
        /// Unlike Iterate, this visits all four item models whatever their active state and cannot
        /// stop early.
        /// </summary>
        public void Observe(in GameModel gameModel, Items.ObservationOnItem observer)
        {
            observer.Invoke(in gameModel, in player1.characterModel.itemModel);
            observer.Invoke(in gameModel, in player2.characterModel.itemModel);
            observer.Invoke(in gameModel, in player3.characterModel.itemModel);
            observer.Invoke(in gameModel, in player4.characterModel.itemModel);
        }

        public void Observe(in GameModel gameModel, ObservationOnPlayer observer)
        {
            // All four players are observed in order, whatever their active state.
            observer.Invoke(in gameModel, in player1);
            observer.Invoke(in gameModel, in player2);
            observer.Invoke(in gameModel, in player3);
            observer.Invoke(in gameModel, in player4);
        }
    }
}
