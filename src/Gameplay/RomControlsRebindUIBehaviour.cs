/*
 * Draws a text-based controls menu onto a HUD texture. The user picks one of four player ports, or
 * a fifth page (id 4) of interface bindings, and rebinds each control by pressing a new button.
 * Menu input arrives through the IUIInputBinder and IInputBinder callbacks, which lead into
 * OnAction and the cursor moves. Rebinding runs as two coroutines that open and close an edit
 * state, and OnAnyKey is hooked into InputSystem.onEvent only between them. Two guards keep one
 * press from doing two things: a short real-time debounce window, and lastControl, which blocks
 * the control just used until it is released.
 */
using Sor2NewEra.Menu;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.InputSystem.Utilities;
using UnityEngine.UI;

using InputDevice = UnityEngine.InputSystem.InputDevice;

namespace Sor2NewEra.Gameplay
{
    [RequireComponent(typeof(AudioSource))]
    public class RomControlsRebindUIBehaviour : RomUIBehaviour, IUIInputBinder, IInputBinder
    {
        /// <summary>
        /// Offset added to an interface-page bind row index to get GlobalInput's UI control index:
        /// the first UI bind row (CHAT, selectedControl 0) maps to UI control 6.
        /// </summary>
        private const int FirstUIControlIndex = 6;

        [SerializeField]
        private GameObject mainMenuObject;

        [SerializeField]
        private GameObject touchScreenEditorObject;

        [SerializeField]
        private GameObject touchAdditionalCanvas;

        [SerializeField]
        private Button useTouchButton;

        /// <summary>
        /// Indexed by the player's advanced-controls flag: 0 when off, 1 when on.
        /// </summary>
        private readonly string[] controlsLayouts = { "CLASSIC", "NEW ERA" };

        /// <summary>
        /// Row list for a player port. Entries 0 and 1 are changed with left/right, entries 2 to 12
        /// are bind rows whose index minus FirstControllIndex is the player control index, and the
        /// last entry leaves the menu. The padded label length is also the x where the bound name
        /// is drawn.
        /// </summary>
        private readonly string[] controls =
        {
            "PLAYER   ",
            "LAYOUT   ",
            "UP       ",
            "DOWN     ",
            "LEFT     ",
            "RIGHT    ",
            "SPECIAL  ",
            "ATTACK   ",
            "JUMP     ",
            "BACK ATK ",
            "PICK-UP  ",
            "START    ",
            "BACK     ",
            "DONE"
        };

        /// <summary>
        /// Row list for a player port in touch-screen mode; FirstControllIndex is 1 here, so TOUCH
        /// SCREEN is the single bind row and choosing it opens the touch editor.
        /// </summary>
        private readonly string[] touchControls =
        {
            "PLAYER   ",
            "TOUCH SCREEN   ",
            "DONE"
        };

        /// <summary>
        /// Row list for the interface page (currentPlayerId 4): entry 1 resets every binding
        /// instead of cycling, entries 2 to 5 are bind rows, and the last entry leaves.
        /// </summary>
        private readonly string[] uiControls =
        {
            "USER INTERFACE",
            "RESET ALL CONTROLS",
            "CHAT       ",
            "SAVE STATE ",
            "LOAD STATE ",
            "TURBO      ",
            "DONE",
        };

        /// <summary>
        /// Text origin of the player list; the interface and touch lists have their own origins,
        /// chosen by OptionsTextOffset.
        /// </summary>
        private static readonly IntVector2Model playerOptionsTextOffset = new(10, 1);

        private static readonly IntVector2Model uiOptionsTextOffset = new(10, 9);

        private AudioSource audioSource;

        /// <summary>
        /// True from the moment a bind row shows its prompt until the newly bound control has been
        /// released; while set, every menu callback except OnBack is ignored.
        /// </summary>
        private bool isBindInputMode;

        /// <summary>
        /// 0 to 3 select a player port; 4 selects the interface page. Left/right on row 0 cycle
        /// through all five.
        /// </summary>
        private int currentPlayerId;

        /// <summary>
        /// Control whose press must not count as a menu action; WaitForLastControlToFlushEnumerator
        /// clears it once the control is released.
        /// </summary>
        private InputControl lastControl;

        private Coroutine inputConsumerRoutine;

