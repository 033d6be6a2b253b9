/*
 * Per-player state: the embedded character plus two input bit sets, remembered hold states, and
 * the timers for spam, hold-B and tap handling.
 */
using System;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    [Serializable]
    public struct PlayerModel
    {
        public bool SpecialAttackReady => specialSpamTimer > 0;
        public bool IsActive => characterModel.IsActive;
        /// <summary>
        /// Alive while active with lives of zero or more, so the last life still counts as alive.
        /// </summary>
        public bool IsAlive => IsActive && characterModel.lives >= 0;
        public int objectIndex => characterModel.itemModel.subItemModel.objectIndex;

        public CharacterModel characterModel;
        public InputButtons independentInputState;
        public InputButtons inputState;
        public HoldInputButtons previousHoldButtons1;
        public HoldInputButtons previousHoldButtons2;
        public int holdBAttackTimer;
        public bool holdBAttackReady;
        public bool isSelectingGameOver;
        public int specialSpamTimer;
        public int attackSpamTimer;
        public int jumpSpamTimer;
        public int extraDelayAfterMove;
        public bool lastTapWasRight;
        public int holdBReleaseTimer;
        
        public void ClearInput(bool keepHeldButtons = false, bool alsoClearIndepedentState = true, InputButtons exceptions = 0)
        {
            // HoldB is captured first and ORed back at the end, so it survives both branches, even
            // a full reset to 0.
            var heldButtons = inputState & InputButtons.HoldB;
            if (keepHeldButtons)
            {
                // Keeps all Hold bits plus exceptions; exceptions are ignored in the full-reset
                // branch.
                inputState.ClearPresses(exceptions);
                if (alsoClearIndepedentState)
                    independentInputState.ClearPresses(exceptions);
            }
            else
            {
                inputState = 0;
                if (alsoClearIndepedentState)
                    independentInputState = 0;
            }
            inputState |= heldButtons;
        }
    }
}
