// Stand-in for UnityEngine.Events' UnityEvent family and UnityAction delegates (Unity engine), plain:
// a list of listeners (inspector wiring is done by the host with AddListener) called in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>The listeners in the order added (Instantiate copies the list, with the same delegates).</summary>
        private List<Delegate> calls = new List<Delegate>();

        protected void AddCall(Delegate call)
        {
            calls.Add(call);
        }

        /// <summary>Removes every entry of that listener (same target and method).</summary>
        protected void RemoveCall(Delegate call)
        {
            calls.RemoveAll(c => c.Equals(call));
        }

        /// <summary>A copy, so listeners may add or remove listeners while the event runs.</summary>
        protected List<Delegate> Calls()
        {
            return new List<Delegate>(calls);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }

        public void RemoveListener(UnityAction call) { RemoveCall(call); }

        public void Invoke()
        {
            foreach (Delegate call in Calls())
            {
                ((UnityAction)call)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }

        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in Calls())
            {
                ((UnityAction<T0>)call)(arg0);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }

        public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate call in Calls())
            {
                ((UnityAction<T0, T1>)call)(arg0, arg1);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { AddCall(call); }

        public void RemoveListener(UnityAction<T0, T1, T2> call) { RemoveCall(call); }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (Delegate call in Calls())
            {
                ((UnityAction<T0, T1, T2>)call)(arg0, arg1, arg2);
            }
        }
    }
}
