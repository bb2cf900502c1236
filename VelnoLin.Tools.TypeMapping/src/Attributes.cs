using System;

namespace VelnoLin.Tools.TypeMapping
{
    /// <summary>
    /// Marks the static method of a type that defines the type's maps (DefineMap calls).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    public sealed class MapperInitializationAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks the static property or field that holds a type's mapper.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = false)]
    public sealed class MapperAttribute : Attribute
    {
    }

    /// <summary>
    /// Names the key under which a media frame type is stored, so stored frames find their type
    /// again after the type is renamed or moved.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class MediaFrameDtoTypeKeyAttribute : Attribute
    {
        public MediaFrameDtoTypeKeyAttribute(string key)
        {
            if (string.IsNullOrEmpty(key))
                throw new ArgumentException("Value cannot be null or empty.", nameof(key));

            Key = key;
        }

        public string Key { get; }
    }
}
