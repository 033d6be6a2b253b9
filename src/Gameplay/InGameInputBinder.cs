/*
 * Turns device callbacks for one player's buttons into InputEvents and feeds them into the game
 * session, and also to the network when connected. Input arriving before the game runs is
 * accumulated into a pending event. That event is then overlaid by the first event after start, or
 * sent as it is by FlushBufferedInput. Each event is stamped with the cycle's current frame, but
 * never with a frame earlier than the last one used. Direction callbacks are also forwarded to UI
 * navigation, and Back goes only to the UI.
 */
using Sor2NewEra.Menu;
using Sor2NewEra.Netplay;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Sor2NewEra.Gameplay
{
    public class InGameInputBinder : MonoBehaviour, IInputBinder
    {
        [SerializeField]
        int playerId;
        
        /// <summary>
        /// Offline, the serialized id is used. Online, the netplay local player id is used whatever
        /// the serialized value is.
        /// </summary>
        int PlayerId => NetplayBehaviour.Instance.IsConnected == false ? playerId : NetplayBehaviour.Instance.LocalPlayerId;

        GameCycle gameCycle;
        InputEvent inputPriorToInitialization;
        int lastFrame;

        void OnEnable()
        {
            // With the hasNinpoKageBunshin option set, only the binder whose serialized id is 0
            // binds anything.
            if (GameSessionConfiguration.data.hasNinpoKageBunshin && playerId != 0)
            {
                return;
            }

            // Offline, every binder binds itself. Online, only player 0's slot binds this object,
            // and the other slots are bound to null.
            if (NetplayBehaviour.Instance.IsConnected == false || playerId == 0)
            {
                GlobalInput.Instance.Bind(playerId, this);
            }
            else
            {
                GlobalInput.Instance.Bind(playerId, null);
            }
        }

        public void SetGameCycle(GameCycle gameCycle)
        {
            this.gameCycle = gameCycle;
            // lastFrame starts at the cycle's frame so the clamp in AddInput never stamps an event
            // earlier than this.
            lastFrame = gameCycle.CurrentFrame;
        }

        void UpdateBufferedInput(ref InputEvent input)
        {
            // For the first event after the game starts, the pending event is overlaid with this
            // event's non-Unchanged fields and sent in its place, then cleared.
            if (inputPriorToInitialization != null && GameSessionBehavior.Instance.IsGameRunning)
            {
                inputPriorToInitialization.SetIfNotUnchanged(input);
                input = inputPriorToInitialization;
                inputPriorToInitialization = null;
            }
            else if (inputPriorToInitialization == null && GameSessionBehavior.Instance.IsGameRunning == false)
            {
                // While the game is not running, a pending event is created once so AddInput has
                // somewhere to accumulate into.
                inputPriorToInitialization = new InputEvent();
            }
        }

        #region Input Receiver
        public void OnUp(bool pressed, InputControl control)
        {
            AddInput(new InputEvent { up = StateFromContext(pressed) });
            GlobalInput.Instance.OnUIUpPressed(pressed, control);
        }

        public void OnDown(bool pressed, InputControl control)
        {
            AddInput(new InputEvent { down = StateFromContext(pressed) });
            GlobalInput.Instance.OnUIDownPressed(pressed, control);
        }

        public void OnLeft(bool pressed, InputControl control)
        {
            AddInput(new InputEvent { left = StateFromContext(pressed) });
            GlobalInput.Instance.OnUILeftPressed(pressed, control);
        }

        public void OnRight(bool pressed, InputControl control)
        {
            AddInput(new InputEvent { right = StateFromContext(pressed) });
            GlobalInput.Instance.OnUIRightPressed(pressed, control);
        }

        public void OnA(bool pressed, InputControl control)
        {
            AddInput(new InputEvent { a = StateFromContext(pressed) });
        }

        public void OnB(bool pressed, InputControl control)
        {
            AddInput(new InputEvent { b = StateFromContext(pressed) });
        }

        public void OnC(bool pressed, InputControl control)
        {
            AddInput(new InputEvent { c = StateFromContext(pressed) });
        }

        public void OnX(bool pressed, InputControl control)
        {
            AddInput(new InputEvent { x = StateFromContext(pressed) });
        }

        public void OnY(bool pressed, InputControl control)
        {
            AddInput(new InputEvent { y = StateFromContext(pressed) });
        }

        public void OnZ(bool pressed, InputControl control)
        {
            AddInput(new InputEvent { z = StateFromContext(pressed) });
        }

        InputEventState StateFromContext(bool pressed) => pressed ? InputEventState.Pressed : InputEventState.Released;

        void AddInput(InputEvent input)
        {
            // Live input is ignored during recorded-input playback. Null and empty events are
            // dropped here, which also covers FlushBufferedInput with nothing pending.
            if (GameSessionConfiguration.UseRecordedInput || input == null || input.IsEmpty())
            {
                return;
            }

            UpdateBufferedInput(ref input);

            if (GameSessionBehavior.Instance.IsGameRunning == false)
            {
                // Before the game starts, presses accumulate. A later state for the same button
                // overrides the earlier one.
                inputPriorToInitialization.SetIfNotUnchanged(input);
                return;
            }

            int inputFrame = gameCycle.CurrentFrame;
            // Stamps never go backward. If a rollback or SetFrame leaves CurrentFrame at 48 after
            // an event stamped 50, this event is also stamped 50.
            if (inputFrame < lastFrame)
            {
                inputFrame = lastFrame;
            }
            lastFrame = inputFrame;
            
            if (NetplayBehaviour.Instance.IsConnected)
            {
                // Online, the event goes to the network first and is then added locally under the
                // local player id.
                GameSessionBehavior.Instance.Network.OnPlayerInput(inputFrame, input);
            }

            GameSessionBehavior.Instance.AddInput(PlayerId, inputFrame, input);
        }

        public void OnStart(bool pressed, InputControl control)
        {
            var canPressUIStart = false;
            if (GameSessionBehavior.Instance.IsInitialized)
            {
                var gameState = GameSessionBehavior.Instance.GameStateReadonly;
                // Pause is toggled only when this player's sub-item is active with objectMode
                // below 52. The start input itself is added either way.
                gameState.ObserveSubItem(PlayerId, (in GameModel game, in SubItemModel subItem) =>
                {
                    var itemModel = subItem;
                    canPressUIStart = itemModel.IsActive && subItem.objectMode < 52;
                });
            }
            AddInput(new InputEvent { start = StateFromContext(pressed) });
            if (canPressUIStart)
            {
                GameSessionBehavior.Instance?.TogglePause(pressed);
            }
        }

        public void OnBack(bool pressed, InputControl control)
        {
            GlobalInput.Instance.OnUIBackPressed(pressed, control);
        }
        #endregion

        public void FlushBufferedInput()
        {
            // The field is cleared before AddInput so UpdateBufferedInput does not merge the event
            // into itself.
            var input = inputPriorToInitialization;
            inputPriorToInitialization = null;
            AddInput(input);
        }
    }
}
