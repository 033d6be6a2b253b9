/*
 * Scrolls the credits upward after a delay and lets several buttons end them early. Ending fades
 * out, leaves any netplay session and switches to nextObjectToActivate. OnEnable resets the
 * position, starts the scroll, activates global input, binds this object for UI and directions and
 * registers a skip hook. OnDisable removes the skip hook again.
 */
using System.Collections;
using Sor2NewEra.Gameplay;
using Sor2NewEra.Netplay;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Sor2NewEra.Menu;

public class CreditsBehaviour : MonoBehaviour, IUIInputBinder, IInputBinder
{
	[SerializeField]
	private GameObject nextObjectToActivate;

	private float extraSecondsToStartMovement;

	[SerializeField]
	private float targetCreditsPosY;

	private bool inputPressedLastFrame;

	private float velocity = 65f;

	/// <summary>
	/// Float.MinValue marks "not captured yet", so the first enable records the starting height and
	/// later enables restart from it.
	/// </summary>
	private float initialCreditsPosY = float.MinValue;

	private SkippableUI skippable;

	private void OnEnable()
	{
		FadeCanvasLocator.Canvas.FadeIn();
		if (initialCreditsPosY == float.MinValue)
		{
			initialCreditsPosY = base.transform.localPosition.y;
		}
		base.transform.localPosition = new Vector3(0f, initialCreditsPosY);
		StartCoroutine(ScrollCreditsEnumerator());
		GlobalInput.IsActive = true;
		GlobalInput.Instance.BindUI(this);
		GlobalInput.Instance.Bind(GlobalInput.ControlIndexes.Up, this);
		GlobalInput.Instance.Bind(GlobalInput.ControlIndexes.Down, this);
		GlobalInput.Instance.Bind(GlobalInput.ControlIndexes.Left, this);
		GlobalInput.Instance.Bind(GlobalInput.ControlIndexes.Right, this);
		skippable = new SkippableUI(FadeToNextObject);
	}

	private void OnDisable()
	{
		skippable?.Cancel();
		skippable = null;
	}

	private IEnumerator ScrollCreditsEnumerator()
	{
		yield return new WaitForSeconds(1f);
		yield return new WaitForSeconds(extraSecondsToStartMovement);
		float positionY = base.transform.localPosition.y;
		// A target height advances 65 units per second, and the transform eases toward it by a
		// fraction of the gap each frame. For example, at 16 ms per frame the target moves about
		// 1.04 units and the credits close 1.6% of the gap. The target can step past
		// targetCreditsPosY, which lets the eased position cross it and end the loop before the
		// final snap.
		while (base.transform.localPosition.y < targetCreditsPosY)
		{
			yield return null;
			if (positionY < targetCreditsPosY)
			{
				positionY += Time.deltaTime * velocity;
			}
			float y = Mathf.Lerp(base.transform.localPosition.y, positionY, 1f * Time.deltaTime);
			base.transform.localPosition = new Vector2(0f, y);
		}
		base.transform.localPosition = new Vector2(0f, targetCreditsPosY);
	}

	/// <summary>
	/// Global input is turned off first so no further presses arrive during the two-unit fade.
	/// Deactivating the parent then disables this object, whose OnDisable cancels the skip hook.
	/// </summary>
	private void FadeToNextObject()
	{
		GlobalInput.IsActive = false;
		DisconnectFromMultiplayerGame();
		FadeCanvasLocator.Canvas.FadeOut(delegate
		{
			ChatMonoBehaviour.Instance.CloseChat(forceInstantly: true);
			base.transform.parent.gameObject.SetActive(value: false);
			nextObjectToActivate.SetActive(value: true);
		}, 2f);
	}

	private void DisconnectFromMultiplayerGame()
	{
		if (NetplayBehaviour.Instance.IsConnected)
		{
			NetplayBehaviour.Instance.Disconnect();
		}
	}

	private void Update()
	{
		// Cleared each frame, so OnBack triggers at most once per frame even if Start, A, B and C
		// all report presses together.
		inputPressedLastFrame = false;
	}

	public void OnUp(bool pressed, InputControl control)
	{
	}

	public void OnDown(bool pressed, InputControl control)
	{
	}

	public void OnLeft(bool pressed, InputControl control)
	{
	}

	public void OnRight(bool pressed, InputControl control)
	{
	}

	public void OnStart(bool pressed, InputControl control)
	{
		OnBack(pressed, control);
	}

	public void OnBack(bool pressed, InputControl control)
	{
		if (!inputPressedLastFrame && pressed)
		{
			inputPressedLastFrame = true;
			FadeToNextObject();
		}
	}

	public void OnChatPressed(bool pressed, InputControl control)
	{
		ChatMonoBehaviour.Instance?.OpenChatInput();
	}

	public void OnSaveStatePressed(bool pressed, InputControl control)
	{
	}

	public void OnLoadStatePressed(bool pressed, InputControl control)
	{
	}

	public void OnTurboPressed(bool pressed, InputControl control)
	{
	}

	public void OnA(bool pressed, InputControl control)
	{
		OnBack(pressed, control);
	}

	public void OnB(bool pressed, InputControl control)
	{
		OnBack(pressed, control);
	}

	public void OnC(bool pressed, InputControl control)
	{
		OnBack(pressed, control);
	}

	public void OnX(bool pressed, InputControl control)
	{
	}

	public void OnY(bool pressed, InputControl control)
	{
	}

	public void OnZ(bool pressed, InputControl control)
	{
	}
}
