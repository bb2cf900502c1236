using System;

namespace VelnoLin.Fundamentals.Security.Common
{
    /// <summary>
    /// Carries the principal before and after an assignment, together with the object it was
    /// assigned to.
    /// </summary>
    public class FenterixPrincipalAssignedEventArgs : EventArgs
    {
        private readonly IFenterixPrincipal newPrincipal;
        private readonly IFenterixPrincipal oldPrincipal;

        private readonly Object target;

        public IFenterixPrincipal NewPrincipal { get { return newPrincipal; } }
        public IFenterixPrincipal OldPrincipal { get { return oldPrincipal; } }

        public Object Target { get { return target; } }
    }
}
