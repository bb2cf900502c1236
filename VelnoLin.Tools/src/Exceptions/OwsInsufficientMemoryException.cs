using System;
using System.Runtime.Serialization;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// Thrown when not enough memory is available for an operation.
    /// </summary>
    [Serializable]
    public class OwsInsufficientMemoryException : OwsBaseException
    {
        public OwsInsufficientMemoryException()
        {
        }

        public OwsInsufficientMemoryException(string message) : base(message)
        {
        }

        public OwsInsufficientMemoryException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected OwsInsufficientMemoryException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
