// Stand-in for UnityEngine's coroutine handles and yield instructions (Unity engine), plain: the
// objects a coroutine yields; EngineLoop decides when each wait is over.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// <summary>The handle StartCoroutine returns; yielding it waits until that coroutine ends.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal double resumeAt;
        internal int lastFrame;
        internal bool done;

        internal Coroutine()
        {
        }
    }

    /// <summary>Waits in game time (Time.timeScale applies).</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>Runs as a nested enumerator that waits one frame at a time while keepWaiting.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting { get { return predicate(); } }
    }

    /// <summary>Waits in unscaled (simulated) time.</summary>
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float waitUntil = -1f;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (waitUntil < 0f)
                {
                    waitUntil = Time.realtimeSinceStartup + waitTime;
                }
                if (Time.realtimeSinceStartup < waitUntil - 1e-5f)
                {
                    return true;
                }
                waitUntil = -1f;
                return false;
            }
        }
    }

    /// <summary>A scene load (or an unload of assets); a coroutine yielding it waits until isDone.</summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }

        public float progress { get; internal set; }

        /// <summary>False holds a scene load at progress 0.9 until it is set back to true.</summary>
        public bool allowSceneActivation { get; set; } = true;
    }
}
