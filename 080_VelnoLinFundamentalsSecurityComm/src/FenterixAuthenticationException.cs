/*
 * Carries an AuthenticationFailureReason alongside the usual message and inner exception of an
 * authentication failure, so callers can branch on the reason instead of parsing text. Only a
 * constructor sets the reason, and it survives binary serialization because it is written and read
 * back under the same key.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Authentication;
using System.Security.Principal;

namespace VelnoLin.Fundamentals.Security.Common
{
    /// <summary>
    /// Represents FENTERIX authentication exceptions.
    /// </summary>
    [Serializable]
    public class OwsAuthenticationException : AuthenticationException
    {
        private AuthenticationFailureReason reason;

        /// <summary>
        /// Returns the Authentication failure reason.
        /// </summary>
        public AuthenticationFailureReason Reason
        {
            get
            {
                return reason;
            }
            private set
            {
                reason = value;
            }
        }
        /// <summary>
        /// <see cref="OwsAuthenticationException"/>
        /// </summary>
        public OwsAuthenticationException(AuthenticationFailureReason reason, String message)
            : base(message)
        {
            Reason = reason;
        }
        /// <summary>
        /// <see cref="OwsAuthenticationException"/> caused by another exception.
        /// </summary>
        public OwsAuthenticationException(AuthenticationFailureReason reason, String message, Exception innerException)
            : base(message, innerException)
        {
            Reason = reason;
        }
        protected OwsAuthenticationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Reads back the value that GetObjectData stored; the key must match the one written
            // there, or restoring the exception fails.
            Reason = (AuthenticationFailureReason)info.GetValue("Reason", typeof(AuthenticationFailureReason));
        }
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Added after the base data so that the serialization constructor can restore Reason.
            info.AddValue("Reason", Reason);
        }
    }
}
