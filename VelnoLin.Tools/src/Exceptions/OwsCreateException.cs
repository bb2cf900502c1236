using System;
using System.Runtime.Serialization;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// Thrown when creating an item fails.
    /// </summary>
    [Serializable]
    public class OwsCreateException : OwsBaseException
    {
        public OwsCreateException()
        {
        }

        public OwsCreateException(string message) : base(message)
        {
        }

        public OwsCreateException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected OwsCreateException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
