/*
 * Shows how far the running clock is from the reference's cumulative time for the next scene end,
 * as a short signed time coloured behind or ahead. Update refreshes it every frame from the game
 * timer. When a scene ends, the label is set from that scene's end time and then blinks, and
 * Update leaves it alone while it blinks. It hides itself without a reference mode, a valid game
 * mode, a speedrun or a remaining target.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace Sor2NewEra.Gameplay
{
	[RequireComponent(typeof(TMP_Text))]
	public class TotalTimeSaveTextBehavior : MonoBehaviour
	{
		[SerializeField] private Color behindColor = Color.red;
		[SerializeField] private Color aheadColor = Color.green;

		private TMP_Text text;
		private Coroutine timeSetCoroutine;

		private void OnEnable()
		{
			if (GameSessionConfiguration.speedrunMode == SpeedrunService.SpeedrunReferenceMode.None ||
				!GameSessionConfiguration.IsValidGameModeForPlayOrReplay)
			{
				gameObject.SetActive(false);
				return;
			}

			text = GetComponent<TMP_Text>();

			SceneEndEffect.OnPlayEvent += OnSceneEndTrigger;
		}

		private void OnDisable()
		{
			SceneEndEffect.OnPlayEvent -= OnSceneEndTrigger;
			// Deactivation stops the object's coroutines, so the handle must be cleared here;
			// otherwise Update would skip forever after the object is re-enabled.
			timeSetCoroutine = null;
		}

		private void OnSceneEndTrigger(int globalTime, int a)
		{
			if (!UpdateLabel(globalTime))
			{
				return;
			}

			// A new scene end restarts the blink instead of running two at once.
			if (timeSetCoroutine != null)
			{
				StopCoroutine(timeSetCoroutine);
			}

			timeSetCoroutine = StartCoroutine(TimeSetEnumerator());
		}

		private IEnumerator TimeSetEnumerator()
		{
			Color originalColor = text.color;
			Color newColor = originalColor + new Color(0.5f, 0.5f, 0.5f);

			// Runs seven cycles of 24 then 8 fixed steps. After the first wait, the label spends
			// 24 steps brightened and 8 in its own colour, and it ends brightened until Update
			// redraws it.
			for (int i = 0; i < 7; i++)
			{
				yield return new WaitForSeconds(24 * Time.fixedDeltaTime);
				text.color = originalColor;
				yield return new WaitForSeconds(8 * Time.fixedDeltaTime);
				text.color = newColor;
			}

			timeSetCoroutine = null;
		}

		private bool UpdateLabel(int globalTime = -1)
		{
			var gameSession = GameSessionBehavior.Instance;

			if (gameSession == null || !gameSession.IsInitialized || gameSession.IsGamePaused)
			{
				// Returning true while the session is missing or paused still lets a scene end
				// start the blink, but the text is not changed.
				return true;
			}

			SpeedrunService speedrun = GameSessionBehavior.Instance?.Speedrun;

			if (speedrun == null)
			{
				gameObject.SetActive(false);
				return false;
			}

			if (globalTime < 0)
			{
				globalTime = gameSession.GameStateReadonly.globalTimer;
			}

			int target = speedrun.GetCurrentTarget();

			if (target < 0)
			{
				gameObject.SetActive(false);
				return false;
			}

			// With a target of 3000 and a time of 3120, the label shows "+" and the short text for
			// 120 frames, in the behind colour.
			string timeString = SpeedrunService.GetShortTimeText(Mathf.Abs(target - globalTime));
			bool behind = globalTime > target;
			text.SetText((behind ? '+' : '-') + timeString);

			text.color = behind ? behindColor : aheadColor;

			return true;
		}

		private void Update()
		{
			if (timeSetCoroutine != null)
			{
				return;
			}
			
			if (GameSessionConfiguration.speedrunMode == SpeedrunService.SpeedrunReferenceMode.None ||
				!GameSessionConfiguration.IsValidGameModeForPlayOrReplay ||
				GameSessionBehavior.Instance?.Speedrun == null)
			{
				gameObject.SetActive(false);
				return;
			}
			
			UpdateLabel();
		}
	}
}
