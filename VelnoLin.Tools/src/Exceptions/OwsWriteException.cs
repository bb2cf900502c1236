using System;
using System.Runtime.Serialization;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// Thrown when writing data fails.
    /// </summary>
    [Serializable]
    public class OwsWriteException : OwsBaseException
    {
        public OwsWriteException()
        {
        }

        public OwsWriteException(string message) : base(message)
        {
        }

        public OwsWriteException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Needed by runtime serialization to rebuild this [Serializable] exception; without it
        /// deserializing an instance fails.
        /// </summary>
        protected OwsWriteException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
