using System;
using System.Runtime.Serialization;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// Thrown when decoding data fails.
    /// </summary>
    [Serializable]
    public class OwsDecodeException : OwsBaseException
    {
        public OwsDecodeException()
        {
        }

        public OwsDecodeException(string message) : base(message)
        {
        }

        public OwsDecodeException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected OwsDecodeException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
