/*
 * Raises a static event carrying skipFrames on play and another on cancel, and holds no data of
 * its own.
 */
using System;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
	public class HudGameOverEffect : AViewEffect
	{
		public static event Action<int> OnPlayEvent;
		public static event Action OnCancelEvent;
		
		protected override int FramesToBeReused => 0;

		/// <summary>
		/// Every HudGameOverEffect matches every other one, so equality depends on the type alone.
		/// </summary>
		protected override bool Equals(AViewEffect y) {
			return y is HudGameOverEffect;
		}

		protected override void OnCancel(GameObject root) {
			OnCancelEvent?.Invoke();
		}

		protected override void OnPlay(GameObject root, int skipFrames = 0) {
			OnPlayEvent?.Invoke(skipFrames);
		}

		public HudGameOverEffect() : base(-1)
		{
		}
	}
}
