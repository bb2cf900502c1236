using System;
using System.Runtime.Serialization;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// Thrown when a media base model that an operation needs (e.g. the parent or a referenced
    /// medium) cannot be found or loaded.
    /// </summary>
    [Serializable]
    public class MissingMbmException : OwsBaseException
    {
        public MissingMbmException()
        {
        }

        public MissingMbmException(string message) : base(message)
        {
        }

        public MissingMbmException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected MissingMbmException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
