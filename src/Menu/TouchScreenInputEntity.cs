/*
 * Turns touchscreen contacts into calls on twelve bind slots. Each OnUpdate maps every active
 * touch to the nearest on-screen button. Button 0 is a direction pad, split into up, down, left
 * and right by the touch's direction from its centre, and any other button i maps to bind i + 3.
 * The result is compared with the previous frame, and binds and button tints are updated only for
 * slots that changed. Saving, clearing and rebinding do nothing for this entity.
 */
using Sor2NewEra.Gameplay;
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;

namespace Sor2NewEra.Menu
{
    public class TouchScreenInputEntity : IInputEntity
    {
        private const int NumControls = 12;
        /// <summary>
        /// Last known state for each bind slot. Slots 0–3 are the directions, as
        /// HaveDirectionsPressed and ApplyPressVisualFeedback assume.
        /// </summary>
        private bool[] pressedLastFrame;
        public Action<bool, InputControl>[] Binds { get; set; }
        /// <summary>
        /// Collapses runs of whitespace in the device name into single spaces; null when no
        /// touchscreen is present.
        /// </summary>
        public string ControllerName => Touchscreen.current?.name == null ? null : Regex.Replace(Touchscreen.current.name, @"\s+", " ");
        private RectTransform cachedRectTransform;
        private Camera cachedCamera;
        /// <summary>
        /// Gap allowed between |x| and |y| of the normalized offset for a diagonal. For example,
        /// (0.8, 0.6) differs by 0.2, so both right and up are pressed, while (0.95, 0.31) differs
        /// by 0.64, so only right is pressed.
        /// </summary>
        private const float DiagonalThreshold = 0.4f;

        public TouchScreenInputEntity()
        {
            pressedLastFrame = new bool[NumControls];
            Binds = new Action<bool, InputControl>[NumControls];
        }

        public void ResetBinds()
        {
            Binds = new Action<bool, InputControl>[Binds.Length];
        }

        public void CallBind(int bindIndex, bool pressed, InputControl control = null)
        {
            // While chat input is open, the change is dropped; the state is still recorded, so the
            // press is not replayed after chat closes.
            if (ChatMonoBehaviour.IsEnterChatOpen)
                return;
            Binds[bindIndex]?.Invoke(pressed, null);
        }

        private (int controlIndex, Vector2 localPositionOffset) GetNearestTouchControlIndex(Vector2 position)
        {
            return GameSessionBehavior.Instance.TouchBehaviour.GetNearestButtonId(position);
        }

        private void ApplyPressVisualFeedback(int controlId, bool pressed)
        {
            // Bind slots 0–3 all tint button 0, which stays tinted while any direction is held.
            // Higher slots map back, for example slot 5 to button 2.
            if (controlId < 4)
            {
                controlId = 0;
                pressed |= HaveDirectionsPressed();
            }
            else
            {
                controlId -= 3;
            }

            GameSessionBehavior.Instance.TouchBehaviour.OnPressed(controlId, pressed);

        }

        private bool HaveDirectionsPressed()
        { 
            for (int i = 0; i < 4; i++)
            {
                if (pressedLastFrame[i])
                    return true;
            }
            return false;
        }

        private RectTransform GetCanvasRect()
        {
            if (cachedRectTransform == null)
            {
                Canvas canvas = GameSessionBehavior.Instance.TouchBehaviour.GetComponentInParent<Canvas>();
                cachedRectTransform = canvas.gameObject.GetComponent<RectTransform>();
                cachedCamera = canvas.worldCamera;
            }
            return cachedRectTransform;
        }

        private bool[] GetCurrentPresses()
        {
            // Rebuilt from scratch each frame, so a slot is pressed only while some touch is on
            // it.
            var pressedThisFrame = new bool[NumControls];
            RectTransform canvasRect = GetCanvasRect();
            foreach (TouchControl touch in Touchscreen.current.touches)
            {
                if (touch.isInProgress)
                {                    
                    var screenPosition = new Vector2(touch.position.x.ReadValue(), touch.position.y.ReadValue());
                    RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, screenPosition, cachedCamera, out screenPosition);
                    // Same top-centre band that the config mode ignores.
                    if ((Mathf.Abs(screenPosition.x) < 90 && screenPosition.y > 90))
                    {
                        continue;
                    }
                    var (controlIndex, localPositionOffset) = GetNearestTouchControlIndex(screenPosition);
                    if (controlIndex == 0)
                    {
                        localPositionOffset.Normalize();
                        var absPositionX = Mathf.Abs(localPositionOffset.x);
                        var absPositionY = Mathf.Abs(localPositionOffset.y);
                        if (Mathf.Abs(absPositionX - absPositionY) < DiagonalThreshold)
                        {
                            int x = localPositionOffset.x > 0 ? (int)ControlIndex.BtnRight : (int)ControlIndex.BtnLeft;
                            int y = localPositionOffset.y > 0 ? (int)ControlIndex.BtnUp : (int)ControlIndex.BtnDown;
                            pressedThisFrame[x] = true;
                            pressedThisFrame[y] = true;
                        }
                        else if (absPositionX > absPositionY)
                        {
                            int x = localPositionOffset.x > 0 ? (int)ControlIndex.BtnRight : (int)ControlIndex.BtnLeft;
                            pressedThisFrame[x] = true;
                        }
                        else
                        {
                            int y = localPositionOffset.y > 0 ? (int)ControlIndex.BtnUp : (int)ControlIndex.BtnDown;
                            pressedThisFrame[y] = true;
                        }
                    }
                    else
                    {
                        // Shifts the button index past the four direction slots, for example
                        // button 1 to bind 4.
                        controlIndex += 3;
                        pressedThisFrame[controlIndex] = true;
                    }
                }
            }
            return pressedThisFrame;
        }

        private void CheckPressStatesChanges()
        {
            bool[] pressedThisFrame = GetCurrentPresses();
            for (int i = 0; i < NumControls; i++)
            {
                bool pressed = pressedThisFrame[i];
                if (pressed != pressedLastFrame[i])
                {
                    CallBind(i, pressed);
                    // Stored before the visual update, so HaveDirectionsPressed sees this frame's
                    // direction state.
                    pressedLastFrame[i] = pressed;
                    ApplyPressVisualFeedback(i, pressed);
                }
            }
        }

        public void Save()
        {
        }

        public void Clear()
        {
        }

        public void SetControl(int controlIndex, InputControl control)
        {
        }

        public string GetControlName(int controlId)
        {
            return ControllerName;
        }

        public InputControl GetControl(int controlId)
        {
            return null;
        }

        public void OnUpdate()
        {
            // Skips the frame when there is no game session or the touch buttons have no parent
            // canvas to convert positions into.
            if (GameSessionBehavior.Instance == null  || GameSessionBehavior.Instance.TouchBehaviour?.GetComponentInParent<Canvas>() == null)
                return;
            CheckPressStatesChanges();
        }
           
    }
}
