using System;
using System.Runtime.Serialization;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// Thrown when an argument has an invalid value; <see cref="ParamName"/> names the argument when the caller gives it.
    /// </summary>
    [Serializable]
    public class OwsInvalidArgumentException : OwsBaseException
    {
        public OwsInvalidArgumentException()
        {
        }

        public OwsInvalidArgumentException(string message) : base(message)
        {
        }

        public OwsInvalidArgumentException(string message, string paramName) : base(message)
        {
            ParamName = paramName;
        }

        public OwsInvalidArgumentException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected OwsInvalidArgumentException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            ParamName = info.GetString(nameof(ParamName));
        }

        /// <summary>The name of the invalid argument, or null.</summary>
        public string ParamName { get; }

        public override string Message =>
            string.IsNullOrEmpty(ParamName) ? base.Message : base.Message + " (Parameter '" + ParamName + "')";

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(nameof(ParamName), ParamName);
        }
    }
}
