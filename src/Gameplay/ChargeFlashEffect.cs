/*
 * Effect that asks the referenced entity's view to show its charge flash when played, with a
 * 30-frame matching window; any two ChargeFlashEffects are equal, and IsEqualTo checks the entity.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Applies the charge flash on the view of the referenced entity.
    /// </summary>
    public class ChargeFlashEffect : AViewEffect
    {
        protected override int FramesToBeReused => 30;

        public ChargeFlashEffect(int referenceEntityId) : base(referenceEntityId)
        {
        }

        protected override bool Equals(AViewEffect y)
        {
            return y is ChargeFlashEffect;
        }

        protected override void OnCancel(GameObject root)
        {
        }

        protected override void OnPlay(GameObject root, int skipFrames = 0)
        {
            var view = GameSessionBehavior.Instance?.GetView(referenceEntityId);
            // OnCancel is empty, so when the view is gone nothing happens.
            if (view == null)
            {
                OnCancel(null);
                return;
            }

            view.ApplyChargeEffect();
        }
    }
}
