/*
 * Shows the full elapsed run time every frame and colours it by whether the clock has passed the
 * reference's time for the next scene end. It hides itself when there is no reference mode or once
 * save states have been used. It uses the invalid colour when the game mode is invalid or no
 * speedrun exists.
 */
using UnityEngine;
using TMPro;

namespace Sor2NewEra.Gameplay
{
	[RequireComponent(typeof(TMP_Text))]
	public class TotalTimeTextBehavior : MonoBehaviour
	{
		[SerializeField] private Color behindColor = Color.red;
		[SerializeField] private Color aheadColor = Color.green;
		[SerializeField] private Color invalidColor = new Color(0.9f, 0.92f, 1.0f);

		TMP_Text text;

		private void OnEnable()
		{
			if (GameSessionConfiguration.speedrunMode == SpeedrunService.SpeedrunReferenceMode.None ||
				GameSessionConfiguration.UsedSaveStates)
			{
				gameObject.SetActive(false);
				return;
			}
			text = GetComponent<TMP_Text>();
		}

		private void Update()
		{
			if (GameSessionConfiguration.speedrunMode == SpeedrunService.SpeedrunReferenceMode.None ||
				GameSessionConfiguration.UsedSaveStates)
			{
				gameObject.SetActive(false);
				return;
			}
			
			var gameSession = GameSessionBehavior.Instance;
			
			if (gameSession == null || !gameSession.IsInitialized || gameSession.IsGamePaused)
			{
				// A paused or uninitialised session keeps the last text and colour.
				return;
			}
			
			SpeedrunService speedrun = GameSessionBehavior.Instance?.Speedrun;
			
			int globalTime = gameSession.GameStateReadonly.globalTimer;
			text.SetText(SpeedrunService.GetFullTimeText(globalTime));
			
			if (!GameSessionConfiguration.IsValidGameModeForPlayOrReplay || speedrun == null)
			{
				text.color = invalidColor;
				return;
			}

			int target = speedrun.GetCurrentTarget();

			// Once the run is past the reference's last split, the colour stays as it was last
			// set.
			if (target == -1)
			{
				return;
			}

			if (globalTime > target)
			{
				text.color = behindColor;
			}
			else
			{
				text.color = aheadColor;
			}
		}
	}
}
