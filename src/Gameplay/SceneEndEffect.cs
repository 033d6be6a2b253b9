/*
 * Holds a total frame count and passes it, with skipFrames, to listeners through a static event on
 * play. Cancelling raises a separate event.
 */
using System;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
	public class SceneEndEffect : AViewEffect
	{
		public static event Action<int, int> OnPlayEvent;
		public static event Action OnCancelEvent;
		
		private int totalFrames;
		
		protected override int FramesToBeReused => 180;

		public SceneEndEffect(int totalFrames) : base(-1)
		{
			this.totalFrames = totalFrames;
		}
		
		/// <summary>
		/// Equal only to another SceneEndEffect with the same totalFrames.
		/// </summary>
		protected override bool Equals(AViewEffect y) {
			if(!(y is SceneEndEffect)) {
				return false;
			}

			SceneEndEffect a = y as SceneEndEffect;
			return totalFrames == a.totalFrames;
		}

		protected override void OnCancel(GameObject root) {
			OnCancelEvent?.Invoke();
		}

		protected override void OnPlay(GameObject root, int skipFrames = 0) {
			OnPlayEvent?.Invoke(totalFrames, skipFrames);
		}
	}
}
