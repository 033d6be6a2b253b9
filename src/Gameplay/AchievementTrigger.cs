/*
 * Has the same shape as the reset trigger but its own static events, so listeners of one never
 * receive the other's plays or cancels.
 */
using System;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
	public class AchievementTrigger : AViewTrigger
	{
		public static event Action<AchievementsService.Achievement, int> OnPlayEvent;
		public static event Action OnCancelEvent;

		private AchievementsService.Achievement achievement;

		public AchievementTrigger(AchievementsService.Achievement achievement)
		{
			this.achievement = achievement;
		}
		
		/// <summary>
		/// A reset trigger holding the same achievement does not match here, because the type test
		/// comes first.
		/// </summary>
		protected override bool Equals(AViewEffect y) {
			if(!(y is AchievementTrigger)) {
				return false;
			}
			
			var a = y as AchievementTrigger;
			
			return achievement == a.achievement;
		}

		protected override void OnCancel(GameObject root) {
			OnCancelEvent?.Invoke();
		}

		protected override void OnPlay(GameObject root, int skipFrames = 0) {
			OnPlayEvent?.Invoke(achievement, skipFrames);
		}
	}
}
