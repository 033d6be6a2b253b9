/*
 * Sends a timer value and skipFrames to listeners through a static event on play. Unlike the
 * player HUD effects, it has no player check.
 */
using System;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
	public class HudTimerEffect : AViewEffect
	{
		public static event Action<int, int> OnPlayEvent;
		public static event Action OnCancelEvent;

		public int timerValue;

		/// <summary>
		/// Returns 30, where the other HUD effects in these files return 0.
		/// </summary>
		protected override int FramesToBeReused => 30;

		public HudTimerEffect(int timerValue) : base(-1)
		{
			this.timerValue = timerValue;
		}
		
		protected override bool Equals(AViewEffect y) {
			if(!(y is HudTimerEffect)) {
				return false;
			}

			HudTimerEffect a = y as HudTimerEffect;
			return timerValue == a.timerValue;
		}

		protected override void OnCancel(GameObject root) {
			OnCancelEvent?.Invoke();
		}

		protected override void OnPlay(GameObject root, int skipFrames = 0) {
			OnPlayEvent?.Invoke(timerValue, skipFrames);
		}
	}
}
