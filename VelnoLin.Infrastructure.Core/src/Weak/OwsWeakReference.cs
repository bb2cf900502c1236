using System;

namespace VelnoLin.Infrastructure.Core.Weak
{
    /// <summary>
    /// A typed weak reference: <see cref="Target"/> gives the object while it lives and null once
    /// it has been collected.
    /// </summary>
    public class OwsWeakReference<T> where T : class
    {
        private readonly WeakReference<T> _reference;

        public OwsWeakReference(T target)
        {
            _reference = new WeakReference<T>(target);
        }

        public T Target
        {
            get { return _reference.TryGetTarget(out var target) ? target : null; }
            set { _reference.SetTarget(value); }
        }

        public bool IsAlive => Target != null;

        public bool TryGetTarget(out T target)
        {
            return _reference.TryGetTarget(out target);
        }
    }
}