        /// <summary>
        /// Interface page is checked first, then touch mode, else the player list is used.
        /// </summary>
        private IntVector2Model OptionsTextOffset
        {
            get
            {
                return currentPlayerId == 4
                    ? uiOptionsTextOffset
                    : GlobalInput.Instance.IsUsingTouchScreen(currentPlayerId)
                    ? touchOptionsTextOffset
                    : playerOptionsTextOffset;
            }
        }

        private static readonly IntVector2Model touchOptionsTextOffset = new(6, 15);

        /// <summary>
        /// Index of the first bind row: 2 for the player and interface lists, 1 for the touch list.
        /// Rows below it are settings rather than bindings.
        /// </summary>
        private int FirstControllIndex
        {
            get
            {
                return currentPlayerId == 4 ? 2 : GlobalInput.Instance.IsUsingTouchScreen(currentPlayerId) ? 1 : 2;
            }
        }

        /// <summary>
        /// Despite the name, this is a real-time window of 2/25 s (80 ms), not one frame. Setting
        /// it true starts ConsumeInputEnumerator only if it is not running, so repeated sets do not
        /// extend the window; setting false cancels it at once.
        /// </summary>
        private bool InputReceivedThisFrame
        {
            get
            {
                return inputConsumerRoutine != null;
            }
            set
            {
                if (!value)
                {
                    if (inputConsumerRoutine != null)
                    {
                        StopCoroutine(inputConsumerRoutine);
                        inputConsumerRoutine = null;
                    }
                }
                else if (inputConsumerRoutine == null)
                {
                    inputConsumerRoutine = StartCoroutine(ConsumeInputEnumerator());
                }
            }
        }

        /// <summary>
        /// Uses real time so Time.timeScale does not stretch the window; nulling the field makes
        /// the getter report the window as over.
        /// </summary>
        private IEnumerator ConsumeInputEnumerator()
        {
            yield return new WaitForSecondsRealtime(2f / 25);

            inputConsumerRoutine = null;
        }

        /// <summary>
        /// All index math in this class runs against this array, so its Length changes with the
        /// port and with touch mode.
        /// </summary>
        private string[] MenuOptions
        {
            get
            {
                return currentPlayerId == 4 ? uiControls : GlobalInput.Instance.IsUsingTouchScreen(currentPlayerId) ? touchControls : controls;
            }
        }

        /// <summary>
        /// Bound used to reject selectedControl values: 10 on the interface page, 12 otherwise.
        /// OnAnyKey also uses NumControls - 2 to pick the one row that may take a return control.
        /// </summary>
        private int NumControls
        {
            get
            {
                return currentPlayerId == 4 ? 10 : 12;
            }
        }

        private void Awake()
        {
            // Draws into the HUD texture of the original content pack, whose hud provider must be
            // a RomHudProvider for the cast to succeed.
            Setup(
                transform,
                ((RomHudProvider)ContentPacks.Original.hudProvider).hudTexture);

            audioSource = GetComponent<AudioSource>();
        }

        private void OnDevicesChanged(InputDevice _, InputDeviceChange change)
        {
            // Only devices being added or removed rebuild the menu; every other kind of device
            // change is ignored.
            if (change != InputDeviceChange.Added && change != InputDeviceChange.Removed)
            {
                return;
            }

            Reload();
        }

        /// <summary>
        /// Returns the menu to a neutral state with no debounce, no bind edit and no blocked
        /// control. The selection goes back to row 0 if it was on a bind row, because the row list
        /// can differ after a device or touch-mode change.
        /// </summary>
        private void Reload()
        {
            InputReceivedThisFrame = false;

            isBindInputMode = false;

            lastControl = null;

            FadeCanvasLocator.Canvas.FadeIn();

            if (selectedMenuItem >= FirstControllIndex)
            {
                selectedMenuItem = 0;
            }

            touchInPorgress = false;

            // The extra touch canvas is shown only when a touchscreen exists; both ways out of
            // this menu hide it again.
            if (Touchscreen.current != null)
            {
                touchAdditionalCanvas.SetActive(true);
            }

            Redraw();
        }

        private void OnEnable()
        {
            // Registers as the interface binder and as the binder for all four player ports, so
            // any of them can drive the menu.
            GlobalInput.Instance.BindUI(this);

            GlobalInput.Instance.Bind(0, this);
            GlobalInput.Instance.Bind(1, this);
            GlobalInput.Instance.Bind(2, this);
            GlobalInput.Instance.Bind(3, this);

            GlobalInput.IsActive = true;

            Reload();

            // OnDisable removes this handler together with OnAnyKey, which may still be hooked if
            // the object is disabled during a bind edit.
            InputSystem.onDeviceChange += OnDevicesChanged;
        }

