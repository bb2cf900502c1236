using System;

namespace VelnoLin.Tools.Weak
{
    /// <summary>
    /// Combining and removing of handlers on a weak multicast delegate field declared as
    /// <typeparamref name="TMulticast"/>; the same as the static methods of
    /// <see cref="OwsWeakMulticastDelegate"/>.
    /// </summary>
    public static class OwsWeakMulticastDelegateOfType<TMulticast> where TMulticast : class
    {
        /// <summary>The existing handlers plus <paramref name="handler"/>, which is added only once.</summary>
        public static OwsWeakMulticastDelegate CombineUnique(OwsWeakMulticastDelegate existing, Delegate handler)
        {
            return OwsWeakMulticastDelegate.CombineUnique(existing, handler);
        }

        /// <summary>The existing handlers without <paramref name="handler"/>.</summary>
        public static OwsWeakMulticastDelegate Remove(OwsWeakMulticastDelegate existing, Delegate handler)
        {
            return OwsWeakMulticastDelegate.Remove(existing, handler);
        }
    }
}
