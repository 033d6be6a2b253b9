using UnityEngine;

namespace Sor2NewEra.Gameplay
{
	
	public class HitEffect : SpriteEffect
	{
		private const int SmallHitId = 82;
		private const int BigHitId   = 83;
		
		public enum EffectType {
			small,
			big
		}
		
		/// <summary>
		/// Picks sprite entity 82 or 83 from the original pack, drawn in front, placed once
		/// relative to the reference entity and flipped.
		/// </summary>
		public HitEffect(EffectType type, int referenceEntityId, Vector2 offset)
		   :base(ContentPacks.OriginalPackHash, type == EffectType.small ? SmallHitId : BigHitId, referenceEntityId, offset, DefaultInFrontZOrder, PositioningStrategy.SetOnce, animationId: 0, flip: true, paletteLine: 0)
		{
		}
	}
}
