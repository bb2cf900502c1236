using System;

namespace Evvovik.Installation.Common.Attributes
{
    /// <summary>
    /// Marks a logger parameter or property that the container fills with the logger of <see cref="LoggerType"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class InjectLoggerAttribute : Attribute
    {
        public InjectLoggerAttribute()
            : this(LoggerType.Default)
        {
        }

        public InjectLoggerAttribute(LoggerType loggerType)
        {
            LoggerType = loggerType;
        }

        public LoggerType LoggerType { get; }
    }
}
