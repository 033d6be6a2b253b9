/*
 * Sends a player's score and skipFrames to HUD listeners through a static event on play.
 * Cancelling raises a separate event with no arguments.
 */
using System;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
	public class HudScoreEffect : AViewEffect
	{
		public static event Action<int, int, int> OnPlayEvent;
		public static event Action OnCancelEvent;

		public int playerNumber;
		public int playerScore;

		protected override int FramesToBeReused => 0;

		public HudScoreEffect(int playerNumber, int playerScore) : base(-1)
		{
			this.playerNumber = playerNumber;
			this.playerScore  = playerScore;
		}
		
		/// <summary>
		/// Matching needs the same player and the same score, so each new score value is a separate
		/// effect.
		/// </summary>
		protected override bool Equals(AViewEffect y) {
			if(!(y is HudScoreEffect)) {
				return false;
			}

			HudScoreEffect a = y as HudScoreEffect;
			return playerNumber == a.playerNumber && playerScore == a.playerScore;
		}

		protected override void OnCancel(GameObject root) {
			OnCancelEvent?.Invoke();
		}

		/// <summary>
		/// Players above 0 are skipped while hasNinpoKageBunshin is on.
		/// </summary>
		protected override void OnPlay(GameObject root, int skipFrames = 0) {
			if(GameSessionConfiguration.data.hasNinpoKageBunshin && playerNumber > 0) {
				return;
			}
			OnPlayEvent?.Invoke(playerNumber, playerScore, skipFrames);
		}
	}
}
