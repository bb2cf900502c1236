using System;
using System.Runtime.Serialization;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// Thrown when deleting data fails.
    /// </summary>
    [Serializable]
    public class OwsDeleteException : OwsBaseException
    {
        public OwsDeleteException()
        {
        }

        public OwsDeleteException(string message) : base(message)
        {
        }

        public OwsDeleteException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected OwsDeleteException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
