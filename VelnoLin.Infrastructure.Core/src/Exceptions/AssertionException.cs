using System;
using System.Runtime.Serialization;

namespace VelnoLin.Infrastructure.Core.Exceptions
{
    /// <summary>
    /// Thrown by <see cref="VelnoLin.Infrastructure.Core.Assertions.Assertion"/> when a checked condition does not hold.
    /// </summary>
    [Serializable]
    public class AssertionException : OwsBaseException
    {
        /// <summary>
        /// Base exception constructors are all forwarded, so callers may pass a message, an inner
        /// exception, or neither.
        /// </summary>
        public AssertionException()
        {
        }

        public AssertionException(string message) : base(message)
        {
        }

        public AssertionException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Needed to deserialize this [Serializable] exception.
        /// </summary>
        protected AssertionException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
