using System;
using System.Runtime.Serialization;

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// Thrown when a required argument of a service call is missing or invalid.
    /// </summary>
    [Serializable]
    public class FenterixInvalidArgumentException : OwsInvalidArgumentException
    {
        public FenterixInvalidArgumentException()
        {
        }

        public FenterixInvalidArgumentException(string message) : base(message)
        {
        }

        public FenterixInvalidArgumentException(string message, string paramName) : base(message, paramName)
        {
        }

        public FenterixInvalidArgumentException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected FenterixInvalidArgumentException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
