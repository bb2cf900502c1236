/*
 * Immutable event data pairing the principal just assigned with the one it replaced and an untyped
 * target object. The constructor fixes all three, read-only properties expose them, and any of
 * them may be null.
 */
using System;

namespace VelnoLin.Fundamentals.Security.Common
{
    public class OwsPrincipalAssignedEventArgs : EventArgs
    {
        private readonly IOwsPrincipal newPrincipal;
        private readonly IOwsPrincipal oldPrincipal;

        private readonly Object target;

        public OwsPrincipalAssignedEventArgs(IOwsPrincipal newPrincipal, IOwsPrincipal oldPrincipal, Object target)
        {
            this.newPrincipal = newPrincipal;
            this.oldPrincipal = oldPrincipal;
            this.target = target;
        }

        public IOwsPrincipal NewPrincipal { get { return newPrincipal; } }
        public IOwsPrincipal OldPrincipal { get { return oldPrincipal; } }

        public Object Target { get { return target; } }
    }
}
