/*
 * Screen quake split into an effect and a view component linked by static events. QuakeEffect
 * raises OnPlayEvent with its force and skipped frames, or OnCancelEvent, and every live
 * QuakeEffectComponent reacts. The component restarts a coroutine that moves its transform up and
 * back by a shrinking pixel step and waits while the game is paused.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// The class/structure is split into two classes because the
    /// QuakeEffect is exectued by the GameModel (which is NOT a MonoBehaviour), whereas
    /// the Behaviour itself affects the view (which is by nature a MonoBehaviour).
    /// </summary>
    public class QuakeEffect : AViewEffect
    {
        public static event Action<float, int> OnPlayEvent;
        public static event Action OnCancelEvent;

        /// <summary>
        /// Must stay at most 1 so the index derived from it fits the 16-entry table.
        /// </summary>
        float force;

        /// <summary>
        /// Matching window of 5 frames.
        /// </summary>
        protected override int FramesToBeReused => 5;

        public QuakeEffect(int referenceEntityId, float force)
            : base(referenceEntityId)
        {
            this.force = force;
        }

        protected override bool Equals(AViewEffect y)
        {
            if (!(y is QuakeEffect))
                return false;

            var castedEffect = y as QuakeEffect;
            return force == castedEffect.force && referenceEntityId == castedEffect.referenceEntityId;
        }

        protected override void OnCancel(GameObject root)
        {
            OnCancelEvent?.Invoke();
        }

        protected override void OnPlay(GameObject root, int skipFrames = 0)
        {
            OnPlayEvent?.Invoke(force, skipFrames);
        }
    }

    /// <summary>
    /// Behaviour/View of the quake effect.
    /// </summary>
    public class QuakeEffectComponent : MonoBehaviour
    {
        private Coroutine quakeCoroutine;
        private float originalPosY;
        /// <summary>
        /// Pixel heights read from the computed index down to 0, so the bounces shrink; each pixel
        /// is 0.01 units.
        /// </summary>
        private int[] pixelsPerFrame = new int[16]
        {
            1, 1, 1, 1,
            2, 2, 2,
            3, 3, 3,
            4, 4, 4,
            5, 5, 5
        };

        private void Awake()
        {
            QuakeEffect.OnPlayEvent += OnPlay;
            QuakeEffect.OnCancelEvent += OnCancel;
            // Rest height is taken once at Awake, and every bounce returns to it.
            this.originalPosY = transform.localPosition.y;
        }

        private void OnPlay(float force, int skipFrames)
        {
            // Stopping first makes a new quake replace a running one.
            this.OnCancel();
            this.quakeCoroutine = this.StartCoroutine(QuakeEffectEnumerator(force, skipFrames));
        }

        private void OnCancel()
        {
            if (this.quakeCoroutine != null)
            {
                StopCoroutine(this.quakeCoroutine);
            }
            this.quakeCoroutine = null;
        }

        private IEnumerator QuakeEffectEnumerator(float force, int skipFrames)
        {
            // This runs inside StartCoroutine, before OnPlay stores the handle, so the stored
            // handle survives.
            quakeCoroutine = null;
            // Force 0.5 gives index 7 and bounces of 3,2,2,2,1,1,1,1 pixels; force 1 starts at 5
            // pixels; a force below 1/16 gives -1, which means no quake.
            int index = ((int)(force * pixelsPerFrame.Length)) - 1; //0-15

            while (index >= 0)
            {
                if (GameSessionBehavior.Instance == null)
                    break;

                if (GameSessionBehavior.Instance.IsGamePaused)
                {
                    yield return null;
                    continue;
                }

                var localPos = transform.localPosition;
                localPos.y = originalPosY + pixelsPerFrame[index] * 0.01f;
                transform.localPosition = localPos;
                // Each half of a bounce waits two fixed timesteps of scaled time.
                yield return new WaitForSeconds(Time.fixedDeltaTime * 2);

                localPos.y = originalPosY;
                transform.localPosition = localPos;
                yield return new WaitForSeconds(Time.fixedDeltaTime * 2);

                index--;
            }
        }

        /// <summary>
        /// Unsubscribing keeps the static events from reaching a destroyed component.
        /// </summary>
        private void OnDestroy()
        {
            OnCancel();
            QuakeEffect.OnPlayEvent -= OnPlay;
            QuakeEffect.OnCancelEvent -= OnCancel;
        }
    }
}
