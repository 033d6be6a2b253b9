/*
 * HealthEffectData bundles a player's health with a second entity's pack, name, health, lives and
 * display flags. HudHealthEffect wraps one such snapshot and sends it to HUD listeners through a
 * static event, skipping players above 0 when hasNinpoKageBunshin is set.
 */
using System;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
	public struct HealthEffectData
	{
		public int playerPack;
		public int playerNumber;
		public int playerEntityType;
		public int playerHealth;

		public int otherPack;
		public int otherObjectId;
		public int otherEntityType;
		public string otherDisplayName;
		public int otherPreviousHealth;
		public int otherHealth;
		public int otherLives;
		public int otherMaximumHealth;
		public bool otherKeepOnHud;
		public int otherPaletteLine;
		
		/// <summary>
		/// Compares the two values passed in rather than the instance it is called on, and leaves
		/// otherPaletteLine out of the comparison.
		/// </summary>
		public bool Equals(HealthEffectData a, HealthEffectData b)
		{
			return a.playerNumber == b.playerNumber && a.playerEntityType == b.playerEntityType && a.playerHealth == b.playerHealth
				&& a.playerPack == b.playerPack && a.otherPack == b.otherPack && a.otherEntityType == b.otherEntityType && a.otherDisplayName == b.otherDisplayName
				&& a.otherHealth == b.otherHealth && a.otherLives == b.otherLives && a.otherPreviousHealth == b.otherPreviousHealth
				&& a.otherMaximumHealth == b.otherMaximumHealth && a.otherKeepOnHud == b.otherKeepOnHud && a.otherObjectId == b.otherObjectId;
		}

		/// <summary>
		/// Sums each field's hash multiplied by a fixed factor. otherDisplayName must be non-null,
		/// or the call throws.
		/// </summary>
		public int GetHashCode(AViewEffect obj) {
			return playerNumber.GetHashCode() + playerEntityType.GetHashCode() * 113 + playerHealth.GetHashCode() * 1201 + playerPack.GetHashCode() * 331201 + otherPack.GetHashCode() * 6043 +
				   otherEntityType.GetHashCode() * 7879 + otherDisplayName.GetHashCode() * 7561 + otherHealth.GetHashCode() * 433 + otherLives.GetHashCode() * 3171433 +
				   otherMaximumHealth.GetHashCode() * 7 + otherKeepOnHud.GetHashCode() * 11 + otherObjectId.GetHashCode() * 3911 + otherPreviousHealth.GetHashCode() * 773191;
		}
	}
	
	public class HudHealthEffect : AViewEffect
	{
		public static event Action<HealthEffectData, int> OnPlayEvent;
		public static event Action OnCancelEvent;
		
		/// <summary>
		/// The struct is held by value, so later changes to the caller's copy do not reach this
		/// effect.
		/// </summary>
		private HealthEffectData data;
		
		protected override int FramesToBeReused => 0;
		

		public HudHealthEffect(HealthEffectData data) : base(-1)
		{
			this.data = data;
		}
		
		protected override bool Equals(AViewEffect y) {
			if(!(y is HudHealthEffect)) {
				return false;
			}
			
			HudHealthEffect a = y as HudHealthEffect;
			// Boxing to object calls the struct's default ValueType.Equals, which compares every
			// field, including otherPaletteLine, instead of the two-argument Equals above.
			return data.Equals((object)a.data);
		}

		protected override void OnCancel(GameObject root) {
			OnCancelEvent?.Invoke();
		}

		protected override void OnPlay(GameObject root, int skipFrames = 0) {
			if(GameSessionConfiguration.data.hasNinpoKageBunshin && data.playerNumber > 0) {
				return;
			}
			OnPlayEvent?.Invoke(data, skipFrames);
		}
	}
}
