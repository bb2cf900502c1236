using System;
using System.Runtime.Serialization;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// Thrown when a requested element does not exist.
    /// </summary>
    [Serializable]
    public class OwsElementNotFoundException : OwsBaseException
    {
        public OwsElementNotFoundException()
        {
        }

        public OwsElementNotFoundException(string message) : base(message)
        {
        }

        public OwsElementNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected OwsElementNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
