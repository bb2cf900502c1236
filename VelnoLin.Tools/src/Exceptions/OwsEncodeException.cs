using System;
using System.Runtime.Serialization;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// Thrown when encoding data fails.
    /// </summary>
    [Serializable]
    public class OwsEncodeException : OwsBaseException
    {
        public OwsEncodeException()
        {
        }

        public OwsEncodeException(string message) : base(message)
        {
        }

        public OwsEncodeException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected OwsEncodeException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
