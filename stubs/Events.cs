// Stand-in for UnityEngine.Events (UnityAction, UnityEvent) and for UnityEditor.Events.UnityEventTools, with
// which a scene wires an event's persistent (inspector) listeners. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> persistent = new List<UnityAction>();
        readonly List<UnityAction> runtime = new List<UnityAction>();

        public void AddListener(UnityAction call) => runtime.Add(call);
        public int GetPersistentEventCount() => persistent.Count;

        public void Invoke()
        {
            foreach (var call in persistent.Concat(runtime).ToList())
            {
                call();
            }
        }

        internal void AddPersistentListener(UnityAction call) => persistent.Add(call);

        /// <summary>A copy for Instantiate: the persistent listeners, their targets mapped into the copy.</summary>
        internal UnityEvent Copy(Func<Object, Object> map)
        {
            var copy = new UnityEvent();
            foreach (var call in persistent)
            {
                copy.persistent.Add(call.Target is Object target && map(target) != target
                    ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), map(target), call.Method) : call);
            }
            return copy;
        }
    }
}

namespace UnityEditor.Events
{
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEngine.Events.UnityEvent unityEvent, UnityEngine.Events.UnityAction call) =>
            unityEvent.AddPersistentListener(call);
    }
}