        private void OnDisable()
        {
            InputSystem.onDeviceChange -= OnDevicesChanged;
            InputSystem.onEvent -= OnAnyKey;
        }

        private void UpdateTouchButtonColor()
        {
            // The touch toggle applies only to player ports, so it is hidden on the interface
            // page.
            useTouchButton.gameObject.SetActive(currentPlayerId != 4);

            if (currentPlayerId == 4)
            {
                return;
            }

            var colors = useTouchButton.colors;
            // One colour marks touch mode on, the other off; both the button's normal colour and
            // its Image colour are set.
            colors.normalColor = GlobalInput.Instance.IsUsingTouchScreen(currentPlayerId) ? new Color(0.2287291f, 0.4716981f, 0.2673793f) : new Color(0.3867925f, 0.3867925f, 0.3867925f);
            useTouchButton.colors = colors;
            useTouchButton.GetComponent<Image>().color = colors.normalColor;
        }

        public void OnTouchButtonClicked()
        {
            // Flips touch mode for the current port and gives every other port (0 to 3) the
            // opposite value, then reloads because the row list changes.
            bool on = !GlobalInput.Instance.IsUsingTouchScreen(currentPlayerId);
            GlobalInput.Instance.SetUsingTouchScreen(currentPlayerId, on);

            for (int i = 0; i < 4; i++)
            {
                if (i == currentPlayerId)
                {
                    continue;
                }

                GlobalInput.Instance.SetUsingTouchScreen(i, !on);
            }

            Reload();
        }

        private void Update()
        {
            HandleTouchScreen();
        }

        private void DrawControls(bool includeText = false)
        {
            var controls = MenuOptions;

            var lastOptionIndex = controls.Length - 1;

            // In the classic layout, entries Length-5 and Length-4 (BACK ATK and PICK-UP, entries
            // 9 and 10 of the 14-entry player list) are neither drawn nor selectable; the
            // interface page is never simplified.
            var simplified = currentPlayerId != 4 && !GameSessionConfiguration.UseAdvancedControls(currentPlayerId);

            // Stops before the last entry: DONE has no binding, and DrawOptions draws its label.
            for (var i = FirstControllIndex; i < lastOptionIndex; i++)
            {
                if (simplified && i >= lastOptionIndex - 4 && i <= lastOptionIndex - 3)
                {
                    continue;
                }

                if (includeText)
                {
                    DrawControlText(i, 0, controls[i]);
                }

                DrawControlBind(i);
            }
        }

        private void Redraw()
        {
            // Clears everything, then redraws every row from current state; callers use this after
            // any change to the port, layout or bindings.
            Clear();

            DrawPlayerId();

            DrawControlsLayout();

            DrawOptions();

            DrawControls(includeText: true);

            SetControlPointer();

            UpdateTouchButtonColor();
        }

        private void DrawOptions()
        {
            var controls = MenuOptions;

            // Draws the labels of the two setting rows and of the final entry; DrawControls draws
            // the bind row labels.
            DrawControlText(0, 0, controls[0]);

            DrawControlText(1, 0, controls[1]);

            var lastOptionIndex = controls.Length - 1;
            DrawControlText(lastOptionIndex, 0, controls[lastOptionIndex]);
        }

        public void Setup(Transform root, Texture2D hudTexture)
        {
            Setup(root, in hudTexture, 0f, true);
        }

        private void ClearOptionPointer()
        {
            // The pointer column sits two cells left of the labels.
            DrawControlText(selectedMenuItem, -2, " ");
        }

        private void SetControlPointer()
        {
            DrawControlText(selectedMenuItem, -2, ">");
        }

        private void DrawControlText(int index, int offsetX, string text)
        {
            // Turns a menu entry into a text row counted from the bottom, two cells per entry, so
            // later entries get smaller y. For the player list (14 entries, first bind row 2),
            // entry 0 gives row 12 and y = 1 + 24 = 25, and entry 2 (UP) gives row 10 and y = 21.
            // HandleTouchScreen applies the inverse.
            index = MenuOptions.Length - FirstControllIndex - index;

            DrawText(OptionsTextOffset.x + offsetX, OptionsTextOffset.y + index * 2, text);
        }

