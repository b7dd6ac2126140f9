// Stand-in for UnityEngine.Events (Unity engine; Unity can't run here): UnityEvent and UnityAction.
// Listeners added by code run in the order added; a listener removed while the event runs is skipped from then on.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>
    /// Only listeners added from code exist in this stub; Unity's events also run the persistent
    /// listeners set up in the Inspector, which are never stored or called here.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>Listeners added by code: never copied by Instantiate, as in Unity.</summary>
        [NonSerialized]
        private List<Delegate> listeners = new List<Delegate>();
        [NonSerialized]
        private int invoking;

        private List<Delegate> Listeners => listeners ??= new List<Delegate>();

        protected void Add(Delegate call)
        {
            if (call != null)
                Listeners.Add(call);
        }

        protected void Remove(Delegate call)
        {
            for (int i = 0; i < Listeners.Count; i++)
                if (Equals(listeners[i], call))
                    listeners[i] = null;
            Compact();
        }

        public void RemoveAllListeners()
        {
            for (int i = 0; i < Listeners.Count; i++)
                listeners[i] = null;
            Compact();
        }

        private void Compact()
        {
            if (invoking == 0)
                listeners.RemoveAll(d => d == null);
        }

        /// <summary>Calls the listeners present when the call started, skipping those removed meanwhile and, as Unity
        /// does, those whose target object is destroyed.</summary>
        protected void Run<TDelegate>(Action<TDelegate> call) where TDelegate : Delegate
        {
            int count = Listeners.Count;
            invoking++;
            try
            {
                for (int i = 0; i < count; i++)
                    if (listeners[i] is TDelegate d && !(d.Target is UnityEngine.Object o && o == null))
                        call(d);
            }
            finally
            {
                invoking--;
                Compact();
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);

        public void RemoveListener(UnityAction call) => Remove(call);

        public void Invoke() => Run<UnityAction>(a => a());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);

        public void RemoveListener(UnityAction<T0> call) => Remove(call);

        public void Invoke(T0 arg0) => Run<UnityAction<T0>>(a => a(arg0));
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);

        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);

        public void Invoke(T0 arg0, T1 arg1) => Run<UnityAction<T0, T1>>(a => a(arg0, arg1));
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => Add(call);

        public void RemoveListener(UnityAction<T0, T1, T2> call) => Remove(call);

        public void Invoke(T0 arg0, T1 arg1, T2 arg2) => Run<UnityAction<T0, T1, T2>>(a => a(arg0, arg1, arg2));
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call) => Add(call);

        public void RemoveListener(UnityAction<T0, T1, T2, T3> call) => Remove(call);

        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3) => Run<UnityAction<T0, T1, T2, T3>>(a => a(arg0, arg1, arg2, arg3));
    }
}
