// Stand-in for the Unity engine: UnityEngine.Events (UnityAction, UnityEvent, and the one-argument variant behind Toggle/Slider.onValueChanged).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Listeners are copied (shared delegates) when the owning component is instantiated, like Unity's inspector-set listeners.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase Clone();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> m_Listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { m_Listeners.Add(call); }
        public void RemoveListener(UnityAction call) { m_Listeners.Remove(call); }
        /// <summary>
        /// This stub also clears listeners copied on instantiation; Unity's RemoveAllListeners
        /// leaves persistent listeners set in the inspector in place.
        /// </summary>
        public void RemoveAllListeners() { m_Listeners.Clear(); }
        public void Invoke() { foreach (UnityAction a in m_Listeners.ToArray()) a(); }
        internal override UnityEventBase Clone()
        {
            var e = (UnityEvent)Activator.CreateInstance(GetType(), true);
            e.m_Listeners = new List<UnityAction>(m_Listeners);
            return e;
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { m_Listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { m_Listeners.Remove(call); }
        public void RemoveAllListeners() { m_Listeners.Clear(); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in m_Listeners.ToArray()) a(arg0); }
        internal override UnityEventBase Clone()
        {
            var e = (UnityEvent<T0>)Activator.CreateInstance(GetType(), true);
            e.m_Listeners = new List<UnityAction<T0>>(m_Listeners);
            return e;
        }
    }
}
