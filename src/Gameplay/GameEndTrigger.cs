/*
 * Raises a static event carrying skipFrames on play and a separate event on cancel, and holds no
 * data of its own.
 */
using System;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
	public class GameEndTrigger : AViewTrigger
	{
		public static event Action<int> OnPlayEvent;
		public static event Action OnCancelEvent;
		
		public GameEndTrigger(int totalFrames) {
		
		}
		
		/// <summary>
		/// Any two GameEndTrigger instances count as equal, whatever was passed to their
		/// constructors.
		/// </summary>
		protected override bool Equals(AViewEffect y) {
			if(!(y is GameEndTrigger)) {
				return false;
			}

			return true;
		}

		protected override void OnCancel(GameObject root) {
			OnCancelEvent?.Invoke();
		}

		protected override void OnPlay(GameObject root, int skipFrames = 0) {
			OnPlayEvent?.Invoke(skipFrames);
		}
	}
}
