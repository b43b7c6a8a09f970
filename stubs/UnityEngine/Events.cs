// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent listener lists.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 a);
    public delegate void UnityAction<T0, T1>(T0 a, T1 b);
    public delegate void UnityAction<T0, T1, T2>(T0 a, T1 b, T2 c);

    public abstract class UnityEventBase
    {
        /// <summary>
        /// Always gives 0 here, unlike Unity, which counts the persistent listeners set up in the
        /// Inspector.
        /// </summary>
        public int GetPersistentEventCount() { return 0; }
    }
    public partial class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction a) { calls.Add(a); }
        public void RemoveListener(UnityAction a) { calls.Remove(a); }
        public void RemoveAllListeners() { calls.Clear(); }
        public void Invoke() { foreach (UnityAction a in calls.ToArray()) a(); }
    }
    public partial class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> a) { calls.Add(a); }
        public void RemoveListener(UnityAction<T0> a) { calls.Remove(a); }
        public void RemoveAllListeners() { calls.Clear(); }
        public void Invoke(T0 v) { foreach (UnityAction<T0> a in calls.ToArray()) a(v); }
    }
    public partial class UnityEvent<T0, T1> : UnityEventBase
    {
        readonly List<UnityAction<T0, T1>> calls = new List<UnityAction<T0, T1>>();
        public void AddListener(UnityAction<T0, T1> a) { calls.Add(a); }
        public void RemoveListener(UnityAction<T0, T1> a) { calls.Remove(a); }
        public void RemoveAllListeners() { calls.Clear(); }
        public void Invoke(T0 v, T1 w) { foreach (UnityAction<T0, T1> a in calls.ToArray()) a(v, w); }
    }
}
