/*
 * Receives menu-level button events with one method per control, including chat, save state, load
 * state and turbo. Each call carries a pressed flag and the source control.
 */
using UnityEngine.InputSystem;

namespace Sor2NewEra.Gameplay
{
    public interface IUIInputBinder
    {
        /// <summary>
        /// Equals the ten On methods declared here and has to change with them.
        /// </summary>
        public const int ControlsCount = 10;
        void OnUp(bool pressed, InputControl control);
        void OnDown(bool pressed, InputControl control);
        void OnLeft(bool pressed, InputControl control);
        void OnRight(bool pressed, InputControl control);
        void OnStart(bool pressed, InputControl control);
        void OnBack(bool pressed, InputControl control);
        void OnChatPressed(bool pressed, InputControl control);
        void OnSaveStatePressed(bool pressed, InputControl control);
        void OnLoadStatePressed(bool pressed, InputControl control);
        void OnTurboPressed(bool pressed, InputControl control);
    }
}
