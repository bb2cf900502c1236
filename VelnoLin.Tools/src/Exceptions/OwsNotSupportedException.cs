using System;
using System.Runtime.Serialization;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// Thrown when an operation or value is not supported.
    /// </summary>
    [Serializable]
    public class OwsNotSupportedException : OwsBaseException
    {
        public OwsNotSupportedException()
        {
        }

        public OwsNotSupportedException(string message) : base(message)
        {
        }

        public OwsNotSupportedException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Runtime serialization uses this constructor to rebuild the [Serializable] exception;
        /// deserializing fails if it is removed.
        /// </summary>
        protected OwsNotSupportedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
