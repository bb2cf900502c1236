using System;
using System.Linq.Expressions;
using System.Runtime.Serialization;

namespace VelnoLin.Infrastructure.Core.Exceptions
{
    /// <summary>
    /// Thrown when a value is invalid; names the value and keeps the rejected value.
    /// </summary>
    [Serializable]
    public class OwsInvalidValueException : OwsBaseException
    {
        public OwsInvalidValueException()
        {
        }

        public OwsInvalidValueException(string message) : base(message)
        {
        }

        public OwsInvalidValueException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// <paramref name="valueName"/> names the value (one or several, comma separated),
        /// <paramref name="value"/> is the rejected value (may be null).
        /// </summary>
        public OwsInvalidValueException(string valueName, object value, string message) : base(message)
        {
            ValueName = valueName;
            Value = value;
        }

        /// <summary>Same as the named overload; the name is read from the lambda (<c>() => image</c>).</summary>
        public OwsInvalidValueException(Expression<Func<object>> valueExpression, object value, string message)
            : this(valueExpression == null ? null : ExpressionMemberName.Of(valueExpression), value, message)
        {
        }

        protected OwsInvalidValueException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            ValueName = info.GetString(nameof(ValueName));
        }

        /// <summary>The name of the invalid value.</summary>
        public string ValueName { get; }

        /// <summary>The invalid value; not serialized.</summary>
        [field: NonSerialized]
        public object Value { get; }

        public override string Message =>
            string.IsNullOrEmpty(ValueName) ? base.Message : base.Message + " (Value '" + ValueName + "')";

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(nameof(ValueName), ValueName);
        }
    }
}
