using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace VelnoLin.Tools.Weak
{
    /// <summary>
    /// Wraps an event handler of an object so that the event source holds the object only
    /// weakly: once the object is collected, the next event detaches the wrapper through the
    /// given unregister callback instead of calling the handler. One wrapper exists per object
    /// and handler method, so <see cref="Create(EventHandler{TEventArgs})"/> for the same handler
    /// gives the <see cref="Handler"/> to detach with.
    /// </summary>
    public sealed class OwsWeakEventHandler<TTarget, TEventArgs>
        where TTarget : class
        where TEventArgs : EventArgs
    {
        private static readonly ConditionalWeakTable<TTarget, List<OwsWeakEventHandler<TTarget, TEventArgs>>> _wrappers =
            new ConditionalWeakTable<TTarget, List<OwsWeakEventHandler<TTarget, TEventArgs>>>();

        private readonly WeakReference<TTarget> _target;
        private readonly MethodInfo _method;
        private readonly Action<TTarget, object, TEventArgs> _openHandler;
        private Action<OwsWeakEventHandler<TTarget, TEventArgs>> _unregister;

        private OwsWeakEventHandler(TTarget target, MethodInfo method)
        {
            _target = new WeakReference<TTarget>(target);
            _method = method;
            _openHandler = (Action<TTarget, object, TEventArgs>)Delegate.CreateDelegate(typeof(Action<TTarget, object, TEventArgs>), null, method);
            Handler = Invoke;
        }

        /// <summary>
        /// The handler to attach to (and detach from) the event.
        /// </summary>
        public EventHandler<TEventArgs> Handler { get; }

        public static OwsWeakEventHandler<TTarget, TEventArgs> Create(EventHandler<TEventArgs> handler)
        {
            return Create(handler, null);
        }

        public static OwsWeakEventHandler<TTarget, TEventArgs> Create(EventHandler<TEventArgs> handler, Action<OwsWeakEventHandler<TTarget, TEventArgs>> unregister)
        {
            if (handler == null)
                throw new ArgumentNullException(nameof(handler));

            if (!(handler.Target is TTarget target))
                throw new ArgumentException($"The handler must be an instance method of {typeof(TTarget).FullName}.", nameof(handler));

            var wrappers = _wrappers.GetOrCreateValue(target);
            lock (wrappers)
            {
                var wrapper = wrappers.FirstOrDefault(existing => existing._method == handler.Method);
                if (wrapper == null)
                {
                    wrapper = new OwsWeakEventHandler<TTarget, TEventArgs>(target, handler.Method);
                    wrappers.Add(wrapper);
                }

                if (unregister != null)
                {
                    wrapper._unregister = unregister;
                }

                return wrapper;
            }
        }

        /// <summary>
        /// Creates the wrapper and attaches it with <paramref name="subscribe"/>; it detaches itself
        /// with <paramref name="unsubscribe"/> once the target is gone.
        /// </summary>
        public static OwsWeakEventHandler<TTarget, TEventArgs> Create(EventHandler<TEventArgs> handler, Action<EventHandler<TEventArgs>> subscribe, Action<EventHandler<TEventArgs>> unsubscribe)
        {
            var wrapper = Create(handler, unsubscribe == null ? null : new Action<OwsWeakEventHandler<TTarget, TEventArgs>>(weakHandler => unsubscribe(weakHandler.Handler)));
            subscribe?.Invoke(wrapper.Handler);
            return wrapper;
        }

        private void Invoke(object sender, TEventArgs e)
        {
            if (_target.TryGetTarget(out var target))
            {
                _openHandler(target, sender, e);
                return;
            }

            var unregister = _unregister;
            _unregister = null;
            unregister?.Invoke(this);
        }
    }
}
