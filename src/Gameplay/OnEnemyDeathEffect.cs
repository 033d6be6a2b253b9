using System;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// The effect only raises events because the
    /// DeathEffect is exected by the GameModel (which is NOT a MonoBehaviour), whereas
    /// the Behaviour itself affects the view (which is by nature a MonoBehaviour).
    /// </summary>
    public class OnEnemyDeathEffect : AViewEffect
    {
        protected override int FramesToBeReused => 3 * 60;

        public static event Action<int, int> OnPlayEvent;
        public static event Action OnCancelEvent;

        public int objectId;

        public OnEnemyDeathEffect(int objectId)
            : base(-1) //Does not refer to any entity.
        {
            this.objectId = objectId;
        }

        protected override bool Equals(AViewEffect y)
        {
            if (!(y is OnEnemyDeathEffect))
                return false;

            var castedEffect = y as OnEnemyDeathEffect;
            // Deaths merge only when they are for the same object within 180 frames.
            return objectId == castedEffect.objectId;
        }

        protected override void OnCancel(GameObject root)
        {
            OnCancelEvent?.Invoke();
        }

        protected override void OnPlay(GameObject root, int skipFrames = 0)
        {
            OnPlayEvent?.Invoke(this.objectId, skipFrames);
        }
    }
}