        private string GetBindName(int selectedControl)
        {
            string name;
            if (currentPlayerId == 4)
            {
                // Interface bindings come after the first six UI controls in GlobalInput's
                // numbering.
                name = GlobalInput.Instance.GetUIControlName(selectedControl + FirstUIControlIndex);
            }
            else if (GlobalInput.Instance.IsUsingTouchScreen(currentPlayerId))
            {
                name = "PRESS START TO EDIT";
            }
            else
            {
                name = GlobalInput.Instance.GetPlayerControlName(currentPlayerId, selectedControl);
            }

            // An unbound control shows NONE.
            return name ?? "NONE";
        }

        private void DrawControlBind(int menuOptionIndex)
        {
            var selectedControl = menuOptionIndex - FirstControllIndex;

            if (selectedControl < 0 || selectedControl >= NumControls)
            {
                return;
            }

            // The bound name starts right after the label, whose padded length sets the column.
            var x = MenuOptions[menuOptionIndex].Length;

            DrawControlText(menuOptionIndex, x, GetBindName(selectedControl));
        }

        private void ClearControlBind(int index, int numCharacters = 40)
        {
            var controlIndex = index - FirstControllIndex;

            if (controlIndex < 0 || controlIndex >= NumControls)
            {
                return;
            }

            var controls = MenuOptions;

            var x = controls[index].Length;
            index = controls.Length - FirstControllIndex - index;

            // Blanks the cells after the label so a shorter new name leaves no old text behind;
            // the row math repeats DrawControlText's.
            ClearRow(OptionsTextOffset.x + x, OptionsTextOffset.y + index * 2, numCharacters);
        }

        private IEnumerator WaitForLastControlToFlushEnumerator()
        {
            // Waits while the control is still held, so its release is not taken for a new press,
            // then waits three more fixed timesteps before lifting the block. WaitForSeconds
            // follows Time.timeScale, unlike the debounce.
            while (lastControl != null && (lastControl.IsActuated() || lastControl.IsPressed()))
            {
                yield return null;
            }

            yield return new WaitForSeconds(Time.fixedDeltaTime * 3);

            lastControl = null;
        }

        private IEnumerator OpenBindEditEnumerator()
        {
            // A selection outside the bind rows opens nothing and only waits for the pressed
            // control to be released; RESET ALL CONTROLS on the interface page lands here with -1.
            var selectedControl = selectedMenuItem - FirstControllIndex;

            if (selectedControl < 0 || selectedControl >= NumControls)
            {
                yield return WaitForLastControlToFlushEnumerator();
                yield break;
            }

            var controls = MenuOptions;

            var x = controls[selectedMenuItem].Length;

            ClearControlBind(selectedMenuItem);
            DrawControlText(selectedMenuItem, x, "(press new bind)");

            // Set before waiting so menu callbacks are ignored at once. OnAnyKey is hooked only
            // after the control that opened the edit is released, so that press cannot bind
            // itself.
            isBindInputMode = true;

            yield return WaitForLastControlToFlushEnumerator();

            InputSystem.onEvent += OnAnyKey;
        }

        private IEnumerator CloseBindEditEnumerator()
        {
            // Unhooked first, so no later event rebinds the row while the prompt is replaced by
            // the resulting name.
            InputSystem.onEvent -= OnAnyKey;

            ClearControlBind(selectedMenuItem);
            DrawControlBind(selectedMenuItem);

            yield return WaitForLastControlToFlushEnumerator();

            // Cleared only after the new control is released, so the press that made the binding
            // never reaches a menu callback.
            isBindInputMode = false;
        }

        private void DrawPlayerId()
        {
            if (currentPlayerId == 4)
            {
                return;
            }

            // The port number is shown 1-based, followed by the controller name when GlobalInput
            // returns one.
            var x = controls[0].Length;
            var controllerName = GlobalInput.Instance.GetControllerName(currentPlayerId);
            controllerName = controllerName != null ? " - " + controllerName : "";

            DrawControlText(0, x, (currentPlayerId + 1) + controllerName);
        }

        private void DrawControlsLayout()
        {
            if (currentPlayerId == 4)
            {
                return;
            }

            var x = controls[1].Length;

            DrawControlText(1, x, controlsLayouts[GameSessionConfiguration.UseAdvancedControls(currentPlayerId) ? 1 : 0]);
        }

