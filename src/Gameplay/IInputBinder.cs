/*
 * Receives gameplay button events with one method per control. Each call says whether the control
 * was pressed or released, and which device control fired it.
 */
using UnityEngine.InputSystem;

namespace Sor2NewEra.Gameplay
{
    public interface IInputBinder
    {
        /// <summary>
        /// Equals the number of On methods declared here, so it has to change whenever one is added
        /// or removed.
        /// </summary>
        public const int ControlsCount = 12;
        void OnUp(bool pressed, InputControl control);
        void OnDown(bool pressed, InputControl control);
        void OnLeft(bool pressed, InputControl control);
        void OnRight(bool pressed, InputControl control);
        void OnA(bool pressed, InputControl control);
        void OnB(bool pressed, InputControl control);
        void OnC(bool pressed, InputControl control);
        void OnX(bool pressed, InputControl control);
        void OnY(bool pressed, InputControl control);
        void OnStart(bool pressed, InputControl control);
        void OnBack(bool pressed, InputControl control);
        void OnZ(bool pressed, InputControl control);
    }
}
