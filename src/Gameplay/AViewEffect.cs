/*
 * Base class for presentation effects that are timed against simulation frames and run through
 * coroutines on one shared MonoBehaviour, which the first constructor takes from
 * GameSessionBehavior.Instance. SchedulePlay works out how many frames away the effect is, adding
 * how far the referenced entity's view is lagging. It then either delays OnPlay with a coroutine
 * or plays at once, passing the overshoot as skipFrames. IsEqualTo lets a caller match a newly
 * fired effect to an existing one. Cancellation takes two steps: CheckCancelation marks the
 * effect, ConfirmCancelation starts a delayed Cancel, and Reuse clears both. Cleanup stops every
 * coroutine on the shared behaviour and drops it, so the next constructor picks up the new
 * session.
 */
using System.Collections;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// The child class of this class will represent the effects seen by the player,
    /// such as an object appearing, getting damaged, and things like sounds and music.
    /// </summary>
    public abstract class AViewEffect
    {
        /// <summary>
        /// The root is the behaviour of the game session.
        /// It is used as a "medium" to execute all view-related coroutines.
        /// </summary>
        protected static MonoBehaviour rootTestViewer;

        /// <summary>
        /// Handle of the pending DelayedPlay; it is null when nothing is waiting to play.
        /// </summary>
        private Coroutine scheduledCoroutine;

        /// <summary>
        /// Entity whose view delays or places the effect; a negative value means none, and
        /// SchedulePlay then skips the view lookup.
        /// </summary>
        protected int referenceEntityId;

        /// <summary>
        /// Written by CheckCancelation; ConfirmCancelation acts only while this is true.
        /// </summary>
        internal bool MarkedForCancelation { get; private set; }

        private Coroutine cancelationCoroutine;
        /// <summary>
        /// Set from outside; IsEqualTo and CheckCancelation compare frames against it.
        /// </summary>
        internal int FiredFrame { get; set; }

        public AViewEffect(int referenceEntityId = -1)
        {
            // Only a constructor that runs while the shared behaviour is unset (at start or after
            // Cleanup) captures it; every later instance shares that reference.
            if (rootTestViewer == null)
            {
                rootTestViewer = GameSessionBehavior.Instance;
            }

            this.referenceEntityId = referenceEntityId;
        }

        /// <summary>
        /// Matching and delayed-cancel window: twice the network's average delay, truncated, so an
        /// average of 2.6 gives 5. It is 0 without a session or network, and then IsEqualTo's
        /// strict comparison can never match.
        /// </summary>
        protected virtual int FramesToBeReused
        {
            get
            {
                if (GameSessionBehavior.Instance == null || GameSessionBehavior.Instance.Network == null)
                    return 0;

                return (int)(GameSessionBehavior.Instance.Network.AverageDelayedFrames * 2.0f);
            }
        }

        /// <summary>
        /// skipFrames says how many frames late the play is, so an implementation can start
        /// part-way.
        /// </summary>
        protected abstract void OnPlay(GameObject root, int skipFrames = 0);

        protected abstract void OnCancel(GameObject root);

        /// <summary>
        /// Static, so it stops the pending plays and cancellations of all effects at once, without
        /// calling any OnCancel.
        /// </summary>
        public static void Cleanup()
        {
            if (rootTestViewer != null)
            {
                rootTestViewer.StopAllCoroutines();
            }
            rootTestViewer = null;
        }

        /// <summary>
        /// A value of -1 for either argument means "now". With current 100, scheduled 103 and a
        /// view lagging 2 frames, the offset is 5 and OnPlay runs 5 frames later. With scheduled 98
        /// and no lag, the offset is -2 and OnPlay runs now with skipFrames 2.
        /// </summary>
        public void SchedulePlay(int currentFrame = -1, int scheduledFrame = -1)
        {
            if (currentFrame == -1)
                currentFrame = GameSessionBehavior.Instance.CurrentFrame;

            if (scheduledFrame == -1)
                scheduledFrame = currentFrame;

            int frameOffset = scheduledFrame - currentFrame;

            var view = referenceEntityId < 0 ? null : GameSessionBehavior.Instance?.GetView(referenceEntityId);
            int framesDisplaidInThePast = view != null ? view.FramesDisplaidInThePast : 0;
            frameOffset += framesDisplaidInThePast;

            // When a delay is already pending, it is only stopped. Otherwise OnCancel resets any
            // state left from an earlier play before the fresh delayed play.
            if (frameOffset > 0)
            {
                if (scheduledCoroutine != null)
                    StopScheduledCoroutine();
                else
                {
                    OnCancel(rootTestViewer != null ? rootTestViewer.gameObject : null);
                }

                // StartCoroutine needs the shared behaviour to be set at this point.
                scheduledCoroutine = rootTestViewer.StartCoroutine(DelayedPlay(frameOffset));
            }
            else
            {
                // Dropping a pending delayed play keeps the effect from playing twice.
                StopScheduledCoroutine();
                OnPlay(rootTestViewer != null ? rootTestViewer.gameObject : null, -frameOffset);
            }
        }

        /// <summary>
        /// Counts session frames instead of coroutine ticks, so the wait lasts exactly `delay`
        /// increments of CurrentFrame whatever the render rate; it plays with skipFrames 0.
        /// </summary>
        private IEnumerator DelayedPlay(int delay)
        {
            int targetTime = GameSessionBehavior.Instance.CurrentFrame + delay;
            while (GameSessionBehavior.Instance.CurrentFrame < targetTime)
            {
                yield return null;
            }

            OnPlay(rootTestViewer != null ? rootTestViewer.gameObject : null);
        }

        /// <summary>
        /// Also reached from DelayedCancelation once the reuse window expires.
        /// </summary>
        public void Cancel()
        {
            StopScheduledCoroutine();
            OnCancel(rootTestViewer != null ? rootTestViewer.gameObject : null);
        }

        private void StopScheduledCoroutine()
        {
            if (rootTestViewer != null && scheduledCoroutine != null)
                rootTestViewer.StopCoroutine(scheduledCoroutine);
            scheduledCoroutine = null;
        }

        /// <summary>
        /// Uses the other effect's window, not this one's, and runs the subclass Equals only after
        /// the cheaper checks pass.
        /// </summary>
        public bool IsEqualTo(AViewEffect otherEffect)
        {
            return referenceEntityId == otherEffect.referenceEntityId
                && Mathf.Abs(FiredFrame - otherEffect.FiredFrame) < otherEffect.FramesToBeReused
                && Equals(otherEffect);
        }

        protected abstract bool Equals(AViewEffect otherEffect);

        /// <summary>
        /// Recomputed on every call, so an effect fired before the given frame is unmarked again;
        /// for example, fired at 120 with cancellation frame 118 means marked.
        /// </summary>
        public void CheckCancelation(int cancelationFrame)
        {
            MarkedForCancelation = FiredFrame >= cancelationFrame;
        }

        /// <summary>
        /// The null check on the handle keeps repeated confirmations from starting a second delayed
        /// cancel.
        /// </summary>
        public void ConfirmCancelation()
        {
            if (MarkedForCancelation && rootTestViewer != null && cancelationCoroutine == null)
            {
                cancelationCoroutine = rootTestViewer.StartCoroutine(DelayedCancelation());
            }
        }

        /// <summary>
        /// Waits FramesToBeReused frames so that Reuse can still keep the effect before Cancel
        /// runs.
        /// </summary>
        private IEnumerator DelayedCancelation()
        {
            int targetTime = GameSessionBehavior.Instance.CurrentFrame + FramesToBeReused;
            while (GameSessionBehavior.Instance.CurrentFrame < targetTime)
            {
                yield return null;
            }
            Cancel();
        }

        /// <summary>
        /// Clears only the cancellation state; a scheduled play is left untouched.
        /// </summary>
        public void Reuse()
        {
            MarkedForCancelation = false;
            if (rootTestViewer != null && cancelationCoroutine != null)
            {
                rootTestViewer.StopCoroutine(cancelationCoroutine);
            }
            cancelationCoroutine = null;
        }
    }
}
