/*
 * An input source whose actions are called by bind index with a pressed flag, and whose controls
 * can be set, named, saved and cleared.
 */
using System;
using UnityEngine.InputSystem;

namespace Sor2NewEra.Menu
{
    public interface IInputEntity
    {
        Action<bool, InputControl>[] Binds { get; set; }
        string ControllerName { get; }
        void ResetBinds();
        /// <summary>
        /// The control is null by default.
        /// </summary>
        void CallBind(int bindIndex, bool pressed, InputControl control = null);
        void Save();
        void Clear();
        void SetControl(int controlIndex, InputControl control);
        string GetControlName(int controlId);
        InputControl GetControl(int controlId);
        void OnUpdate();
    }
}
