// Stands in for UnityEngine.Coroutine and the yield instructions (WaitForSeconds, WaitForSecondsRealtime,
// WaitUntil): a stack of nested IEnumerators stepped once a frame after Update.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
        // True while the coroutine that yielded this must keep waiting.
        internal virtual bool KeepWaiting => false;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        private readonly float seconds;
        /// <summary>
        /// until is fixed the first time KeepWaiting is read and never cleared, so yielding the
        /// same instance a second time does not wait. Unity's WaitForSeconds waits its full time on
        /// each yield, which lets one instance be cached and reused.
        /// </summary>
        private double until = double.NaN;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }

        internal override bool KeepWaiting
        {
            get
            {
                if (double.IsNaN(until))
                {
                    until = Time.timeExact + seconds;
                }
                return Time.timeExact < until;
            }
        }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        private readonly float seconds;
        private double until = double.NaN;

        public WaitForSecondsRealtime(float time)
        {
            seconds = time;
        }

        internal override bool KeepWaiting
        {
            get
            {
                if (double.IsNaN(until))
                {
                    until = Time.realtimeExact + seconds;
                }
                return Time.realtimeExact < until;
            }
        }
    }

    public sealed class WaitUntil : YieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        internal override bool KeepWaiting => !predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object waitingOn;
        private int steppedFrame = -1;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal override bool KeepWaiting => !done;

        internal void Stop()
        {
            done = true;
            stack.Clear();
            owner.coroutines.Remove(this);
        }

        // Runs the routine on until it yields something to wait for, or ends.
        internal void Step()
        {
            // A routine runs once a frame: one started during Update waits for the next frame.
            if (steppedFrame == Time.frameCount)
            {
                return;
            }
            steppedFrame = Time.frameCount;
            if (waitingOn is YieldInstruction wait && wait.KeepWaiting)
            {
                return;
            }
            waitingOn = null;
            while (!done && stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (done)
                {
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                if (current is YieldInstruction instruction && instruction.KeepWaiting)
                {
                    waitingOn = instruction;
                }
                return;
            }
            if (!done)
            {
                Stop();
            }
        }
    }
}
