using System;
using System.Runtime.Serialization;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// Thrown when an object is not of the expected type.
    /// </summary>
    [Serializable]
    public class OwsInvalidTypeException : OwsBaseException
    {
        /// <summary>
        /// Deserialization of this [Serializable] exception goes through this constructor; removing
        /// it makes reading a serialized instance fail.
        /// </summary>
        public OwsInvalidTypeException()
        {
        }

        public OwsInvalidTypeException(string message) : base(message)
        {
        }

        public OwsInvalidTypeException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected OwsInvalidTypeException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
