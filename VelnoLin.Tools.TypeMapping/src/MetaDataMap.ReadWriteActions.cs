using System;
using System.Linq.Expressions;

namespace VelnoLin.Tools.TypeMapping
{
    public partial class MetaDataMap<T>
    {
        /// <summary>
        /// Runs the action when a stored form is read back into a T, after the properties and in
        /// the order the read steps were defined.
        /// </summary>
        public MetaDataMap<T> ActionTo(Action<MetaObject, T> read)
        {
            if (read == null)
                throw new ArgumentNullException(nameof(read));

            return Action(null, read);
        }

        /// <summary>
        /// Runs the action when a T is written to its stored form, after the properties, so it can
        /// store values of its own.
        /// </summary>
        public MetaDataMap<T> ActionFrom(Action<T, MetaObject> write)
        {
            if (write == null)
                throw new ArgumentNullException(nameof(write));

            return Action(write, null);
        }
    }

    /// <summary>
    /// Reading a stored property value by the property it was stored for.
    /// </summary>
    public static class MetaObjectPropertyValueExtensions
    {
        /// <summary>
        /// The value stored for the selected property (under the property's name, as Prop stores
        /// it), read back through the mapper; the default of TProperty when nothing is stored.
        /// </summary>
        public static TProperty GetValue<TProperty>(this MetaObject metaObject, Expression<Func<TProperty>> property, GenericTypeMapper mapper)
        {
            if (property == null)
                throw new ArgumentNullException(nameof(property));

            return metaObject.GetValue<TProperty>(PropertyAccess.GetPropertyName(property), mapper);
        }
    }
}
