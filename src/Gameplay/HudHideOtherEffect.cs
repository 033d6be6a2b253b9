/*
 * Sends a player number and skipFrames to HUD listeners through a static event on play, with a
 * separate event on cancel.
 */
using System;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
	public class HudHideOtherEffect : AViewEffect
	{
		public static event Action<int, int> OnPlayEvent;
		public static event Action OnCancelEvent;

		public int playerNumber;
		
		
		protected override int FramesToBeReused => 0;

		public HudHideOtherEffect(int playerNumber) : base(-1)
		{
			this.playerNumber = playerNumber;
		}
		
		
		protected override bool Equals(AViewEffect y) {
			if(!(y is HudHideOtherEffect)) {
				return false;
			}

			HudHideOtherEffect a = y as HudHideOtherEffect;
			return playerNumber == a.playerNumber;
		}

		protected override void OnCancel(GameObject root) {
			OnCancelEvent?.Invoke();
		}

		/// <summary>
		/// When hasNinpoKageBunshin is set, only player 0 gets through; higher player numbers
		/// return before the event fires.
		/// </summary>
		protected override void OnPlay(GameObject root, int skipFrames = 0) {
			if(GameSessionConfiguration.data.hasNinpoKageBunshin && playerNumber > 0) {
				return;
			}
			OnPlayEvent?.Invoke(playerNumber, skipFrames);
		}
	}
}
