using System;

namespace VelnoLin.Tools.TypeMapping
{
    /// <summary>
    /// Marks a type whose instances stay with the object that holds them and are not carried over
    /// when that object is mapped onto another (e.g. a filter or annotation of a frame whose view
    /// type changes).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, Inherited = true)]
    public sealed class NotMappableAttribute : Attribute
    {
    }

    public static class MappableExtensions
    {
        /// <summary>
        /// Whether <paramref name="instance"/> may be carried over by a mapping: any non-null object
        /// whose type is not marked <see cref="NotMappableAttribute"/>.
        /// </summary>
        public static bool IsMappable(this object instance)
        {
            return instance != null && !instance.GetType().IsDefined(typeof(NotMappableAttribute), true);
        }
    }
}
