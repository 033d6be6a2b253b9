/*
 * Keeps the effects that have already fired, so that when an equal effect comes again for a
 * re-simulated frame, the earlier one is reused instead of played twice. The caller prunes old
 * entries with DiscardOldestEffects and runs the mark pass and then the confirm pass for
 * cancellation over every stored effect.
 */
using System.Collections.Generic;

namespace Sor2NewEra.Gameplay
{
	public class ViewEffectsBuffer
	{
		private List<AViewEffect> reusableEffects;

		public ViewEffectsBuffer()
		{
			reusableEffects = new List<AViewEffect>(20);
		}
		
		internal void DiscardOldestEffects(int oldestFrame)
		{
			// Filtering into a fresh list keeps the original order. With oldestFrame 100, an
			// effect fired at frame 99 is dropped and one fired at frame 100 is kept.
			List<AViewEffect> newList = new List<AViewEffect>(reusableEffects.Count);
			for(int i = 0; i < reusableEffects.Count; i++)
			{
				var effect = reusableEffects[i];
				if(effect.FiredFrame >= oldestFrame)
					newList.Add(effect);
			}
			reusableEffects = newList;
		}

		private bool TryReusingEffect(int frameId, AViewEffect newEffect) {
			for(int i = 0; i < reusableEffects.Count; i++)
			{
				var effect = reusableEffects[i];
				// The first stored match is reused, and the new instance is dropped without being
				// stored or played.
				if(newEffect.IsEqualTo(effect))
				{
					effect.Reuse();
					return true;
				}
			}

			return false;
		}

		private void AddEffectOnBuffer(AViewEffect effect) {
			reusableEffects.Add(effect);
		}

		/// <summary>
		/// Fires an effect produced while simulating frameId, when presentFrameId is the frame on
		/// screen. An equal effect already fired (before a rollback) is reused instead of played
		/// again.
		/// </summary>
		internal void Schedule(int frameId, int presentFrameId, AViewEffect effect) {
			effect.FiredFrame = frameId;
			if(TryReusingEffect(frameId, effect)) {
				return;
			}
			AddEffectOnBuffer(effect);
			effect.SchedulePlay(presentFrameId, frameId);
		}
		
		internal void MarkNextEffectsForCancelation(int lowestFrameId) {
			for(int i = 0; i < reusableEffects.Count; i++) {
				reusableEffects[i].CheckCancelation(lowestFrameId);
			}
		}

		internal void ConfirmCancelations() {
			for(int i = 0; i < reusableEffects.Count; i++) {
				reusableEffects[i].ConfirmCancelation();
			}
		}
	}
}
