using System;
using System.Runtime.Serialization;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// Thrown when data has an invalid content or format.
    /// </summary>
    [Serializable]
    public class OwsInvalidDataException : OwsBaseException
    {
        /// <summary>
        /// Runtime serialization calls this constructor when deserializing; without it this
        /// [Serializable] type cannot be read back.
        /// </summary>
        public OwsInvalidDataException()
        {
        }

        public OwsInvalidDataException(string message) : base(message)
        {
        }

        public OwsInvalidDataException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected OwsInvalidDataException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
