using System;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.LowLevel;

namespace Sor2NewEra.Menu
{
    /// <summary>
    /// Calls onSkip once, on the first press of any button of any device (the same test the loading
    /// screen uses to go on). Cancel stops listening, so a screen that was left is never skipped.
    /// </summary>
    public class SkippableUI
    {
        private readonly Action onSkip;

        public SkippableUI(Action onSkip)
        {
            this.onSkip = onSkip;
            InputSystem.onEvent += OnAnyKey;
        }

        public void Cancel()
        {
            InputSystem.onEvent -= OnAnyKey;
        }

        private void OnAnyKey(InputEventPtr eventPtr, InputDevice device)
        {
            // Keys typed into the chat line skip nothing.
            if (ChatMonoBehaviour.IsEnterChatOpen || !eventPtr.IsA<StateEvent>() && !eventPtr.IsA<DeltaStateEvent>())
                return;
            var controls = device.allControls;
            var buttonPressPoint = InputSystem.settings.defaultButtonPressPoint;
            for (var i = 0; i < controls.Count; ++i)
            {
                var control = controls[i] as ButtonControl;
                if (control == null || control.synthetic || control.noisy)
                    continue;

                if (control.ReadValueFromEvent(eventPtr, out var magnitude) && magnitude >= buttonPressPoint)
                {
                    // Stops listening first, so onSkip runs only once.
                    Cancel();
                    onSkip();
                    return;
                }
            }
        }
    }
}
