using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace VelnoLin.Tools.TypeMapping
{
    /// <summary>
    /// Turns objects into <see cref="MetaObject"/>s and back along versioned maps. Each map is
    /// registered under an identifier and a version; an object is written with the map marked for
    /// writing (the last one so marked, else the highest version of its type) and read back with
    /// the map whose identifier and version the MetaObject carries, so data written by an older
    /// version stays readable.
    /// </summary>
    public partial class GenericTypeMapper
    {
        private readonly List<IMetaDataMap> _maps = new List<IMetaDataMap>();

        public MetaDataMap<T> DefineMap<T>(int version, string mapIdentifier, bool isWriteMap)
        {
            if (string.IsNullOrEmpty(mapIdentifier))
                throw new ArgumentException("Value cannot be null or empty.", nameof(mapIdentifier));

            if (_maps.Any(map => map.Version == version && map.MapIdentifier == mapIdentifier))
                throw new InvalidOperationException($"A map '{mapIdentifier}' version {version} is already defined.");

            var created = new MetaDataMap<T>(version, mapIdentifier, isWriteMap) { Owner = this };
            _maps.Add(created);
            return created;
        }

        public MetaObject Map(object source)
        {
            if (source == null)
                return null;

            IMetaDataMap map = FindWriteMap(source.GetType());
            return map.Write(source);
        }

        public T Map<T>(MetaObject metaObject)
        {
            if (metaObject == null)
                return default;

            IMetaDataMap map = _maps.FirstOrDefault(candidate => candidate.MapIdentifier == metaObject.MapIdentifier && candidate.Version == metaObject.Version);
            if (map == null)
                throw new InvalidOperationException($"No map '{metaObject.MapIdentifier}' version {metaObject.Version} is defined.");

            return (T)map.Read(metaObject);
        }

        private IMetaDataMap FindWriteMap(Type type)
        {
            List<IMetaDataMap> candidates = _maps.Where(map => map.MappedType.IsAssignableFrom(type)).ToList();
            if (candidates.Count == 0)
                throw new InvalidOperationException($"No map is defined for '{type}'.");

            return candidates.LastOrDefault(map => map.IsWriteMap) ?? candidates.OrderBy(map => map.Version).Last();
        }
    }

    internal interface IMetaDataMap
    {
        Type MappedType { get; }

        int Version { get; }

        string MapIdentifier { get; }

        bool IsWriteMap { get; }

        MetaObject Write(object source);

        object Read(MetaObject metaObject);
    }

    /// <summary>
    /// Gives a map's Ctor the stored values, read by the property they were stored for.
    /// </summary>
    public interface IMetaValueSource<T>
    {
        TProperty GetValue<TProperty>(Expression<Func<T, TProperty>> property);
    }

    /// <summary>
    /// One version of the stored form of T: the properties stored, and how a T is made when read
    /// back (Ctor, else its parameterless constructor).
    /// </summary>
    public partial class MetaDataMap<T> : IMetaDataMap
    {
        private readonly List<KeyValuePair<string, Func<T, object>>> _properties = new List<KeyValuePair<string, Func<T, object>>>();
        private Func<IMetaValueSource<T>, T> _constructor;

        internal MetaDataMap(int version, string mapIdentifier, bool isWriteMap)
        {
            Version = version;
            MapIdentifier = mapIdentifier;
            IsWriteMap = isWriteMap;
        }

        public Type MappedType => typeof(T);

        public int Version { get; }

        public string MapIdentifier { get; }

        public bool IsWriteMap { get; }

        public MetaDataMap<T> Ctor(Func<IMetaValueSource<T>, T> constructor)
        {
            _constructor = constructor ?? throw new ArgumentNullException(nameof(constructor));
            return this;
        }

        public MetaDataMap<T> Prop<TProperty>(Expression<Func<T, TProperty>> property)
        {
            if (property == null)
                throw new ArgumentNullException(nameof(property));

            Func<T, TProperty> getter = property.Compile();
            _properties.Add(new KeyValuePair<string, Func<T, object>>(PropertyAccess.GetPropertyName(property), source => getter(source)));
            return this;
        }

        /// <summary>
        /// As <see cref="Prop{TProperty}"/>, naming the type the value is stored as (the property's
        /// type or one it derives from).
        /// </summary>
        public MetaDataMap<T> Prop<TProperty, TStored>(Expression<Func<T, TProperty>> property)
            where TProperty : TStored
        {
            return Prop(property);
        }

        MetaObject IMetaDataMap.Write(object source)
        {
            var metaObject = new MetaObject(MapIdentifier, Version);
            foreach (KeyValuePair<string, Func<T, object>> property in _properties)
            {
                metaObject.SetValue(property.Key, ToStored(property.Value((T)source)));
            }

            WriteSteps((T)source, metaObject);
            return metaObject;
        }

        /// <summary>
        /// Builds the object, then sets every stored property that has a setter; values the
        /// constructor already took are set again with the same value.
        /// </summary>
        object IMetaDataMap.Read(MetaObject metaObject)
        {
            object target = _constructor != null
                ? _constructor(new ValueSource(metaObject))
                : Activator.CreateInstance(typeof(T), true);

            foreach (KeyValuePair<string, Func<T, object>> property in _properties)
            {
                if (metaObject.ContainsKey(property.Key))
                    PropertyAccess.SetIfWritable(target, property.Key, FromStored(metaObject.GetValue<object>(property.Key, null)));
            }

            ReadSteps(metaObject, (T)target);
            return target;
        }

        private sealed class ValueSource : IMetaValueSource<T>
        {
            private readonly MetaObject _metaObject;

            public ValueSource(MetaObject metaObject)
            {
                _metaObject = metaObject;
            }

            public TProperty GetValue<TProperty>(Expression<Func<T, TProperty>> property)
            {
                string name = PropertyAccess.GetPropertyName(property);
                if (!_metaObject.ContainsKey(name))
                    throw new InvalidOperationException($"Map '{_metaObject.MapIdentifier}' version {_metaObject.Version} holds no value for '{name}'.");

                return _metaObject.GetValue<TProperty>(name, default);
            }
        }
    }
}
