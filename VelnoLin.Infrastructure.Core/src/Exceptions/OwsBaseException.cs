using System;
using System.Runtime.Serialization;

namespace VelnoLin.Infrastructure.Core.Exceptions
{
    /// <summary>
    /// Base of the program's own exceptions, so a handler can catch every one of them in one clause.
    /// </summary>
    [Serializable]
    public class OwsBaseException : Exception
    {
        public OwsBaseException()
        {
        }

        public OwsBaseException(string message) : base(message)
        {
        }

        public OwsBaseException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected OwsBaseException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
