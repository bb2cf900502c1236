using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace VelnoLin.Tools.Weak
{
    /// <summary>
    /// An invocation list that holds each handler's target weakly, for events whose subscribers
    /// must not be kept alive by the source. Handlers whose target has been collected are skipped
    /// and dropped. Instances are immutable: CombineUnique and Remove return the new list (null
    /// once it is empty), so an event keeps them in one field as with Delegate.Combine.
    /// </summary>
    public sealed class OwsWeakMulticastDelegate
    {
        private readonly Entry[] _entries;

        private OwsWeakMulticastDelegate(Entry[] entries)
        {
            _entries = entries;
        }

        /// <summary>
        /// Number of handlers whose target is still alive (static handlers count always).
        /// </summary>
        public int Count => _entries.Count(e => e.IsAlive);

        /// <summary>
        /// Adds <paramref name="handler"/> unless the list already holds the same target and
        /// method.
        /// </summary>
        public static OwsWeakMulticastDelegate CombineUnique(OwsWeakMulticastDelegate existing, Delegate handler)
        {
            if (handler == null)
                return existing;

            var entries = Alive(existing);
            foreach (var single in handler.GetInvocationList())
            {
                if (!entries.Any(e => e.Matches(single)))
                    entries.Add(new Entry(single));
            }
            return entries.Count == 0 ? null : new OwsWeakMulticastDelegate(entries.ToArray());
        }

        /// <summary>
        /// Removes <paramref name="handler"/> (same target and method); null when nothing is left.
        /// </summary>
        public static OwsWeakMulticastDelegate Remove(OwsWeakMulticastDelegate existing, Delegate handler)
        {
            if (existing == null)
                return null;

            var entries = Alive(existing);
            if (handler != null)
            {
                foreach (var single in handler.GetInvocationList())
                    entries.RemoveAll(e => e.Matches(single));
            }
            return entries.Count == 0 ? null : new OwsWeakMulticastDelegate(entries.ToArray());
        }

        /// <summary>
        /// Calls every handler whose target is still alive, in the order they were added, with
        /// <paramref name="args"/> as the handler's arguments. The list is fixed when the call
        /// starts, so handlers may subscribe or unsubscribe meanwhile.
        /// </summary>
        public void InvokeSafe(params object[] args)
        {
            foreach (var entry in _entries)
            {
                var callback = entry.CreateDelegate();
                if (callback == null)
                    continue;

                try
                {
                    callback.DynamicInvoke(args);
                }
                catch (TargetInvocationException ex) when (ex.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                }
            }
        }

        /// <summary>
        /// Calls every handler whose target is still alive, as <see cref="InvokeSafe"/> does.
        /// </summary>
        public void Invoke(params object[] args)
        {
            InvokeSafe(args);
        }

        private static List<Entry> Alive(OwsWeakMulticastDelegate existing)
        {
            return existing == null ? new List<Entry>() : existing._entries.Where(e => e.IsAlive).ToList();
        }

        private sealed class Entry
        {
            private readonly WeakReference _target;
            private readonly MethodInfo _method;
            private readonly Type _delegateType;

            public Entry(Delegate handler)
            {
                _method = handler.Method;
                _delegateType = handler.GetType();
                _target = handler.Target != null ? new WeakReference(handler.Target) : null;
            }

            public bool IsAlive => _target == null || _target.IsAlive;

            public bool Matches(Delegate handler)
            {
                if (handler.Method != _method)
                    return false;
                if (_target == null)
                    return handler.Target == null;
                return ReferenceEquals(_target.Target, handler.Target);
            }

            public Delegate CreateDelegate()
            {
                if (_target == null)
                    return Delegate.CreateDelegate(_delegateType, _method);

                var target = _target.Target;
                return target == null ? null : Delegate.CreateDelegate(_delegateType, target, _method);
            }
        }
    }
}
