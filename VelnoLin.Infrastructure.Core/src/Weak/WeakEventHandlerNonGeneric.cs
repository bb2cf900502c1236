using System;
using System.Reflection;

namespace VelnoLin.Infrastructure.Core.Weak
{
    /// <summary>
    /// Holds a plain <see cref="EventHandler"/> without keeping its target alive. Attach
    /// <see cref="Handler"/> (or the wrapper itself, which converts to an EventHandler); it calls
    /// the handler while the target lives and does nothing once it has been collected.
    /// </summary>
    public class WeakEventHandler
    {
        private readonly WeakReference _targetReference;
        private readonly MethodInfo _method;

        public WeakEventHandler(EventHandler callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            _method = callback.Method;
            _targetReference = callback.Target != null ? new WeakReference(callback.Target, true) : null;
        }

        /// <summary>
        /// True while the handler's target has not been collected (always true for a static handler).
        /// </summary>
        public bool IsAlive => _targetReference == null || _targetReference.IsAlive;

        public static implicit operator EventHandler(WeakEventHandler weakHandler)
        {
            return weakHandler == null ? null : new EventHandler(weakHandler.Handler);
        }

        public void Handler(object sender, EventArgs e)
        {
            if (_targetReference == null)
            {
                _method.Invoke(null, new[] { sender, e });
                return;
            }

            var target = _targetReference.Target;
            if (target == null)
                return;

            var callback = (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), target, _method);
            callback(sender, e);
        }
    }
}
