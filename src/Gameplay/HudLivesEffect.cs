/*
 * Sends a player's lives count and skipFrames to HUD listeners through a static event on play.
 * Cancelling raises its own event with no arguments.
 */
using System;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
	public class HudLivesEffect : AViewEffect
	{
		public static event Action<int, int, int> OnPlayEvent;
		public static event Action OnCancelEvent;

		public int playerNumber;
		public int playerLives;
		
		protected override int FramesToBeReused => 0;

		public HudLivesEffect(int playerNumber, int playerLives) : base(-1)
		{
			this.playerNumber = playerNumber;
			this.playerLives = playerLives;
		}
		
		/// <summary>
		/// Two effects match only when both the player number and the lives count agree, so each
		/// change in lives makes a distinct effect.
		/// </summary>
		protected override bool Equals(AViewEffect y) {
			if(!(y is HudLivesEffect)) {
				return false;
			}

			HudLivesEffect a = y as HudLivesEffect;
			return playerNumber == a.playerNumber && playerLives == a.playerLives;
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
			OnPlayEvent?.Invoke(playerNumber, playerLives, skipFrames);
		}
	}
}
