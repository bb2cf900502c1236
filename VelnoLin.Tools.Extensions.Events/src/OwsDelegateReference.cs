using System;
using System.Reflection;

namespace VelnoLin.Tools.Extensions.Events
{
    /// <summary>
    /// Holds a delegate either strongly or through a weak reference to its target, so a subscription alone
    /// does not keep the subscriber alive.
    /// </summary>
    public class OwsDelegateReference
    {
        private readonly Delegate _delegate;
        private readonly WeakReference _weakTarget;
        private readonly MethodInfo _method;
        private readonly Type _delegateType;

        public OwsDelegateReference(Delegate @delegate, bool keepReferenceAlive)
        {
            if (@delegate == null)
            {
                throw new ArgumentNullException(nameof(@delegate));
            }

            // A static method has no target to lose, so it is held as is.
            if (keepReferenceAlive || @delegate.Target == null)
            {
                _delegate = @delegate;
            }
            else
            {
                _weakTarget = new WeakReference(@delegate.Target);
                _method = @delegate.GetMethodInfo();
                _delegateType = @delegate.GetType();
            }
        }

        /// <summary>
        /// The delegate, or null once its target was collected.
        /// </summary>
        public Delegate Target
        {
            get
            {
                if (_delegate != null)
                {
                    return _delegate;
                }

                var target = _weakTarget.Target;
                return target == null ? null : _method.CreateDelegate(_delegateType, target);
            }
        }

        /// <summary>
        /// Whether this reference stands for <paramref name="other"/> (same method on the same target).
        /// </summary>
        public bool Matches(Delegate other)
        {
            if (other == null)
            {
                return false;
            }

            if (_delegate != null)
            {
                return _delegate.Equals(other);
            }

            return ReferenceEquals(_weakTarget.Target, other.Target) && _method.Equals(other.GetMethodInfo());
        }
    }
}
