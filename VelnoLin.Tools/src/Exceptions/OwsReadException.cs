using System;
using System.Runtime.Serialization;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// Thrown when reading data fails.
    /// </summary>
    [Serializable]
    public class OwsReadException : OwsBaseException
    {
        public OwsReadException()
        {
        }

        public OwsReadException(string message) : base(message)
        {
        }

        public OwsReadException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Deserialization rebuilds this [Serializable] exception only through this constructor;
        /// without it reading one back fails.
        /// </summary>
        protected OwsReadException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
