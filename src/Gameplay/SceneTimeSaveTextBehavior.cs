/*
 * When each scene ends, shows how much faster or slower that scene was than the same scene in the
 * reference run, coloured behind, ahead or gold. It listens to SceneEndEffect.OnPlayEvent while
 * enabled and reads its numbers from the session's SpeedrunService. It hides itself when there is
 * no reference mode, no valid game mode or no speedrun.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Sor2NewEra.Gameplay
{
	[RequireComponent(typeof(TMP_Text))]
	public class SceneTimeSaveTextBehavior : MonoBehaviour
	{
		[SerializeField] private Color behindColor = Color.red;
		[SerializeField] private Color aheadColor = Color.green;
		[SerializeField] private Color goldColor = Color.yellow;
		
		private bool isDifferentThanZero;
		
		private TMP_Text text;

		private void OnEnable()
		{
			if (GameSessionConfiguration.speedrunMode == SpeedrunService.SpeedrunReferenceMode.None ||
				!GameSessionConfiguration.IsValidGameModeForPlayOrReplay)
			{
				gameObject.SetActive(false);
				return;
			}

			text = GetComponent<TMP_Text>();
			text.SetText("");

			SceneEndEffect.OnPlayEvent += OnSceneEndTrigger;
		}

		private void OnDisable()
		{
			SceneEndEffect.OnPlayEvent -= OnSceneEndTrigger;
		}

		/// <summary>
		/// The difference comes from the newest split, so it is current only if SpeedrunService's
		/// handler for this same event has already run; event handlers run in subscription order.
		/// </summary>
		private void OnSceneEndTrigger(int a, int _)
		{
			if (GameSessionConfiguration.speedrunMode == SpeedrunService.SpeedrunReferenceMode.None ||
				!GameSessionConfiguration.IsValidGameModeForPlayOrReplay ||
				GameSessionBehavior.Instance?.Speedrun == null)
			{
				gameObject.SetActive(false);
				return;
			}
			
			SpeedrunService speedrun = GameSessionBehavior.Instance.Speedrun;

			int difference = speedrun.GetSceneDifferenceToReferenceTime();
			
			// Latches: once any scene has differed from the reference, later zero differences are
			// still shown.
			isDifferentThanZero |= difference != 0;

			if (!isDifferentThanZero && !GameSessionConfiguration.UseRecordedInput)
			{
				return;
			}

			string timeString = SpeedrunService.GetFullTimeText(Mathf.Abs(difference));
			bool behind = difference > 0;
			// A zero difference is shown with "-".
			text.SetText((behind ? '+' : '-') + timeString);

			if (speedrun.WasGold())
			{
				text.color = goldColor;
			}
			else
			{
				text.color = behind ? behindColor : aheadColor;
			}
		}

		private void Update()
		{
			if (!GameSessionConfiguration.IsValidGameModeForPlayOrReplay ||
				GameSessionBehavior.Instance?.Speedrun == null)
			{
				gameObject.SetActive(false);
				return;
			}
		}
	}
}
