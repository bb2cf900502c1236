using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace VelnoLin.Tools.TypeMapping
{
    public partial class GenericTypeMapper
    {
        /// <summary>
        /// Defines a map named by its type version and alias (the stored type name). The mapper
        /// generates no object ids of its own: a map with <paramref name="skipIdGeneration"/> keeps the
        /// mapped object's own identity (for example its mapped Guid), which is what every map here
        /// does. The write map of the type is its highest version unless another map is marked for
        /// writing.
        /// </summary>
        public MetaDataMap<T> DefineMap<T>(int typeVersion, string typeVersionAlias, bool skipIdGeneration = false, bool isWriteMap = false)
        {
            return DefineMap<T>(typeVersion, typeVersionAlias, isWriteMap);
        }

        /// <summary>
        /// Whether a map is defined for objects of the given type.
        /// </summary>
        internal bool HasMapFor(Type type)
        {
            return type != null && _maps.Any(map => map.MappedType.IsAssignableFrom(type));
        }
    }

    public partial class MetaDataMap<T>
    {
        private readonly List<Action<T, MetaObject>> _writeSteps = new List<Action<T, MetaObject>>();
        private readonly List<Action<MetaObject, T>> _readSteps = new List<Action<MetaObject, T>>();

        /// <summary>
        /// The mapper that defined this map; nested objects with maps of their own are written and
        /// read through it.
        /// </summary>
        internal GenericTypeMapper Owner { get; set; }

        /// <summary>
        /// Stores the property under the given name (instead of the property's own name) and sets it
        /// again from that name when read; the property may be non-public.
        /// </summary>
        public MetaDataMap<T> Prop<TProperty, TStored>(Expression<Func<T, TProperty>> property, string storedName)
            where TProperty : TStored
        {
            if (property == null)
                throw new ArgumentNullException(nameof(property));
            if (string.IsNullOrEmpty(storedName))
                throw new ArgumentException("Value cannot be null or empty.", nameof(storedName));

            Func<T, TProperty> getter = property.Compile();
            string propertyName = PropertyAccess.GetPropertyName(property);

            _writeSteps.Add((source, metaObject) => metaObject.SetValue(storedName, ToStored(getter(source))));
            _readSteps.Add((metaObject, target) =>
            {
                if (metaObject.ContainsKey(storedName))
                    PropertyAccess.SetIfWritable(target, propertyName, FromStored(metaObject.GetValue<object>(storedName, null)));
            });
            return this;
        }

        /// <summary>
        /// Stores the items of a collection property (each item through its own map when it has
        /// one). When read, the collection the target already holds is cleared and refilled; a
        /// read-only collection is replaced through the property's setter instead.
        /// </summary>
        public MetaDataMap<T> List<TItem, TStored>(Expression<Func<T, IEnumerable<TItem>>> property)
            where TItem : TStored
        {
            if (property == null)
                throw new ArgumentNullException(nameof(property));

            Func<T, IEnumerable<TItem>> getter = property.Compile();
            string name = PropertyAccess.GetPropertyName(property);

            _writeSteps.Add((source, metaObject) =>
            {
                IEnumerable<TItem> items = getter(source);
                metaObject.SetValue(name, items?.Select(item => ToStored(item)).ToList());
            });
            _readSteps.Add((metaObject, target) =>
            {
                if (!(metaObject.GetValue<object>(name, null) is IEnumerable stored))
                    return;

                List<TItem> items = stored.Cast<object>().Select(FromStored).Cast<TItem>().ToList();
                if (getter(target) is ICollection<TItem> collection && !collection.IsReadOnly)
                {
                    collection.Clear();
                    foreach (TItem item in items)
                        collection.Add(item);
                }
                else
                {
                    PropertyAccess.SetIfWritable(target, name, items);
                }
            });
            return this;
        }

        /// <summary>
        /// As <see cref="List{TItem, TStored}"/>, storing the items as their own type.
        /// </summary>
        public MetaDataMap<T> List<TItem>(Expression<Func<T, IEnumerable<TItem>>> property)
        {
            return List<TItem, TItem>(property);
        }

        /// <summary>
        /// Runs the first action (object to stored form) when written and the second (stored form
        /// to object) when read, after the properties; either may be null.
        /// </summary>
        public MetaDataMap<T> Action(Action<T, MetaObject> write, Action<MetaObject, T> read)
        {
            if (write != null)
                _writeSteps.Add(write);
            if (read != null)
                _readSteps.Add(read);
            return this;
        }

        private void WriteSteps(T source, MetaObject metaObject)
        {
            foreach (Action<T, MetaObject> step in _writeSteps)
                step(source, metaObject);
        }

        private void ReadSteps(MetaObject metaObject, T target)
        {
            foreach (Action<MetaObject, T> step in _readSteps)
                step(metaObject, target);
        }

        /// <summary>
        /// A value with a map of its own is stored as its MetaObject; any other value as it is.
        /// </summary>
        private object ToStored(object value)
        {
            if (value == null || value is MetaObject || Owner == null || !Owner.HasMapFor(value.GetType()))
                return value;

            return Owner.Map(value);
        }

        private object FromStored(object value)
        {
            if (value is MetaObject metaObject && Owner != null && !string.IsNullOrEmpty(metaObject.MapIdentifier))
                return Owner.Map<object>(metaObject);

            return value;
        }
    }

    /// <summary>
    /// Reading stored values by key alone, or mapped back through a mapper.
    /// </summary>
    public static class MetaObjectValueExtensions
    {
        /// <summary>
        /// The value stored under key, or the default of T when nothing is stored there.
        /// </summary>
        public static T GetValue<T>(this MetaObject metaObject, string key)
        {
            if (metaObject == null)
                throw new ArgumentNullException(nameof(metaObject));

            return metaObject.GetValue(key, default(T));
        }

        /// <summary>
        /// The value stored under key; a value stored as a MetaObject is read back into a T with
        /// the mapper. The default of T when nothing is stored there.
        /// </summary>
        public static T GetValue<T>(this MetaObject metaObject, string key, GenericTypeMapper mapper)
        {
            if (metaObject == null)
                throw new ArgumentNullException(nameof(metaObject));

            object value = metaObject.GetValue<object>(key, null);
            if (value is MetaObject stored && typeof(T) != typeof(MetaObject) && mapper != null)
                return mapper.Map<T>(stored);

            return value == null ? default(T) : (T)value;
        }
    }
}
