using System;
using System.Runtime.Serialization;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Tools
{
    /// <summary>
    /// Thrown when adding media to a workspace is discarded, so the caller stops the add without treating it as a fault of the data.
    /// </summary>
    [Serializable]
    public class OwsDiscardAddMediaException : OwsBaseException
    {
        public OwsDiscardAddMediaException()
        {
        }

        public OwsDiscardAddMediaException(string message) : base(message)
        {
        }

        public OwsDiscardAddMediaException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected OwsDiscardAddMediaException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
