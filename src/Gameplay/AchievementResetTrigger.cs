/*
 * Holds one achievement and raises static events when it is played or cancelled, so every
 * subscriber hears every instance. OnPlay passes the achievement and skipFrames; OnCancel passes
 * nothing.
 */
using System;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
	public class AchievementResetTrigger : AViewTrigger
	{
		public static event Action<AchievementsService.Achievement, int> OnPlayEvent;
		public static event Action OnCancelEvent;

		private AchievementsService.Achievement achievement;

		public AchievementResetTrigger(AchievementsService.Achievement achievement)
		{
			this.achievement = achievement;
		}
		
		/// <summary>
		/// Two triggers match only if both are reset triggers whose achievements compare equal with
		/// ==.
		/// </summary>
		protected override bool Equals(AViewEffect y) {
			if(!(y is AchievementResetTrigger)) {
				return false;
			}
			
			var a = y as AchievementResetTrigger;
			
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
