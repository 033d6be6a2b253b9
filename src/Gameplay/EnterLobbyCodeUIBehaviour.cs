/*
 * Runs the screen where a player types a private lobby code and region, then joins that lobby and
 * moves to the next scene. OnEnable fills both fields from the last values NetplayBehaviour kept,
 * fades in and routes menu input here, so Start and Back reach the same enter and cancel paths as
 * the buttons. Entering locks all four controls through SetElementsActive and starts a coroutine
 * that waits on JoinPrivateLobby. On failure it unlocks the controls; on success it leaves through
 * ExitScreen into GameScene or SelectScreen.
 */
using System.Collections;
using System.Threading.Tasks;
using Sor2NewEra.Menu;
using Sor2NewEra.Netplay;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Sor2NewEra.Gameplay
{
	public class EnterLobbyCodeUIBehaviour : MonoBehaviour, IUIInputBinder, IInputBinder
	{
		[SerializeField] private TMP_InputField codeInputField;
		[SerializeField] private TMP_InputField regionInputField;
		[SerializeField] private GameObject mainMenuObject;
		[SerializeField] private Button acceptButton;
		[SerializeField] private Button cancelButton;
		
		private void OnEnable()
		{
			string lastLobbyCode = NetplayBehaviour.Instance.LastLobbyCode;
			// A null last code becomes an empty field, so SetElementsActive sees blank text and
			// Accept starts disabled.
			codeInputField.text = lastLobbyCode == null ? "" : lastLobbyCode;
			regionInputField.text = NetplayBehaviour.Instance.LastLobbyRegion;
			
			FadeCanvasLocator.Canvas.FadeIn(null, 2);
			SetElementsActive(true);
			
			// The menu controls and every player's buttons are bound to this screen.
			GlobalInput.Instance.BindUI(this);
			GlobalInput.Instance.Bind(GlobalInput.ControlIndexes.Up, this);
			GlobalInput.Instance.Bind(GlobalInput.ControlIndexes.Down, this);
			GlobalInput.Instance.Bind(GlobalInput.ControlIndexes.Left, this);
			GlobalInput.Instance.Bind(GlobalInput.ControlIndexes.Right, this);
			GlobalInput.IsActive = true;
		}

		public void OnInputChanged(string text)
		{
			// Only the text passed in counts; the region field plays no part in whether Accept is
			// enabled.
			acceptButton.interactable = !string.IsNullOrWhiteSpace(text);
		}
		
		public void OnEnterButton()
		{
			// This also blocks a second press while a join is pending, because
			// SetElementsActive(false) clears interactable on Accept.
			if (!acceptButton.interactable || FadeCanvasLocator.Canvas.IsFading)
			{
				return;
			}

			// The code is upper-cased first, so "ab12" and "AB12" reach JoinPrivateLobby the same
			// way; the region is passed as typed.
			StartCoroutine(WaitForJoinSuccessEnumerator(codeInputField.text.ToUpper(), regionInputField.text));
			SetElementsActive(false);
		}

		public void OnCancelButton()
		{
			// Cancel is disabled while a join is in flight, so Back cannot leave the screen
			// mid-join either.
			if (!cancelButton.interactable)
			{
				return;
			}
			
			// Hiding this screen and showing the main menu happen only inside the callback that
			// ExitScreen runs.
			RomGenericMenuUIBehaviour.ExitScreen(() =>
			{
				gameObject.SetActive(false);
				mainMenuObject.SetActive(true);
			});
		}

		private IEnumerator WaitForJoinSuccessEnumerator(string code, string region)
		{
			yield return null;
			
			// The join runs as a Task, and the next line polls IsCompleted once per frame instead
			// of blocking the main thread.
			Task<bool> task = NetplayBehaviour.Instance.JoinPrivateLobby(code, region);

			yield return new WaitUntil(() => task.IsCompleted);

			// A false result unlocks the controls so the player can edit the kept text and try
			// again.
			if (!task.Result)
			{
				SetElementsActive(true);
				yield break;
			}
			
			yield return null;

			RomGenericMenuUIBehaviour.ExitScreen(() =>
			{
				// The scene is chosen when the exit callback runs: GameScene if the lobby is
				// already in game state, otherwise SelectScreen.
				if (NetplayBehaviour.Instance.IsInGameState)
				{
					SceneManager.LoadScene("GameScene");
				}
				else
				{
					SceneManager.LoadScene("SelectScreen");
				}
			});
		}

		private void SetElementsActive(bool active)
		{
			// Even when active, Accept also needs a non-blank code, the same rule OnInputChanged
			// applies.
			acceptButton.interactable = active && !string.IsNullOrWhiteSpace(codeInputField.text);
			cancelButton.interactable = active;
			codeInputField.interactable = active;
			regionInputField.interactable = active;
		}

		public void OnBack(bool pressed, UnityEngine.InputSystem.InputControl control)
		{
			if (!pressed)
			{
				return;
			}
			
			// Acts on press only and goes through the same interactable check as the Cancel
			// button.
			OnCancelButton();
		}
		
		/// <summary>
		/// Called from OnStart; releases are ignored, so one press enters once.
		/// </summary>
		private void OnAction(bool pressed)
		{
			if (!pressed)
			{
				return;
			}
			
			OnEnterButton();
		}
		
		/// <summary>
		/// This handler and the others with empty bodies swallow their controls on this screen,
		/// including the bound directions; only Back and Start act.
		/// </summary>
		public void OnA(bool pressed, UnityEngine.InputSystem.InputControl control)
		{

		}

		public void OnB(bool pressed, UnityEngine.InputSystem.InputControl control)
		{

		}

		public void OnC(bool pressed, UnityEngine.InputSystem.InputControl control)
		{

		}

		public void OnX(bool pressed, UnityEngine.InputSystem.InputControl control)
		{

		}

		public void OnY(bool pressed, UnityEngine.InputSystem.InputControl control)
		{

		}

		public void OnZ(bool pressed, UnityEngine.InputSystem.InputControl control)
		{

		}

		public void OnStart(bool pressed, UnityEngine.InputSystem.InputControl control)
		{
			OnAction(pressed);
		}

		public void OnSaveStatePressed(bool pressed, UnityEngine.InputSystem.InputControl control)
		{

		}

		public void OnLoadStatePressed(bool pressed, UnityEngine.InputSystem.InputControl control)
		{

		}

		public void OnTurboPressed(bool pressed, UnityEngine.InputSystem.InputControl control)
		{

		}

		public void OnUp(bool pressed, UnityEngine.InputSystem.InputControl control)
		{

		}

		public void OnDown(bool pressed, UnityEngine.InputSystem.InputControl control)
		{

		}

		public void OnLeft(bool pressed, UnityEngine.InputSystem.InputControl control)
		{

		}

		public void OnRight(bool pressed, UnityEngine.InputSystem.InputControl control)
		{

		}

		public void OnChatPressed(bool pressed, UnityEngine.InputSystem.InputControl control)
		{

		}
	}
}
