using System;
using System.Collections.Generic;
using System.Reflection;

namespace Pelvira.Wpf
{
    /// <summary>
    /// Handlers of named events held weakly: a handler whose object is collected is dropped, so an
    /// event of a static class keeps no subscriber alive (a static handler is held as it is).
    /// </summary>
    public class McWeakEventManager
    {
        private class Subscription
        {
            public WeakReference Target;
            public MethodInfo Method;
            public Delegate Static;
        }

        private readonly Dictionary<string, List<Subscription>> _subscriptions = new Dictionary<string, List<Subscription>>();

        public void AddEventHandler(string eventName, Delegate handler)
        {
            if (handler == null)
                return;
            List<Subscription> list;
            if (!_subscriptions.TryGetValue(eventName, out list))
                _subscriptions[eventName] = list = new List<Subscription>();
            list.Add(handler.Target == null
                ? new Subscription { Static = handler }
                : new Subscription { Target = new WeakReference(handler.Target), Method = handler.Method });
        }

        public void RemoveEventHandler(string eventName, Delegate handler)
        {
            List<Subscription> list;
            if (handler == null || !_subscriptions.TryGetValue(eventName, out list))
                return;
            int index = list.FindIndex(s => s.Static != null ? s.Static.Equals(handler)
                : s.Method == handler.Method && ReferenceEquals(s.Target.Target, handler.Target));
            if (index >= 0)
                list.RemoveAt(index);
        }

        /// <summary>Calls the live handlers of the event with sender and args.</summary>
        public void HandleEvent(object sender, object args, string eventName)
        {
            List<Subscription> list;
            if (!_subscriptions.TryGetValue(eventName, out list))
                return;
            list.RemoveAll(s => s.Static == null && !s.Target.IsAlive);
            foreach (Subscription s in list.ToArray())
            {
                if (s.Static != null)
                    s.Static.DynamicInvoke(sender, args);
                else
                {
                    object target = s.Target.Target;
                    if (target != null)
                        s.Method.Invoke(target, new[] { sender, args });
                }
            }
        }
    }
}
