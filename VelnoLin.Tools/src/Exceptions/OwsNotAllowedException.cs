using System;
using System.Runtime.Serialization;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// Thrown when an operation is not allowed.
    /// </summary>
    [Serializable]
    public class OwsNotAllowedException : OwsBaseException
    {
        public OwsNotAllowedException()
        {
        }

        /// <summary>
        /// Deserializing this [Serializable] exception needs this constructor; runtime
        /// serialization fails to rebuild an instance without it.
        /// </summary>
        public OwsNotAllowedException(string message) : base(message)
        {
        }

        public OwsNotAllowedException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected OwsNotAllowedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
