using System;
using System.Runtime.Serialization;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// Thrown when data that must be unique already exists.
    /// </summary>
    [Serializable]
    public class OwsDuplicateDataException : OwsBaseException
    {
        public OwsDuplicateDataException()
        {
        }

        public OwsDuplicateDataException(string message) : base(message)
        {
        }

        public OwsDuplicateDataException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected OwsDuplicateDataException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
