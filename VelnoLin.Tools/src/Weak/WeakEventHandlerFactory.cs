using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace VelnoLin.Tools.Weak
{
    /// <summary>
    /// Wraps event handlers so the event source holds their target only weakly: once the target is
    /// collected the wrapper does nothing. The same target and method always give the same wrapper,
    /// so <c>source.Event -= RemoveHandler(h)</c> removes what <c>source.Event += AddHandler(h)</c>
    /// attached.
    /// </summary>
    public static class WeakEventHandlerFactory
    {
        private static readonly object Sync = new object();
        private static readonly ConditionalWeakTable<object, Dictionary<MethodInfo, EventHandler>> Wrappers =
            new ConditionalWeakTable<object, Dictionary<MethodInfo, EventHandler>>();

        /// <summary>
        /// The weak wrapper of <paramref name="handler"/> to attach (a static handler is returned as
        /// it is).
        /// </summary>
        public static EventHandler AddHandler(EventHandler handler)
        {
            if (handler == null)
                throw new ArgumentNullException(nameof(handler));
            if (handler.Target == null)
                return handler;

            lock (Sync)
            {
                var byMethod = Wrappers.GetOrCreateValue(handler.Target);
                if (!byMethod.TryGetValue(handler.Method, out var wrapper))
                {
                    wrapper = new WeakHandler(handler).Invoke;
                    byMethod[handler.Method] = wrapper;
                }

                return wrapper;
            }
        }

        /// <summary>
        /// The wrapper that <see cref="AddHandler"/> gave for <paramref name="handler"/>, to detach;
        /// null when none was made.
        /// </summary>
        public static EventHandler RemoveHandler(EventHandler handler)
        {
            if (handler == null)
                throw new ArgumentNullException(nameof(handler));
            if (handler.Target == null)
                return handler;

            lock (Sync)
            {
                return Wrappers.TryGetValue(handler.Target, out var byMethod) && byMethod.TryGetValue(handler.Method, out var wrapper)
                    ? wrapper
                    : null;
            }
        }

        private sealed class WeakHandler
        {
            private readonly WeakReference _target;
            private readonly MethodInfo _method;

            public WeakHandler(EventHandler handler)
            {
                _target = new WeakReference(handler.Target);
                _method = handler.Method;
            }

            public void Invoke(object sender, EventArgs eventArgs)
            {
                var target = _target.Target;
                if (target == null)
                    return;

                ((EventHandler)Delegate.CreateDelegate(typeof(EventHandler), target, _method))(sender, eventArgs);
            }
        }
    }
}
