using System;
using System.Runtime.Serialization;

namespace VelnoLin.Infrastructure.Core.Exceptions
{
    /// <summary>
    /// Thrown when a state the code relies on (an assertion) does not hold.
    /// </summary>
    [Serializable]
    public class OwsAssertionFailedException : AssertionException
    {
        public OwsAssertionFailedException()
        {
        }

        public OwsAssertionFailedException(string message) : base(message)
        {
        }

        public OwsAssertionFailedException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected OwsAssertionFailedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
