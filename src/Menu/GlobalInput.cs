/*
 * Keeps four player input slots and one UI slot, each turning presses and releases of its controls
 * into calls on an array of bound callbacks. LoadControls builds the slots: GetConnectedControls
 * collects default control sets from gamepads, then joysticks, then the keyboard, then a
 * touchscreen placeholder, up to four. SortControlsBasedOnPlayerPrefs then moves each set to the
 * player slot saved for its controller name. Each frame, Update polls every entity, and
 * RedirectAllSortOfControlsToUI also sends the current keyboard, gamepad and joystick directions
 * to the UI binds. InputEntity stores remapped control paths in PlayerPrefs under a prefix, and
 * LoadControls must run before any slot is bound or queried.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sor2NewEra.Gameplay;
using Sor2NewEra.Netplay;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.InputSystem.Utilities;

namespace Sor2NewEra.Menu 
{
	public class GlobalInput : MonoBehaviour
	{
		/// <summary>
		/// Indexed by player id and null until LoadControls runs; a slot holds a
		/// TouchScreenInputEntity when its control set is null.
		/// </summary>
		private IInputEntity[] playerInputs = new IInputEntity[4];
		
		private IInputEntity uiInput = null;
		
		/// <summary>
		/// Joysticks whose allControls count is below this are left out of player assignment and
		/// never get a slot.
		/// </summary>
		private const int MinControlsToConsiderJoystick = 9;

		private const string PlayerPrefsUIPrefix = "UI";

		/// <summary>
		/// The four direction slots, in the order Bind lays them out. Being 0 to 3, they also name
		/// the four player slots, so binding all four hands every player's buttons to one screen.
		/// </summary>
		public static class ControlIndexes
		{
			public const int Up = 0;
			public const int Down = 1;
			public const int Left = 2;
			public const int Right = 3;
		}
		
		/// <summary>
		/// Limits reloads from device-change events to one per frame; Update clears it as its last
		/// step.
		/// </summary>
		private bool controlsChangedEventCalledThisFrame = false;

		/// <summary>
		/// Set in Awake, so IsActive and other static users need Awake to have run first.
		/// </summary>
		public static GlobalInput Instance { get; private set; }
		
		public static bool IsActive
		{
			set
			{
				Instance.gameObject.SetActive(value);
			}
			
			get
			{
				return Instance.gameObject.activeSelf;
			}
		}
		
		void Awake()
		{
			Instance = this;
			DontDestroyOnLoad(this);
			
			// Only Added and Removed changes rebuild the controls. When several devices connect in
			// the same frame, the flag lets just the first event reload.
			InputSystem.onDeviceChange += (device, change) => {
				if (controlsChangedEventCalledThisFrame)
					return;
				
				if (change == InputDeviceChange.Added || change == InputDeviceChange.Removed)
				{
					LoadControls();
					controlsChangedEventCalledThisFrame = true;
				}
			};
		}
		
		/// <summary>
		/// Returns the first non-empty set whose first control's device name, with whitespace
		/// collapsed, equals controllerName. With a null name or no match it returns
		/// defaultControls[defaultIndex].
		/// </summary>
		InputControl[] GetMatchingControls(string controllerName, InputControl[][] defaultControls, int defaultIndex)
		{
			if (controllerName != null)
			{
				for (int i = 0; i < defaultControls.Length; i++)
				{
					InputControl[] controls = defaultControls[i];

					if (controls == null || controls.Length == 0)
					{
						continue;
					}

					string deviceName = InputEntity.GetControllerName(controls[0]);

					if (deviceName != null && deviceName.Equals(controllerName))
					{
						return controls;
					}
				}
			}
			
			return defaultControls[defaultIndex];
		}

		public void LoadControls()
		{
			InputControl[][] playersControls = GetPlayersDefaultControls();

			for (int i = 0; i < playerInputs.Length; ++i)
			{
				// Existing binds are carried over onto the new entity, so gameplay and menu
				// listeners survive a device being added or removed; a new slot keeps the entity's
				// own empty binds.
				Action<bool, InputControl>[] current = (playerInputs[i] == null ? null : playerInputs[i].Binds);
				// A null set marks the touchscreen placeholder from GetConnectedControls.
				InputControl[] controls = playersControls[i];
				
				if (controls == null)
				{
					playerInputs[i] = new TouchScreenInputEntity();
				}
				else
				{
					// The constructor loads any remapped controls saved under this set's
					// controller name.
					playerInputs[i] = new InputEntity(null, controls, i);
				}
				
				if (current != null)
				{
					playerInputs[i].Binds = current;
				}
			}

			// On the first call there are no earlier UI binds, so Binds becomes null and CallBind
			// ignores UI input until BindUI runs.
			var currentUIBind = uiInput?.Binds;
			uiInput = new InputEntity(PlayerPrefsUIPrefix, GetUIDefaultControls());
			uiInput.Binds = currentUIBind;
		}

		/// <summary>
		/// Ten UI slots in BindUI order. The six direction, start and back slots stay null, so
		/// those actions come only from RedirectAllSortOfControlsToUI. T, F5, F8 and Space feed
		/// chat, save state, load state and turbo.
		/// </summary>
		InputControl[] GetUIDefaultControls()
		{
			Keyboard keyboard = Keyboard.current;
			if (keyboard != null)
			{
				return new InputControl[] {
					null,
					null,
					null,
					null,
					null,
					null,
					keyboard.tKey,
					keyboard.f5Key,
					keyboard.f8Key,
					keyboard.spaceKey
				};
			}
			
			// Without a keyboard the UI entity still gets ten slots, so Binds and pressedLastFrame
			// keep the length BindUI expects.
			return new InputControl[10];
		}

		/// <summary>
		/// The twelve-slot player layout follows Bind's order: up, down, left, right, A, B, C, X,
		/// Y, Start, Back, Z. The last slot (Z) has no default.
		/// </summary>
		InputControl[] GetPlayerDefaultGamepadControls(Gamepad gamepad)
		{
			return new InputControl[] {
				gamepad.dpad.up,
				gamepad.dpad.down,
				gamepad.dpad.left,
				gamepad.dpad.right,
				gamepad.buttonWest,
				gamepad.buttonNorth,
				gamepad.buttonEast,
				gamepad.leftTrigger,
				gamepad.buttonSouth,
				gamepad.startButton,
				gamepad.selectButton,
				null
			};
		}
		
		InputControl[] GetPlayerDefaultJoystickControls(Joystick joystick)
		{
			var controls = joystick.allControls;
			InputControl up = joystick.stick.up;
			InputControl down = joystick.stick.down;
			InputControl left = joystick.stick.left;
			InputControl right = joystick.stick.right;
			// Each button is the first control whose path contains the text, and it is null when
			// none matches.
			InputControl a = controls.FirstOrDefault(control => control.path.Contains("button4"));
			InputControl b = controls.FirstOrDefault(control => control.path.Contains("button2"));
			InputControl xRight = controls.FirstOrDefault(control => control.path.Contains("button5"));
			InputControl yUp = controls.FirstOrDefault(control => control.path.Contains("button3"));
			InputControl start = controls.FirstOrDefault(control => control.path.Contains("button10"));
			InputControl select = controls.FirstOrDefault(control => control.path.Contains("button9"));

			// The trigger fills in for a missing start or Y button. It is also always used as B.
			if (start == null)
				start = joystick.trigger;

			if (yUp == null)
				yUp = joystick.trigger;
			
			return new InputControl[] {
				up,
				down,
				left,
				right,
				a,
				joystick.trigger,
				b,
				xRight,
				yUp,
				start,
				select,
				null
			};
		}

		InputControl[] GetPlayerDefayltKeyboardControls(Keyboard keyboard)
		{
			return new InputControl[] {
				keyboard.upArrowKey,
				keyboard.downArrowKey,
				keyboard.leftArrowKey,
				keyboard.rightArrowKey,
				keyboard.aKey,
				keyboard.sKey,
				keyboard.dKey,
				keyboard.cKey,
				keyboard.xKey,
				keyboard.enterKey,
				keyboard.escapeKey,
				null
			};
		}

		InputControl[][] GetConnectedControls()
		{
			int connectedControlsCount = 0;
			var outControls = new InputControl[4][];
			
			if (Gamepad.current != null)
			{
				// The current gamepad is added last so that the reverse loop gives it the first
				// free slot. With Gamepad.all = [P, Q, C] and C current, the list is [P, Q, C] and
				// the slots become C, Q, P.
				List<Gamepad> devices = Gamepad.all.Where(device => device.added && device != Gamepad.current).ToList();
				devices.Add(Gamepad.current);

				for (int i = devices.Count - 1; i >= 0 && connectedControlsCount < 4; --i, ++connectedControlsCount)
				{
					outControls[connectedControlsCount] = GetPlayerDefaultGamepadControls(devices[i]);
				}

				// Each device group returns early once four slots are filled, so later groups get
				// nothing.
				if (connectedControlsCount == 4)
				{
					return outControls;
				}
			}

			if (Joystick.current != null)
			{
				// Same ordering as the gamepads, but only joysticks that have enough controls are
				// counted.
				List<Joystick> devices = Joystick.all.Where(device => device.added && device != Joystick.current &&
					device.allControls.Count >= MinControlsToConsiderJoystick).ToList();

				if (Joystick.current.allControls.Count >= MinControlsToConsiderJoystick)
				{
					devices.Add(Joystick.current);
				}

				for (int i = devices.Count - 1; i >= 0 && connectedControlsCount < 4; --i, ++connectedControlsCount)
				{
					outControls[connectedControlsCount] = GetPlayerDefaultJoystickControls(devices[i]);
				}

				if (connectedControlsCount == 4)
				{
					return outControls;
				}
			}

			// The keyboard plays after the pads and joysticks, with its fixed default keys.
			if (Keyboard.current != null)
			{
				outControls[connectedControlsCount++] = GetPlayerDefayltKeyboardControls(Keyboard.current);

				if (connectedControlsCount == 4)
				{
					return outControls;
				}
			}

			if (Touchscreen.current != null)
			{
				// A null entry later becomes a TouchScreenInputEntity in LoadControls.
				outControls[connectedControlsCount++] = null;
			
				if (connectedControlsCount == 4)
				{
					return outControls;
				}
			}

			// Remaining slots get twelve empty controls. Such an entity has no controller name and
			// no controls to poll.
			for (; connectedControlsCount < 4; ++connectedControlsCount)
			{
				outControls[connectedControlsCount] = new InputControl[12];
			}

			return outControls;
		}

		/// <summary>
		/// Each set whose controller name has a saved player id goes to that slot if it is still
		/// free. Other sets, null entries included, are queued in their original order and fill the
		/// empty slots from the left. For example, [padA, padB, kbd, null] with kbd saved as player
		/// 0 gives kbd, padA, padB, null. If two sets claim the same id, the second one is queued.
		/// </summary>
		InputControl[][] SortControlsBasedOnPlayerPrefs(InputControl[][] controls)
		{
			var outOrderedControls = new InputControl[controls.Length][];

			Queue<InputControl[]> remainingControls = new Queue<InputControl[]>(controls.Length);

			for (int i = 0; i < controls.Length; ++i)
			{
				InputControl[] currentControls = controls[i];
				
				if (currentControls == null)
				{
					remainingControls.Enqueue(null);
					continue;
				}

				int playerId = InputEntity.GetPlayerForControlName(InputEntity.GetControllerName(currentControls[0]));

				if (playerId >= 0 && playerId < outOrderedControls.Length && outOrderedControls[playerId] == null)
				{
					outOrderedControls[playerId] = currentControls;
				}
				else
				{
					remainingControls.Enqueue(currentControls);
				}
			}

			for (int i = 0; i < outOrderedControls.Length && remainingControls.Count > 0; ++i)
			{
				if (outOrderedControls[i] == null)
				{
					outOrderedControls[i] = remainingControls.Dequeue();
				}
			}

			return outOrderedControls;
		}

		InputControl[][] GetPlayersDefaultControls()
		{
			var newControls = GetConnectedControls();

			return SortControlsBasedOnPlayerPrefs(newControls);
		}

		/// <summary>
		/// Rebuilds the whole assignment and takes this player's set. A touchscreen slot gets
		/// twelve empty controls instead.
		/// </summary>
		InputControl[] GetDefaultOrEmptyIfTouch(int playerId)
		{
			InputControl[][] newPlayersControls = GetPlayersDefaultControls();

			if (newPlayersControls[playerId] != null)
			{
				return newPlayersControls[playerId];
			}
			
			return new InputControl[12];
		}

		/// <summary>
		/// SetControl also clears the default at that index, so SaveAll will store the new control.
		/// </summary>
		public void SetPlayerControl (int playerId, int controlIndex, InputControl control)
		{
			playerInputs[playerId].SetControl(controlIndex, control);
		}
		
		public void SetUIControl (int controlIndex, InputControl control)
		{
			uiInput.SetControl(controlIndex, control);
		}

		/// <summary>
		/// The array order must match the control layout, because CallBind uses the same index for
		/// the control and the callback. A null binder empties the binds but keeps their count.
		/// </summary>
		public void Bind(int playerId, IInputBinder binder)
		{
			var inputButtonRewind = playerInputs[playerId];

			if (binder == null)
			{
				inputButtonRewind.ResetBinds();
				return;
			}
			
			inputButtonRewind.Binds = new Action<bool, InputControl>[]{ 
				binder.OnUp, 
				binder.OnDown, 
				binder.OnLeft, 
				binder.OnRight, 
				binder.OnA, 
				binder.OnB, 
				binder.OnC,
				binder.OnX,
				binder.OnY,
				binder.OnStart, 
				binder.OnBack,
				binder.OnZ };
		}
		
		public void BindUI(IUIInputBinder binder)
		{
			// The order matches the ten-slot layout of GetUIDefaultControls.
			uiInput.Binds = new Action<bool, InputControl>[]{ 
				binder.OnUp,
				binder.OnDown,
				binder.OnLeft,
				binder.OnRight,
				binder.OnStart, 
				binder.OnBack,
				binder.OnChatPressed,	
				binder.OnSaveStatePressed,
				binder.OnLoadStatePressed,
				binder.OnTurboPressed
			};
		}

		/// <summary>
		/// Only controls that differ from their defaults are written, together with a marker that
		/// records each controller's player id.
		/// </summary>
		public void SaveAll()
		{
			for (int i = playerInputs.Length - 1; i >= 0; --i)
			{
				IInputEntity playerInput = playerInputs[i];
				
				if (playerInput != null)
				{
					playerInput.Save();
				}
			}
			
			uiInput.Save();
		}

		/// <summary>
		/// Slots are set to null before LoadControls, so the new player entities start with empty
		/// binds. The UI entity is not nulled, so its binds carry over.
		/// </summary>
		public void ClearAll ()
		{
			for (int i = 0; i < playerInputs.Length; ++i)
			{
				playerInputs[i].Clear();
				playerInputs[i] = null;
			}
			
			uiInput.Clear();
			
			LoadControls ();
		}

		public string GetPlayerControlName(int playerId, int controlId)
		{
			return playerInputs[playerId].GetControlName(controlId);
		}
		
		public string GetControllerName(int playerId)
		{
			return playerInputs[playerId].ControllerName;
		}
		
		public string GetUIControlName(int controlId)
		{
			return uiInput.GetControlName(controlId);
		}
		
		/// <summary>
		/// Touch use is known only from the entity's runtime type.
		/// </summary>
		public bool IsUsingTouchScreen(int playerId)
		{
			return playerInputs[playerId] is TouchScreenInputEntity;
		}

		public void SetUsingTouchScreen(int playerId, bool useTouchScreen)
		{
			if (IsUsingTouchScreen(playerId) == useTouchScreen)
			{
				return;
			}
			
			// Binds move to the new entity in either direction. When touch is turned off, the slot
			// is rebuilt from a fresh device assignment.
			Action<bool, InputControl>[] current = (playerInputs[playerId] == null ? null : playerInputs[playerId].Binds);
			
			if (useTouchScreen)
			{
				playerInputs[playerId] = new TouchScreenInputEntity();
			}
			else
			{
				playerInputs[playerId] = new InputEntity(null, GetDefaultOrEmptyIfTouch(playerId), playerId);
			}
			
			playerInputs[playerId].Binds = current;
		}
		
		/// <summary>
		/// Returns the lowest slot that uses touch, or -1.
		/// </summary>
		public int GetTouchScreenPlayerId()
		{
			for (int i = 0; i < playerInputs.Length; ++i)
			{
				if (IsUsingTouchScreen(i))
				{
					return i;
				}
			}
			
			return -1;
		}
		
		/// <summary>
		/// Players are polled first, then the UI entity, then the direct UI redirects. The flag is
		/// reset last so that device changes in the next frame can trigger a reload again.
		/// </summary>
		void Update ()
		{
			for (int i = 0; i < playerInputs.Length; ++i)
			{
				playerInputs[i]?.OnUpdate();
			}

			uiInput?.OnUpdate();
			RedirectAllSortOfControlsToUI();

			controlsChangedEventCalledThisFrame = false;
		}

		/// <summary>
		/// Reacts only to edges. If a control is both pressed and released in one frame, only the
		/// press is reported.
		/// </summary>
		void CheckUIControl(ButtonControl control, Action<bool, InputControl> action)
		{
			if (control.wasPressedThisFrame)
			{
				action(true, control);
			}
			else if (control.wasReleasedThisFrame)
			{
				action(false, control);
			}
		}

		/// <summary>
		/// Runs regardless of player remapping, so a key can fire a player bind and a UI bind in
		/// the same frame. The joystick has no back mapping here.
		/// </summary>
		void RedirectAllSortOfControlsToUI ()
		{
			Keyboard keyboard = Keyboard.current;
			
			if (keyboard != null)
			{
				CheckUIControl(keyboard.upArrowKey, OnUIUpPressed);
				CheckUIControl(keyboard.downArrowKey, OnUIDownPressed);
				CheckUIControl(keyboard.leftArrowKey, OnUILeftPressed);
				CheckUIControl(keyboard.rightArrowKey, OnUIRightPressed);
				CheckUIControl(keyboard.enterKey, OnUIStartPressed);
				CheckUIControl(keyboard.escapeKey, OnUIBackPressed);
			}
			
			Gamepad gamepad = Gamepad.current;
			
			if (gamepad != null)
			{
				CheckUIControl(gamepad.dpad.up, OnUIUpPressed);
				CheckUIControl(gamepad.dpad.down, OnUIDownPressed);
				CheckUIControl(gamepad.dpad.left, OnUILeftPressed);
				CheckUIControl(gamepad.dpad.right, OnUIRightPressed);
				CheckUIControl(gamepad.startButton, OnUIStartPressed);
				CheckUIControl(gamepad.selectButton, OnUIBackPressed);
			}
			
			Joystick joystick = Joystick.current;
			
			if (joystick != null)
			{
				CheckUIControl(joystick.stick.up, OnUIUpPressed);
				CheckUIControl(joystick.stick.down, OnUIDownPressed);
				CheckUIControl(joystick.stick.left, OnUILeftPressed);
				CheckUIControl(joystick.stick.right, OnUIRightPressed);
				CheckUIControl(joystick.trigger, OnUIStartPressed);
			}
		}
		
		public void OnUIUpPressed(bool pressed, InputControl control)
		{
			// The physical control is passed on. With a null control, CallBind falls back to the
			// UI entity's own control at that index.
			uiInput?.CallBind((int)UIInputButton.UP, pressed, control);
		}
		
		public void OnUIDownPressed(bool pressed, InputControl control)
		{
			uiInput?.CallBind((int)UIInputButton.DOWN, pressed, control);
		}
		
		public void OnUILeftPressed(bool pressed, InputControl control)
		{
			uiInput?.CallBind((int)UIInputButton.LEFT, pressed, control);
		}
		
		public void OnUIRightPressed(bool pressed, InputControl control)
		{
			uiInput?.CallBind((int)UIInputButton.RIGHT, pressed, control);
		}
		
		public void OnUIStartPressed(bool pressed, InputControl control)
		{
			uiInput?.CallBind((int)UIInputButton.START, pressed, control);
		}
		
		public void OnUIBackPressed(bool pressed, InputControl control)
		{
			uiInput?.CallBind((int)UIInputButton.BACK, pressed, control);
		}
		
		public void OnUISaveStatePressed(bool pressed, InputControl control)
		{
			uiInput?.CallBind((int)UIInputButton.SAVE_STATE, pressed, control);
		}
		
		public void OnUILoadStatePressed(bool pressed, InputControl control)
		{
			uiInput?.CallBind((int)UIInputButton.LOAD_STATE, pressed, control);
		}
		
		public void OnUITurboPressed(bool pressed, InputControl control)
		{
			uiInput?.CallBind((int)UIInputButton.TURBO, pressed, control);
		}

		internal bool IsAReturnControl(ButtonControl control)
		{
			// Matches by reference against the UI back control and each player's back control.
			if (control == uiInput.GetControl((int)UIInputButton.BACK)) 
			{
				return true;
			}
			
			for (int i = 0; i < playerInputs.Length; ++i)
			{
				if (control == playerInputs[i].GetControl((int)PlayerInputButton.BACK)) 
				{
					return true;
				}
			}
			
			return false;
		}
	}
	
	public partial class InputEntity : IInputEntity
	{
		/// <summary>
		/// Stays -1 for the UI entity. Save writes this value as the controller's saved player
		/// slot.
		/// </summary>
		private int playerId = -1;
		
		public Action<bool, InputControl>[] Binds { get; set; }

		/// <summary>
		/// Taken from the first (up) control; it is null when that control is null.
		/// </summary>
		public string ControllerName => GetControllerName(controls[0]);
		
		private string playerPrefsPrefix;
		
		/// <summary>
		/// Uses the explicit prefix (such as "UI") when given, otherwise the controller name.
		/// </summary>
		private string PrefsPrefix => playerPrefsPrefix ?? ControllerName;
		
		/// <summary>
		/// This is the caller's array itself. SetControl nulls its entries so that Save treats
		/// those slots as changed.
		/// </summary>
		private InputControl[] defaultControls;
		
		private InputControl[] controls;

		private int PlayerId
		{
			get {
				// While netplay is connected, the local netplay id replaces the slot's own id.
				return (NetplayBehaviour.Instance.IsConnected ? NetplayBehaviour.Instance.LocalPlayerId : playerId);
			}
		}
		
		/// <summary>
		/// One entry per control. Press edges are found by comparing each frame's state against it.
		/// </summary>
		private bool[] pressedLastFrame;

		public InputEntity(string prefix, InputControl[] defaultControls, int playerId = -1)
		{
			this.playerId = playerId;
			this.defaultControls = defaultControls;
			int numControls = defaultControls.Length;
			this.playerPrefsPrefix = prefix;

			controls = new InputControl[numControls];
			pressedLastFrame = new bool[numControls];
			Binds = new Action<bool, InputControl>[numControls];
			
			// Load must run before UpdatePressedStates, so that buttons already held when the
			// entity is built count as pressed and do not fire a press on the first update.
			Load(defaultControls);
			
			UpdatePressedStates();
		}
		
		internal static string GetControllerName(InputControl control)
		{
			if (control == null || control.device?.name == null)
			{
				return null;
			}
			
			// Collapses each run of whitespace into one space, so "Pad  One\tX" becomes "Pad One
			// X". Save and Load keys then match whatever spacing the device reports.
			return System.Text.RegularExpressions.Regex.Replace(control.device.name, "\\s+", " ");
		}

		public void ResetBinds()
		{
			Binds = new Action<bool, InputControl>[Binds.Length];
		}

		public void CallBind (int bindIndex, bool pressed, InputControl control = null)
		{
			// Input is dropped while chat entry is open.
			if (Binds == null || (control == null && controls == null) || ChatMonoBehaviour.IsEnterChatOpen)
			{
				return;
			}
			
			Binds[bindIndex]?.Invoke(pressed, control != null ? control : controls[bindIndex]);
		}
		
		/// <summary>
		/// Treats holding B and C together as the X button. It detects edges with X's
		/// pressedLastFrame entry and calls the X bind on a change or when
		/// IsPressDifferentThanInGame reports a mismatch. It returns true only when the X bind was
		/// called.
		/// </summary>
		private bool ProcessSpecialCaseOfBAndC()
		{
			var controlB = controls[(int)PlayerInputButton.B];
			var controlC = controls[(int)PlayerInputButton.C];
			var controlX = controls[(int)PlayerInputButton.X];
			
			bool bPressed = controlB != null && (controlB.IsPressed(0) || controlB.IsActuated());
			bool cPressed = controlC != null && (controls[(int)PlayerInputButton.C].IsPressed(0) || controls[(int)PlayerInputButton.C].IsActuated());
			bool bcPressed = bPressed && cPressed; 
			bool changedXState = bcPressed != pressedLastFrame[(int)PlayerInputButton.X];
			
			if (changedXState)
			{
				pressedLastFrame[(int)PlayerInputButton.X] = bcPressed;
			}
			
			if (Binds != null && (changedXState || IsPressDifferentThanInGame((int)PlayerInputButton.X, bcPressed)))
			{
				CallBind((int)PlayerInputButton.X, bcPressed, controlX);
				return true;
			}
			
			return false;
		}

		private void CheckPressStatesChanges()
		{
			bool bHasBeenPressed = false;
			bool bcHasBeenChecked = false;

			for (int i = 0; i < controls.Length; ++i)
			{
				InputControl control = controls[i];

				// Controls whose device has been removed from the input system, or is disabled,
				// are skipped.
				if (control == null || InputSystem.devices.IndexOf((x) => x == control.device) < 0 || !control.device.enabled)
				{
					continue;
				}
				
				if (i == (int) PlayerInputButton.B || i == (int) PlayerInputButton.C)
				{
					// The B+C combination is used only when B or C is the very same control as X.
					if (controls[(int)PlayerInputButton.B] == controls[(int)PlayerInputButton.X] || controls[(int)PlayerInputButton.C] == controls[(int)PlayerInputButton.X])
					{
						bcHasBeenChecked = true;
						
						// Once the combination has fired the X bind, the normal handling of B and
						// of C is skipped for this frame.
						if (bHasBeenPressed == true)
						{
							continue;
						}
						
						bHasBeenPressed = ProcessSpecialCaseOfBAndC();
						
						if (bHasBeenPressed)
						{
							continue;
						}
					}
				}

				// When the combination handled X, the X slot is not polled again, which would
				// report a second edge.
				if (bcHasBeenChecked && i == (int) PlayerInputButton.X)
				{
					continue;
				}

				// An analog control counts as pressed while it is actuated at all, not only past
				// the press threshold.
				bool isPressed = control.IsPressed(0) || control.IsActuated();
				bool stateIsDifferent = isPressed != pressedLastFrame[i];

				if (stateIsDifferent)
				{
					pressedLastFrame[i] = isPressed;
				}

				if (Binds != null && (stateIsDifferent || IsPressDifferentThanInGame(i, isPressed)))
				{
					CallBind(i, isPressed, control);
				}
			}
		}
		
		private void UpdatePressedStates ()
		{
			for(int i = 0; i < controls.Length; ++i)
			{
				var control = controls[i];
				pressedLastFrame[i] = control != null && control.device.enabled && control.IsPressed(0);
			}
		}
		
		public void Save()
		{
			string prefix = PrefsPrefix;
			bool thereAreNonDefaultControls = false;
			
			for (int i = 0; i < controls.Length; ++i)
			{
				if (controls[i] != defaultControls[i])
				{
					string controlPath = controls[i]?.path;
					
					if (controlPath != null)
					{
						// Keys look like "prefix%%index", for example "UI%%6". A slot set to null
						// writes nothing and loads its default again later.
						PlayerPrefs.SetString(GetPrefsSpecificControlIdKey(prefix, i), controlPath);
						thereAreNonDefaultControls = true;
					}
				}
			}
			
			if (thereAreNonDefaultControls)
			{
				// The prefix key marks that custom binds exist. Its value is the player slot that
				// SortControlsBasedOnPlayerPrefs restores.
				PlayerPrefs.SetInt(prefix, playerId);
			}
		}
		
		public static int GetPlayerForControlName(string controlName)
		{
			// Returns -1 when the controller has no saved slot.
			return PlayerPrefs.GetInt(controlName, -1);
		}

		public void Clear()
		{
            string prefix = PrefsPrefix;

            for (int i = 0; i < controls.Length; ++i)
            {
                string prefKey = GetPrefsSpecificControlIdKey(prefix, i);
                Debug.Log("Delete " + prefKey);
                PlayerPrefs.DeleteKey(prefKey);
            }

            Debug.Log("Delete " + prefix);
            PlayerPrefs.DeleteKey(prefix);
		}
		
		public void SetControl (int controlIndex, InputControl control)
		{
			// The pressed state is reset from the new control, so assigning a held button does not
			// fire a press on the next update.
			if (controls[controlIndex] != control)
			{
				defaultControls[controlIndex] = null;
				controls[controlIndex] = control;
				pressedLastFrame[controlIndex] = control != null ? control.IsPressed(0) : false;
			}
		}
		
		public string GetControlName(int controlId)
		{
			return controls[controlId]?.displayName;
		}
		
		public InputControl GetControl(int controlId)
		{
			return controls[controlId];
		}

		string GetPrefsSpecificControlIdKey(string prefix, int index)
		{
			return string.Format("{0}%%{1}", prefix, index);
		}

		void Load (InputControl[] defaultControls)
		{
			// The prefix is worked out from defaultControls because controls is still empty when
			// the constructor calls this.
			string prefix = playerPrefsPrefix ?? (defaultControls != null ? GetControllerName(defaultControls[0]) : null);
			// Saved paths are read only when the prefix marker is present, whatever player id it
			// holds (-1 for the UI). A path that no longer resolves falls back to the default control.
			bool thereAreCustomBinds = PlayerPrefs.HasKey(prefix);
			
			for (int i = 0; i < controls.Length; ++i)
			{
				if (thereAreCustomBinds)
				{
					string controlPath = PlayerPrefs.GetString(GetPrefsSpecificControlIdKey(prefix, i));
					
					if (!string.IsNullOrEmpty(controlPath))
					{
						// If a saved path no longer resolves, FindControl leaves the slot null and
						// the default is used below.
						controls[i] = InputSystem.FindControl(controlPath);
					}
				}
				
				if (controls[i] == null)
				{
					controls[i] = defaultControls[i];
				}
			}
		}

		public void OnUpdate ()
		{
			CheckPressStatesChanges();
		}
	}
}
