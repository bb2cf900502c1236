using System.Collections.Generic;

namespace VelnoLin.Tools.ParameterTypeSystem
{
    /// <summary>
    /// One adjustable parameter of an object described by a <see cref="MetaType"/>.
    /// </summary>
    public interface IRuntimeParameter
    {
        string Name { get; }

        /// <summary>False for parameters that are shown but cannot be changed.</summary>
        bool CanSet { get; }

        object GetValue();

        void SetValue(object value);
    }

    public interface IDoubleRuntimeParameter : IRuntimeParameter
    {
    }

    public interface IIntegerRuntimeParameter : IRuntimeParameter
    {
    }

    public interface IBooleanRuntimeParameter : IRuntimeParameter
    {
    }

    public interface IStringRuntimeParameter : IRuntimeParameter
    {
        new string GetValue();

        void SetValue(string value);
    }

    /// <summary>
    /// A parameter taking one of a fixed set of values; GetValue returns the current one as an
    /// <see cref="EnumValue"/> of <see cref="Values"/>.
    /// </summary>
    public interface IEnumRuntimeParameter : IRuntimeParameter
    {
        IReadOnlyList<EnumValue> Values { get; }
    }
}
