using System;
using System.Diagnostics;

namespace VelnoLin.Fundamentals.Security.Common
{
    /// <summary>
    /// Provides data for the <see cref="OwsSecurityContext.SecurityViolation" /> event.
    /// </summary>
    public class SecurityViolationArgs
        : EventArgs
    {

        /// <summary>
        /// Defaults to the frame that called RaiseSecurityViolation when the raiser supplies none.
        /// </summary>
        private StackFrame _Source;
        private String _Reason;
        /// <summary>
        /// Starts false. RaiseSecurityViolation returns the final value, so any handler can claim
        /// the violation.
        /// </summary>
        private Boolean _Handled;

        /// <summary>
        /// Gets or sets the stack frame where the violation originated.
        /// </summary>
        public StackFrame Source
        {
            get => _Source;
            set => _Source = value;
        }

        /// <summary>
        /// Gets or sets the reason for the violation.
        /// </summary>
        public String Reason
        {
            get => _Reason;
            set => _Reason = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the violation was handled.
        /// </summary>
        public Boolean Handled
        {
            get => _Handled;
            set => _Handled = value;
        }

    }
}
