using System;

namespace Evvovik.Presentation.Export.Configuration
{
    /// <summary>
    /// Gives an enum member the fixed string under which it is stored.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class StringValueAttribute : Attribute
    {
        public StringValueAttribute(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }
}
