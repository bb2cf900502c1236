using System;
using System.Runtime.Serialization;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// Thrown when required data is missing.
    /// </summary>
    [Serializable]
    public class OwsMissingDataException : OwsBaseException
    {
        /// <summary>
        /// Needed for runtime serialization: a serialized instance of this [Serializable] exception
        /// is rebuilt only through this constructor.
        /// </summary>
        public OwsMissingDataException()
        {
        }

        public OwsMissingDataException(string message) : base(message)
        {
        }

        public OwsMissingDataException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected OwsMissingDataException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
