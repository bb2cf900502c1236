using System;
using System.Runtime.Serialization;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// Thrown when a required file does not exist.
    /// </summary>
    [Serializable]
    public class OwsMissingFileException : OwsBaseException
    {
        /// <summary>
        /// Runtime serialization rebuilds this [Serializable] exception through this constructor;
        /// without it, deserializing an instance fails.
        /// </summary>
        public OwsMissingFileException()
        {
        }

        public OwsMissingFileException(string message) : base(message)
        {
        }

        public OwsMissingFileException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected OwsMissingFileException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
