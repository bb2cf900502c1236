using System;

namespace VelnoLin.Tools.ParameterTypeSystem
{
    /// <summary>
    /// One choice of an <see cref="IEnumRuntimeParameter"/>: the value and the text shown for it.
    /// Two EnumValues are equal when their values are.
    /// </summary>
    public sealed class EnumValue : IEquatable<EnumValue>
    {
        public EnumValue(object value, string displayName)
        {
            Value = value;
            DisplayName = displayName;
        }

        public object Value { get; }

        public string DisplayName { get; }

        public bool Equals(EnumValue other) => other != null && Equals(Value, other.Value);

        public override bool Equals(object obj) => Equals(obj as EnumValue);

        public override int GetHashCode() => Value?.GetHashCode() ?? 0;

        public override string ToString() => DisplayName ?? Value?.ToString() ?? string.Empty;
    }
}
