using System;
using System.Runtime.Serialization;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// Thrown when an operation is not valid in the object's current state.
    /// </summary>
    [Serializable]
    public class OwsInvalidOperationException : OwsBaseException
    {
        public OwsInvalidOperationException()
        {
        }

        public OwsInvalidOperationException(string message) : base(message)
        {
        }

        public OwsInvalidOperationException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected OwsInvalidOperationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
