using System;
using System.Reflection;

namespace VelnoLin.Infrastructure.Core.Weak
{
    /// <summary>
    /// Holds an event handler without keeping its target alive. <see cref="Handler"/> calls the
    /// handler while the target lives and does nothing once it has been collected.
    /// </summary>
    public class WeakEventHandler<TEventArgs> where TEventArgs : EventArgs
    {
        private readonly WeakReference _targetReference;
        private readonly MethodInfo _method;

        public WeakEventHandler(EventHandler<TEventArgs> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            _method = callback.Method;
            // A static handler has no target; it is then held by its method only.
            _targetReference = callback.Target != null ? new WeakReference(callback.Target, true) : null;
        }

        /// <summary>
        /// True while the handler's target has not been collected (always true for a static handler).
        /// </summary>
        public bool IsAlive => _targetReference == null || _targetReference.IsAlive;

        /// <summary>
        /// The handler to attach to an event; the event then holds this wrapper, not the target.
        /// </summary>
        public static implicit operator EventHandler<TEventArgs>(WeakEventHandler<TEventArgs> weakHandler)
        {
            return weakHandler == null ? null : new EventHandler<TEventArgs>(weakHandler.Handler);
        }

        public void Handler(object sender, TEventArgs e)
        {
            if (_targetReference == null)
            {
                _method.Invoke(null, new[] { sender, e });
                return;
            }

            var target = _targetReference.Target;
            if (target == null)
                return;

            var callback = (EventHandler<TEventArgs>)Delegate.CreateDelegate(typeof(EventHandler<TEventArgs>), target, _method);
            callback(sender, e);
        }
    }
}
