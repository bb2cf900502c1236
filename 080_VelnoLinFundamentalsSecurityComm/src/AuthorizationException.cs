using System;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Principal;
using VelnoLin.Fundamentals.Security.Common;

namespace VelnoLin.Fundamentals.Security.Common
{
    /// <summary>
    /// Represents authorization exceptions.
    /// </summary>
    [Serializable]
    class AuthorizationException : Exception
    {
        /// <summary>
        /// <see cref="AuthorizationException"/>
        /// </summary>
        public AuthorizationException()
        {
        }
        /// <summary>
        /// <see cref="AuthorizationException"/>
        /// </summary>
        public AuthorizationException(String message)
            : base(message)
        {
        }
        /// <summary>
        /// <see cref="AuthorizationException"/>
        /// </summary>
        public AuthorizationException(String message, Exception innerException)
            : base(message, innerException)
        {
        }
        /// <summary>
        /// <see cref="AuthorizationException"/>
        /// </summary>
        protected AuthorizationException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