        private void PlaySound(string soundName = "SE23")
        {
            if (audioSource != null)
            {
                // Played at the session's sound volume; nothing plays without an AudioSource.
                audioSource.PlayOneShot(ContentPacks.Original.GetSound(soundName), GameSessionConfiguration.soundsVolume);
            }
        }

        private void ReturnToMainMenu()
        {
            PlaySound("SE24");

            InputReceivedThisFrame = true;

            // Bindings and session settings are both saved before the fade starts.
            GlobalInput.Instance.SaveAll();
            GameSessionConfiguration.SaveToPlayerPrefs();

            GlobalInput.IsActive = false;

            // Objects are swapped only once the fade-out finishes, and the touch canvas is hidden
            // along with this menu.
            FadeCanvasLocator.Canvas.FadeOut(() =>
            {
                mainMenuObject.SetActive(true);
                gameObject.SetActive(false);
                touchAdditionalCanvas.SetActive(false);
            });
        }

        private void ClearAllControls()
        {
            PlaySound("SE24");

            GlobalInput.Instance.ClearAll();

            // Redrawn so every bind row shows GlobalInput's state after the reset.
            Redraw();
        }

        private void DisplayTouchControlsEditor()
        {
            PlaySound("SE24");

            InputReceivedThisFrame = true;

            // Only bindings are saved here, not session settings, before handing over to the touch
            // editor.
            GlobalInput.Instance.SaveAll();

            GlobalInput.IsActive = false;

            FadeCanvasLocator.Canvas.FadeOut(() =>
            {
                touchScreenEditorObject.SetActive(true);
                gameObject.SetActive(false);
                touchAdditionalCanvas.SetActive(false);
            });
        }

        private void OnAnyKey(InputEventPtr eventPtr, InputDevice device)
        {
            var controls = MenuOptions;

            // Acts only while a bind edit is open on a real bind row. Only state and delta-state
            // events are read, since those carry the button values.
            if (!isBindInputMode || selectedMenuItem < FirstControllIndex || selectedMenuItem == controls.Length - 1 || !eventPtr.IsA<StateEvent>() && !eventPtr.IsA<DeltaStateEvent>())
            {
                return;
            }

            // Mouse buttons are never bound.
            if (device.description.deviceClass == "Mouse")
            {
                return;
            }

            var controlsArray = device.allControls;

            // Binds the first button on the device that this event reports as pressed, skipping
            // noisy controls and the synthetic anyKey button. Only one control is bound per event.
            for (var i = 0; i < controlsArray.Count; i++)
            {
                if (controlsArray[i] is not ButtonControl inputControl)
                {
                    continue;
                }

                if (inputControl.noisy || inputControl.path.Contains("anyKey") || !inputControl.ReadValueFromEvent(eventPtr, out float value) || value <= 0)
                {
                    continue;
                }

                var selectedControl = selectedMenuItem - FirstControllIndex;
                // A control GlobalInput treats as a return control clears the binding (null),
                // except on the row at NumControls - 2, which on a player port is entry 12, BACK.
                // The four interface rows have selectedControl 0 to 3, so there a return control
                // always clears.
                if (selectedControl != NumControls - 2 && GlobalInput.Instance.IsAReturnControl(inputControl))
                {
                    inputControl = null;
                }

                if (currentPlayerId == 4)
                {
                    GlobalInput.Instance.SetUIControl(selectedControl + FirstUIControlIndex, inputControl);
                }
                else
                {
                    GlobalInput.Instance.SetPlayerControl(currentPlayerId, selectedControl, inputControl);
                }

                eventPtr.handled = true;

                // lastControl now holds the new binding (or null after a clear), so
                // CloseBindEditEnumerator waits for its release.
                lastControl = inputControl;

                StartCoroutine(CloseBindEditEnumerator());

                // After the first bind row of a list is set, the PLAYER row is redrawn with the
                // current controller name.
                if (selectedControl == 0)
                {
                    ClearControlBind(0, 160);
                    DrawPlayerId();
                }

                break;
            }
        }

        private bool CheckIfShouldIgnoreInput(bool pressed, InputControl control)
        {
            // Input is dropped inside the debounce window, on release, during a bind edit, or when
            // it comes from the still-blocked control. A null control, as sent by touch, skips
            // that last check.
            return InputReceivedThisFrame || !pressed || isBindInputMode || (control != null && control == lastControl);
        }

