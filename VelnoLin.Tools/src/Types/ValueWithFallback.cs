using System;

namespace VelnoLin.Tools.Types
{
    /// <summary>
    /// A value that may be known, with a fallback to use when it is not (for example a pose taken
    /// from the acquisition, else the device's default pose). Value is the known value, else the
    /// fallback; with neither, reading Value throws.
    /// </summary>
    public struct ValueWithFallback<T> where T : struct
    {
        private readonly T? _value;
        private readonly T? _fallback;

        public ValueWithFallback(T? value, T? fallback)
        {
            _value = value;
            _fallback = fallback;
        }

        /// <summary>True when Value can be read (a known value or a fallback).</summary>
        public bool HasValue => _value.HasValue || _fallback.HasValue;

        /// <summary>True when Value comes from the fallback because no value is known.</summary>
        public bool IsFallback => !_value.HasValue && _fallback.HasValue;

        public T? OwnValue => _value;

        public T? Fallback => _fallback;

        public T Value
        {
            get
            {
                if (_value.HasValue)
                    return _value.Value;
                if (_fallback.HasValue)
                    return _fallback.Value;

                throw new InvalidOperationException($"Neither a value nor a fallback of {typeof(T).Name} is set.");
            }
        }

        public override string ToString() =>
            _value.HasValue ? _value.Value.ToString() : _fallback.HasValue ? _fallback.Value + " (fallback)" : "(none)";
    }
}
