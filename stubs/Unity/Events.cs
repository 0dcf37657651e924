// Stand-in for UnityEngine.Events: UnityEvent with runtime listeners and persistent (layout) listeners,
// which a clone keeps with their targets pointed at the clone's own objects.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        /// <summary>Listeners set in a layout: a target component and a method name.</summary>
        internal readonly List<(Object target, string method)> persistent = new List<(Object, string)>();

        internal void AddPersistent(Object target, string method) => persistent.Add((target, method));

        public abstract void RemoveAllListeners();

        internal UnityEventBase CloneWith(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)System.Activator.CreateInstance(GetType());
            foreach (var (target, method) in persistent)
            {
                copy.persistent.Add((map.TryGetValue(target, out Object mapped) ? mapped : target, method));
            }
            return copy;
        }

        protected void InvokePersistent(object[] args)
        {
            foreach (var (target, method) in persistent.ToList())
            {
                if (target == null)
                {
                    continue;
                }
                MethodInfo m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length <= args.Length);
                if (m != null)
                {
                    m.Invoke(target, m.GetParameters().Length == 0 ? null : args);
                }
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public override void RemoveAllListeners() => listeners.Clear();

        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (UnityAction call in listeners.ToList())
            {
                call();
            }
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public override void RemoveAllListeners() => listeners.Clear();

        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (UnityAction<T0> call in listeners.ToList())
            {
                call(arg0);
            }
        }
    }
}