        public void OnUp(bool pressed, InputControl control)
        {
            if (CheckIfShouldIgnoreInput(pressed, control))
            {
                return;
            }

            MoveToPreviousControl();
            InputReceivedThisFrame = true;
        }

        private void MoveToPreviousControl()
        {
            ClearOptionPointer();

            // Wraps from entry 0 to DONE. In the classic layout, landing on BACK ATK or PICK-UP
            // jumps up to Length-6, which is JUMP on the player list.
            selectedMenuItem--;

            if (selectedMenuItem < 0)
            {
                selectedMenuItem = MenuOptions.Length - 1;
            }

            if (currentPlayerId != 4 && !GameSessionConfiguration.UseAdvancedControls(currentPlayerId))
            {
                if (selectedMenuItem <= MenuOptions.Length - 4 && selectedMenuItem >= MenuOptions.Length - 5)
                {
                    selectedMenuItem = MenuOptions.Length - 6;
                }
            }

            SetControlPointer();
            PlaySound();
        }

        public void OnDown(bool pressed, InputControl control)
        {
            if (CheckIfShouldIgnoreInput(pressed, control))
            {
                return;
            }

            MoveToNextControl();
            InputReceivedThisFrame = true;
        }

        private void MoveToNextControl()
        {
            ClearOptionPointer();

            // Wraps from DONE to entry 0; in the classic layout a hidden row is skipped forward to
            // Length-3, which is START.
            selectedMenuItem++;

            if (selectedMenuItem >= MenuOptions.Length)
            {
                selectedMenuItem = 0;
            }

            if (currentPlayerId != 4 && !GameSessionConfiguration.UseAdvancedControls(currentPlayerId))
            {
                if (selectedMenuItem <= MenuOptions.Length - 4 && selectedMenuItem >= MenuOptions.Length - 5)
                {
                    selectedMenuItem = MenuOptions.Length - 3;
                }
            }

            SetControlPointer();
            PlaySound();
        }

        public void OnLeft(bool pressed, InputControl control)
        {
            // Left and right act only on the setting rows above the bind rows.
            if (CheckIfShouldIgnoreInput(pressed, control) || selectedMenuItem >= FirstControllIndex)
            {
                return;
            }

            PlaySound();

            // Row 0 cycles 0, 1, 2, 3, 4 (interface page) with wrap-around. Row 1 on a player port
            // toggles the layout, so left and right do the same there; on the interface page row 1
            // only redraws.
            if (selectedMenuItem == 0)
            {
                currentPlayerId--;

                if (currentPlayerId < 0)
                {
                    currentPlayerId = 4;
                }
            }
            else if (currentPlayerId != 4 && selectedMenuItem == 1)
            {
                GameSessionConfiguration.playersUseAdvancedControls[currentPlayerId] = !GameSessionConfiguration.playersUseAdvancedControls[currentPlayerId];
            }

            Redraw();
            InputReceivedThisFrame = true;
        }

        public void OnRight(bool pressed, InputControl control)
        {
            if (CheckIfShouldIgnoreInput(pressed, control) || selectedMenuItem >= FirstControllIndex)
            {
                return;
            }

            PlaySound();


            if (selectedMenuItem == 0)
            {
                currentPlayerId++;

                if (currentPlayerId > 4)
                {
                    currentPlayerId = 0;
                }
            }
            else if (currentPlayerId != 4 && selectedMenuItem == 1)
            {
                GameSessionConfiguration.playersUseAdvancedControls[currentPlayerId] = !GameSessionConfiguration.playersUseAdvancedControls[currentPlayerId];
            }

            Redraw();
            InputReceivedThisFrame = true;
        }

        private void OnAction(bool pressed, InputControl control)
        {
            if (CheckIfShouldIgnoreInput(pressed, control))
            {
                return;
            }

            // DONE is checked first because on the player list its index still falls inside
            // FirstControllIndex + NumControls.
            if (selectedMenuItem == MenuOptions.Length - 1)
            {
                ReturnToMainMenu();
                return;
            }

            // On the interface page, row 1 resets all bindings and then falls through.
            // OpenBindEditEnumerator then rejects row 1 (selectedControl -1) and only waits for
            // the press to be released.
            if (selectedMenuItem == 1 && currentPlayerId == 4)
            {
                ClearAllControls();
            }
            else if (selectedMenuItem < FirstControllIndex)
            {
                // Action on PLAYER or LAYOUT works like right. OnRight checks the guards again,
                // and they still pass because the debounce has not started yet.
                OnRight(pressed, control);
                return;
            }

            // Blocks the pressing control until release, so it neither triggers again nor becomes
            // the new binding.
            lastControl = control;

            // On a touch-mode port, the only bind row hands over to the touch editor instead of
            // waiting for a key.
            if (currentPlayerId < 4 && GlobalInput.Instance.IsUsingTouchScreen(currentPlayerId))
            {
                DisplayTouchControlsEditor();
            }
            else
            {
                StartCoroutine(OpenBindEditEnumerator());
            }

            InputReceivedThisFrame = true;
        }

