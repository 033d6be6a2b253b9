/*
 * Base for tile-drawn menus: subclasses supply Options and a text offset, and call OnAwakeSetup in
 * Awake, OnEnableSetup in OnEnable and OnUpdate every frame. Input arrives through the GlobalInput
 * callbacks bound in OnEnableSetup. Up and down move the '>' pointer with wrap-around, left and
 * right step value options, face and start buttons run the selected option's enter action, and
 * back applies the last option. After each handled input, InputReceivedThisFrame drops further
 * input for 0.08 seconds. Touch input maps the touched height to an option and acts on release.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Sor2NewEra.Gameplay
{
    [RequireComponent(typeof(AudioSource))]
    public abstract class RomGenericMenuUIBehaviour : RomUIBehaviour, IUIInputBinder, IInputBinder
    {
        protected abstract MenuOption[] Options { get; }

        protected abstract IntVector2Model OptionsTextOffset { get; }

        /// <summary>
        /// Tile rows between consecutive options; HandleTouchScreen also uses it to map touch
        /// heights back to options.
        /// </summary>
        private int linesScaling;

        public int SelectedOption { get; private set; }

        private AudioSource source;

        private Coroutine inputConsumerRoutine;
        /// <summary>
        /// Debounce flag backed by a coroutine: setting true starts a 0.08 s wait, setting false
        /// cancels it, and it reads true only while the wait runs.
        /// </summary>
        private bool InputReceivedThisFrame
        {
            get => inputConsumerRoutine != null;
            set
            {
                if (!value && inputConsumerRoutine != null)
                {
                    StopCoroutine(inputConsumerRoutine);
                    inputConsumerRoutine = null;
                }
                else if (value && inputConsumerRoutine == null)
                {
                    inputConsumerRoutine = StartCoroutine(ConsumeInputEnumerator());
                }
            }
        }

        private System.Collections.IEnumerator ConsumeInputEnumerator()
        {
            // Real-time wait, so the debounce ends even when Time.timeScale is zero.
            yield return new WaitForSecondsRealtime(0.08f);

            inputConsumerRoutine = null;
        }

        protected void OnAwakeSetup(int linesScaling = 2, float touchVerticalAdjustPercentage = 0.25f)
        {
            this.linesScaling = linesScaling;
            this.touchVerticalAdjustPercentage = touchVerticalAdjustPercentage;
            Setup(transform, in (ContentPacks.Original.hudProvider as RomHudProvider).hudTexture);

            // RequireComponent guarantees this AudioSource exists; PlaySound still skips playback
            // while it is unset.
            source = GetComponent<AudioSource>();
        }

        protected void OnEnableSetup()
        {
            Menu.GlobalInput.Instance.BindUI(this);
            Menu.GlobalInput.Instance.Bind(Menu.GlobalInput.ControlIndexes.Up, this);
            Menu.GlobalInput.Instance.Bind(Menu.GlobalInput.ControlIndexes.Down, this);
            Menu.GlobalInput.Instance.Bind(Menu.GlobalInput.ControlIndexes.Left, this);
            Menu.GlobalInput.Instance.Bind(Menu.GlobalInput.ControlIndexes.Right, this);
            Menu.GlobalInput.IsActive = true;

            FadeCanvasLocator.Canvas.Reset(1f);
            FadeCanvasLocator.Canvas.FadeIn(null, 2f);

            Redraw();
        }

        public void Redraw()
        {
            // Clears the whole tilemap, so anything a subclass drew must be drawn again after this
            // call.
            tilemap.Clear();
            ClearOptionPointer();
            DrawOptions();
            UpdateOptionPointer();
        }

        protected void OnUpdate()
        {
            HandleTouchScreen();
        }

        protected void PlaySound(string soundName = "SE23")
        {
            if (source != null)
            {
                source.PlayOneShot(ContentPacks.Original.GetSound(soundName), GameSessionConfiguration.soundsVolume);
            }
        }

        private void DrawOptions()
        {
            for (var i = 0; i < Options.Length; i++)
            {
                ClearOptionOption(i);
                DrawOptionText(i, 0, Options[i].optionName);
                DrawOptionOption(i);
            }
        }

        private void ClearOptionPointer()
        {
            DrawOptionText(SelectedOption, -2, " ");
        }

        private void UpdateOptionPointer()
        {
            DrawOptionText(SelectedOption, -2, ">");
        }

        protected void DrawOptionText(int index, int offsetX, string text)
        {
            // Rows are flipped so option 0 is highest: with 6 options, offset y 15 and
            // linesScaling 2, option 0 lands on y 25 and option 5 on y 15.
            index = Options.Length - 1 - index;

            DrawText(OptionsTextOffset.x + offsetX, OptionsTextOffset.y + index * linesScaling, text);
        }

        protected void DrawOptionOption(int index)
        {
            var option = Options[index];

            var value = option.GetValue(option.option);

            // A null value means the option has nothing shown beside its name.
            if (value == null)
                return;

            // The value is drawn directly after the name, so names carry trailing spaces to line
            // values up.
            var optionOffset = option.optionName.Length;

            DrawOptionText(index, optionOffset, value);
        }

        /// <summary>
        /// Clears only the width of the current value, so it must run before the value changes or
        /// leftover characters of a longer old value stay on screen.
        /// </summary>
        protected void ClearOptionOption(int index)
        {
            var option = Options[index];

            var value = option.GetValue(option.option);

            if (value == null)
                return;

            var optionOffset = option.optionName.Length;

            index = Options.Length - 1 - index;

            ClearRow(OptionsTextOffset.x + optionOffset, OptionsTextOffset.y + index * linesScaling, value.Length);
        }


        protected void ClearOptionFully(int index)
        {
            var option = Options[index];

            var value = option.GetValue(option.option);

            if (value == null)
                return;

            var optionNameLength = option.optionName.Length;
            index = Options.Length - 1 - index;

            ClearRow(OptionsTextOffset.x, OptionsTextOffset.y + index * linesScaling, optionNameLength + value.Length);
        }

        protected void ResetSelectedOption()
        {
            ClearOptionPointer();
            SelectedOption = 0;
            UpdateOptionPointer();
        }

        public void OnUp(bool pressed, InputControl control)
        {
            if (InputReceivedThisFrame || !pressed) return;

            ClearOptionPointer();

            // Wraps: up from the first option selects the last, and down from the last selects the
            // first.
            if (--SelectedOption < 0)
                SelectedOption = Options.Length - 1;

            OnOptionChanged(SelectedOption);
        }

        public void OnDown(bool pressed, InputControl control)
        {
            if (InputReceivedThisFrame || !pressed) return;

            ClearOptionPointer();

            if (++SelectedOption >= Options.Length)
                SelectedOption = 0;

            OnOptionChanged(SelectedOption);
        }

        public void OnLeft(bool pressed, InputControl control)
        {
            if (InputReceivedThisFrame || !pressed)
                return;

            var option = Options[SelectedOption];

            // Value options step between MinOption and MaxOption with wrap-around. The change
            // callback runs before the new value is drawn, so it can adjust other rows first.
            if (option.MaxOption == 0) // => Other option type (command, submenu, list)
                return;

            ClearOptionOption(SelectedOption);

            if (--option.option < option.MinOption)
                option.option = option.MaxOption;

            option.onOptionChangedAction?.Invoke(option.option, pressed);

            DrawOptionOption(SelectedOption);
            PlaySound();

            InputReceivedThisFrame = true;
        }

        public void OnRight(bool pressed, InputControl control)
        {
            if (InputReceivedThisFrame || !pressed)
                return;

            var option = Options[SelectedOption];

            if (option.MaxOption == 0) // => Other option type (command, submenu, list)
                return;

            ClearOptionOption(SelectedOption);

            if (++option.option > option.MaxOption)
                option.option = option.MinOption;

            option.onOptionChangedAction?.Invoke(option.option, pressed);

            DrawOptionOption(SelectedOption);
            PlaySound();

            InputReceivedThisFrame = true;
        }

        /// <summary>
        /// With no enter action this returns false, which HandleTouchScreen reads as a value
        /// option.
        /// </summary>
        protected virtual bool ApplyOption(int selectedOption, bool pressed)
        {
            var option = Options[selectedOption];

            return option.onOptionEnterAction != null && option.onOptionEnterAction.Invoke(option.option, pressed);
        }

        protected virtual void OnOptionChanged(int optionId, bool playSound = true)
        {
            UpdateOptionPointer();

            if (playSound)
                PlaySound();

            // Starting the debounce here also covers OnUp and OnDown, which do not set it
            // themselves.
            InputReceivedThisFrame = true;
        }

        private bool OnAction(bool pressed, InputControl control)
        {
            if (InputReceivedThisFrame || !pressed)
                return false;

            var result = ApplyOption(SelectedOption, pressed);

            InputReceivedThisFrame = true;

            return result;
        }

        /// <summary>
        /// Disables menu input, fades music over 1 s, and runs onFadeOutAction when the fade-out
        /// with fadeTimeMultiplier 1.75 finishes.
        /// </summary>
        public static void ExitScreen(Action onFadeOutAction = null)
        {
            Menu.GlobalInput.IsActive = false;
            Music.MusicBehaviour.Instance.FadeOut(1.0f);

            FadeCanvasLocator.Canvas.FadeOut(
                onFadeOutAction,
                fadeTimeMultiplier: 1.75f
            );
        }

        public virtual void OnBack(bool pressed, InputControl control)
        {
            if (InputReceivedThisFrame || !pressed)
                return;

            // Moves the selection to the last option and applies its enter action; the pointer is
            // not redrawn here.
            SelectedOption = Options.Length - 1;

            ApplyOption(SelectedOption, pressed);

            InputReceivedThisFrame = true;
        }

        public void OnA(bool pressed, InputControl control) => OnAction(pressed, control);

        public void OnB(bool pressed, InputControl control) => OnAction(pressed, control);

        public void OnC(bool pressed, InputControl control) => OnAction(pressed, control);

        public void OnX(bool pressed, InputControl control) => OnAction(pressed, control);

        public void OnY(bool pressed, InputControl control) => OnAction(pressed, control);

        public void OnZ(bool pressed, InputControl control) => OnAction(pressed, control);

        public void OnStart(bool pressed, InputControl control) => OnAction(pressed, control);

        public void OnSaveStatePressed(bool pressed, InputControl control)
        {

        }

        public void OnLoadStatePressed(bool pressed, InputControl control)
        {
            // Acts only when a save state exists, flagging GameSessionBehavior to load it once
            // GameScene starts.
            if (!GameSessionBehavior.HasSaveState)
                return;

            PlaySound("SE24");

            GameSessionBehavior.ShouldLoadStateOnStartup = true;
            ExitScreen(() => UnityEngine.SceneManagement.SceneManager.LoadScene("GameScene"));
        }

        public void OnTurboPressed(bool pressed, InputControl control)
        {

        }

        public void OnChatPressed(bool pressed, InputControl control)
        {

        }

        private bool touchInPorgress;
        private float touchVerticalAdjustPercentage;
        protected Vector2 lastTouchPosition;

        private void HandleTouchScreen()
        {
            // Without a touchscreen device there is nothing to handle.
            var touchscreen = UnityEngine.InputSystem.Touchscreen.current;
            if (touchscreen == null)
                return;

            var primaryTouch = touchscreen.primaryTouch;

            if (primaryTouch.isInProgress)
            {
                ClearOptionPointer();

                // Screen position converted to world space and scaled by 100, then divided by 8
                // below.
                lastTouchPosition = UnityEngine.Camera.main.ScreenToWorldPoint(primaryTouch.position.ReadValue()) * 100;

                var touchedY = lastTouchPosition.y;
                var original = SelectedOption;

                // Trace with linesScaling 2, adjustment 1.5, offset y 15 and 6 options: y 200
                // gives (int)(25 - 1.5) = 23, 23 / 2 = 11, minus 15 / 2 = 7 gives 4, and 6 - 2 + 1
                // - 4 = 1, so option 1. The clamp puts touches above or below the list on the
                // first or last option.
                SelectedOption = (int)((touchedY / 8) - touchVerticalAdjustPercentage) / linesScaling;
                SelectedOption -= OptionsTextOffset.y / linesScaling;
                SelectedOption = Options.Length - linesScaling + 1 - SelectedOption;
                SelectedOption = Math.Clamp(SelectedOption, 0, Options.Length - 1);

                OnOptionChanged(SelectedOption, playSound: original != SelectedOption);

                touchInPorgress = true;
                // OnOptionChanged has just started the debounce; clearing it leaves the release
                // free to act at once.
                InputReceivedThisFrame = false;
            }
            else if (touchInPorgress)
            {
                // If the selected option is an action (non-slider), execute it.
                // Otherwise, increment the slider value.
                if (!OnAction(pressed: true, control: null))
                {
                    // => The option is a slider, increment it
                    if (Options[SelectedOption].MaxOption > 0)
                    {
                        // OnAction has just started the debounce, so it is cleared for OnRight to
                        // run.
                        InputReceivedThisFrame = false;
                        OnRight(pressed: true, control: null);
                    }
                }

                // Reset so each touch release is handled only once.
                touchInPorgress = false;
                lastTouchPosition = Vector2.zero;
            }
        }
    }
}
