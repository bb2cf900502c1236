using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace VelnoLin.Tools.Weak
{
    /// <summary>
    /// Event handlers grouped by a key (e.g. the name of the property whose change they
    /// observe), each held with a weak reference to its target, so the source does not keep the
    /// subscribers alive. Handlers whose target has been collected are skipped and dropped.
    /// </summary>
    public sealed class WeakDelegateCollection
    {
        private readonly object _sync = new object();
        private readonly Dictionary<string, List<Entry>> _entries = new Dictionary<string, List<Entry>>(StringComparer.Ordinal);

        /// <summary>
        /// Adds <paramref name="handler"/> under <paramref name="key"/>. With a
        /// <paramref name="context"/> the handler is posted to it when raised, else it is called on
        /// the raising thread.
        /// </summary>
        public void Add(Delegate handler, SynchronizationContext context, string key)
        {
            if (handler == null)
                return;

            lock (_sync)
            {
                if (!_entries.TryGetValue(key ?? string.Empty, out var list))
                {
                    list = new List<Entry>();
                    _entries[key ?? string.Empty] = list;
                }

                list.RemoveAll(e => !e.IsAlive);
                foreach (var single in handler.GetInvocationList())
                    list.Add(new Entry(single, context));
            }
        }

        /// <summary>
        /// Removes one registration of <paramref name="handler"/> (same target and method) under
        /// <paramref name="key"/>.
        /// </summary>
        public void Remove(Delegate handler, SynchronizationContext context, string key)
        {
            if (handler == null)
                return;

            lock (_sync)
            {
                if (!_entries.TryGetValue(key ?? string.Empty, out var list))
                    return;

                foreach (var single in handler.GetInvocationList())
                {
                    var index = list.FindLastIndex(e => e.Matches(single) && e.Context == context);
                    if (index >= 0)
                        list.RemoveAt(index);
                }

                list.RemoveAll(e => !e.IsAlive);
                if (list.Count == 0)
                    _entries.Remove(key ?? string.Empty);
            }
        }

        /// <summary>
        /// Number of live handlers under <paramref name="key"/>.
        /// </summary>
        public int Count(string key)
        {
            lock (_sync)
            {
                return _entries.TryGetValue(key ?? string.Empty, out var list) ? list.Count(e => e.IsAlive) : 0;
            }
        }

        /// <summary>
        /// Calls <paramref name="invoke"/> for every live handler under <paramref name="key"/> that
        /// is a <typeparamref name="TDelegate"/>, in the order they were added. The list is fixed
        /// when the call starts, so handlers may subscribe or unsubscribe meanwhile.
        /// </summary>
        public void ForEach<TDelegate>(string key, Action<TDelegate> invoke) where TDelegate : class
        {
            if (invoke == null)
                throw new ArgumentNullException(nameof(invoke));

            Entry[] snapshot;
            lock (_sync)
            {
                if (!_entries.TryGetValue(key ?? string.Empty, out var list))
                    return;

                list.RemoveAll(e => !e.IsAlive);
                snapshot = list.ToArray();
            }

            foreach (var entry in snapshot)
            {
                if (!(entry.CreateDelegate() is TDelegate handler))
                    continue;

                if (entry.Context != null)
                    entry.Context.Post(_ => invoke(handler), null);
                else
                    invoke(handler);
            }
        }

        private sealed class Entry
        {
            private readonly WeakReference _target;
            private readonly MethodInfo _method;
            private readonly Type _delegateType;

            public Entry(Delegate handler, SynchronizationContext context)
            {
                _method = handler.Method;
                _delegateType = handler.GetType();
                _target = handler.Target != null ? new WeakReference(handler.Target) : null;
                Context = context;
            }

            public SynchronizationContext Context { get; }

            public bool IsAlive => _target == null || _target.IsAlive;

            public bool Matches(Delegate handler)
            {
                if (handler.Method != _method || handler.GetType() != _delegateType)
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