        public void OnBack(bool pressed, InputControl control)
        {
            // Back works only on the setting rows and on DONE; on a bind row it is ignored,
            // including while a bind edit is open there.
            if (!pressed || InputReceivedThisFrame)
            {
                return;
            }

            if (selectedMenuItem >= FirstControllIndex && selectedMenuItem != MenuOptions.Length - 1)
            {
                return;
            }

            ReturnToMainMenu();
        }

        public void OnA(bool pressed, InputControl control)
        {
            OnAction(pressed, control);
        }

        public void OnB(bool pressed, InputControl control)
        {
            OnAction(pressed, control);
        }

        public void OnC(bool pressed, InputControl control)
        {
            OnAction(pressed, control);
        }

        public void OnX(bool pressed, InputControl control)
        {
            OnAction(pressed, control);
        }

        public void OnY(bool pressed, InputControl control)
        {
            OnAction(pressed, control);
        }

        public void OnZ(bool pressed, InputControl control)
        {
            OnAction(pressed, control);
        }

        public void OnStart(bool pressed, InputControl control)
        {
            OnAction(pressed, control);
        }

        /// <summary>
        /// Save state, load state, turbo and chat presses have no effect in this menu.
        /// </summary>
        public void OnSaveStatePressed(bool pressed, InputControl _)
        {
        }

        public void OnLoadStatePressed(bool pressed, InputControl _)
        {
        }

        public void OnTurboPressed(bool pressed, InputControl _)
        {
        }

        public void OnChatPressed(bool pressed, InputControl _)
        {
        }

        private bool touchInPorgress;

        private int selectedMenuItem;

        private void HandleTouchScreen()
        {
            // Touch is polled every frame from Update rather than through the binder callbacks.
            var touchscreen = Touchscreen.current;
            if (touchscreen == null)
            {
                return;
            }

            var touch = touchscreen.primaryTouch;
            if (touch.isInProgress)
            {
                if (!isBindInputMode)
                {
                    var pos2d = new Vector2(touch.position.x.ReadValue(), touch.position.y.ReadValue());
                    pos2d = Camera.main.ScreenToWorldPoint(pos2d) * 100;
                    // Positions are scaled to HUD units (world × 100). For player ports, touches
                    // with x < 55 and y > 190 are ignored and do not move the selection.
                    if (currentPlayerId < 4 && pos2d.x < 55 && pos2d.y > 190)
                    {
                        return;
                    }

                    ClearOptionPointer();

                    // Inverts DrawControlText with 8 units per text row. For the player list, y =
                    // 168 gives (int)(21 + 0.5) / 2 = 10, minus 1 / 2 = 0 in integer division, so
                    // 10, and 14 - 2 - 10 = 2: the UP row, drawn at y = 21.
                    selectedMenuItem = (int)(pos2d.y / 8 + 0.5f) / 2;
                    selectedMenuItem -= OptionsTextOffset.y / 2;

                    selectedMenuItem = MenuOptions.Length - FirstControllIndex - selectedMenuItem;

                    // Touches above or below the list land on entry 0 or on DONE.
                    selectedMenuItem = Mathf.Clamp(selectedMenuItem, 0, MenuOptions.Length - 1);

                    // Redrawn on every frame the finger is down, so the pointer follows it.
                    Redraw();
                }

                touchInPorgress = true;
            }
            else if (touchInPorgress)
            {
                // Lifting the finger activates the row under it; during a bind edit it closes the
                // edit instead.
                if (isBindInputMode)
                {
                    StartCoroutine(CloseBindEditEnumerator());
                }
                else
                {
                    OnAction(true, null);
                }

                touchInPorgress = false;
            }
        }
    }
}
