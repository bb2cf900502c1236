using System;

namespace VelnoLin.Tools.Weak
{
    /// <summary>
    /// The one-argument forms of <see cref="OwsWeakMulticastDelegate.CombineUnique"/> and
    /// <see cref="OwsWeakMulticastDelegate.Remove"/>, called on the field that holds the list
    /// (which is null while the list is empty), as an event's add and remove accessors do.
    /// </summary>
    public static class OwsWeakMulticastDelegateExtensions
    {
        public static OwsWeakMulticastDelegate CombineUnique(this OwsWeakMulticastDelegate existing, Delegate handler)
        {
            return OwsWeakMulticastDelegate.CombineUnique(existing, handler);
        }

        public static OwsWeakMulticastDelegate Remove(this OwsWeakMulticastDelegate existing, Delegate handler)
        {
            return OwsWeakMulticastDelegate.Remove(existing, handler);
        }
    }
}
