using System;
using System.Windows.Threading;

namespace Evvovik.Quatato.Visualization.Rendering
{
    /// <summary>
    /// Allows us to pass around strongly-typed references to "strongly" boxed 
    /// booleans, while also allowing the getter to modify the boolean. The getter
    /// for the StrongBox class just copies the reference, returning the same
    /// reference each time. We need a separate reference each time to avoid nasty surprises.
    /// </summary>
    public class QuatatoStrongBox<T>
    {
        /// <summary>
        /// The wrapped value
        /// </summary>
        private T value;
        /// <summary>
        /// Initializes a new instance of the <see cref="QuatatoStrongBox&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        public QuatatoStrongBox(T value)
        {
            // Goes through the property so construction and later updates store the value the same
            // way.
            Value = value;
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public T Value
        {
            get
            {
                // Returns the stored value; for a value type T this is a copy, so changes must go
                // through the setter to reach the box.
                return value;
            }

            set
            {
                // Every holder of this box instance sees the new value.
                this.value = value;
            }
        }
    }

    /// <summary>
    /// Extensions to the IRenderEngineLock class
    /// </summary>
    public static class IRenderEngineLockExtensions
    {
        /// <summary>
        /// Asserts that the lock is taken
        /// </summary>
        public static void AssertLockIsTaken(this IRenderEngineLock engineLockToken, string methodName)
        {
            // A null token counts the same as a lock that is not taken, so callers need no
            // separate null check.
            if ((null == engineLockToken) || !engineLockToken.LockTaken)
                throw new InvalidOperationException(methodName + "called without acquired exclusive access lock!");
        }
    }
}
