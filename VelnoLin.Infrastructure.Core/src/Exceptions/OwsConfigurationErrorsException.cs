using System;
using System.Runtime.Serialization;

namespace VelnoLin.Infrastructure.Core.Exceptions
{
    /// <summary>
    /// Thrown when a configuration is missing or holds invalid values.
    /// </summary>
    [Serializable]
    public class OwsConfigurationErrorsException : OwsBaseException
    {
        /// <summary>
        /// Base exception constructors are forwarded; an inner exception can carry the cause from
        /// reading the configuration.
        /// </summary>
        public OwsConfigurationErrorsException()
        {
        }

        public OwsConfigurationErrorsException(string message) : base(message)
        {
        }

        public OwsConfigurationErrorsException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Needed to deserialize this [Serializable] exception.
        /// </summary>
        protected OwsConfigurationErrorsException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
