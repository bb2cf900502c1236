using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Tools.TypeMapping
{
    /// <summary>
    /// Copies values between objects along maps defined with DefineMap. A copy applies every map
    /// whose source and destination types the two objects are instances of, in the order the maps
    /// were defined, so a map for a base type and one for a derived type both take part.
    /// </summary>
    public class TypeMapper
    {
        private readonly List<MapEntry> _maps = new List<MapEntry>();

        public ClassMap<T, T> DefineMap<T>() => DefineMap<T, T>();

        /// <summary>
        /// Defines a new map from TSrc to TDest; a second definition for the same pair replaces the
        /// first.
        /// </summary>
        public ClassMap<TSrc, TDest> DefineMap<TSrc, TDest>()
        {
            var map = new ClassMap<TSrc, TDest>();
            _maps.RemoveAll(entry => entry.SourceType == typeof(TSrc) && entry.DestinationType == typeof(TDest));
            _maps.Add(new MapEntry(typeof(TSrc), typeof(TDest), map,
                (src, dest) => map.Apply((TSrc)src, (TDest)dest),
                () => map.Constructor == null ? null : (Func<object, object>)(src => map.Constructor((TSrc)src))));
            return map;
        }

        /// <summary>
        /// Copies src onto dest along all matching maps and returns dest.
        /// </summary>
        public TDest Map<TSrc, TDest>(TSrc src, TDest dest)
        {
            if (src == null)
                throw new ArgumentNullException(nameof(src));
            if (dest == null)
                throw new ArgumentNullException(nameof(dest));

            List<MapEntry> maps = FindMaps(src, dest.GetType());
            if (maps.Count == 0)
                throw new InvalidOperationException($"No map is defined from '{src.GetType()}' to '{dest.GetType()}'.");

            object result = dest;
            foreach (MapEntry map in maps)
            {
                result = map.Apply(src, result);
            }

            return (TDest)result;
        }

        /// <summary>
        /// Makes a new T from src: through the Ctor of a matching map when one is given, else
        /// through the parameterless constructor of src's type; then copies src onto it.
        /// </summary>
        public T Map<T>(T src)
        {
            if (src == null)
                return src;

            List<MapEntry> maps = FindMaps(src, src.GetType()).Where(map => typeof(T).IsAssignableFrom(map.DestinationType) || map.DestinationType.IsAssignableFrom(src.GetType())).ToList();
            if (maps.Count == 0)
                throw new InvalidOperationException($"No map is defined for '{src.GetType()}'.");

            // The most derived map with a constructor decides how the copy is made.
            Func<object, object> constructor = maps.Select(map => map.GetConstructor()).LastOrDefault(ctor => ctor != null);
            object created = constructor != null ? constructor(src) : Activator.CreateInstance(src.GetType(), true);

            // A map with its own constructor builds the whole copy; only maps without one add to it.
            if (constructor != null)
                return (T)created;

            foreach (MapEntry map in maps)
            {
                created = map.Apply(src, created);
            }

            return (T)created;
        }

        private List<MapEntry> FindMaps(object src, Type destinationType)
        {
            return _maps.Where(map => map.SourceType.IsInstanceOfType(src) && map.DestinationType.IsAssignableFrom(destinationType)).ToList();
        }

        private sealed class MapEntry
        {
            private readonly Func<object, object, object> _apply;
            private readonly Func<Func<object, object>> _constructor;

            public MapEntry(Type sourceType, Type destinationType, object map, Func<object, object, object> apply, Func<Func<object, object>> constructor)
            {
                SourceType = sourceType;
                DestinationType = destinationType;
                Map = map;
                _apply = apply;
                _constructor = constructor;
            }

            public Type SourceType { get; }

            public Type DestinationType { get; }

            public object Map { get; }

            public object Apply(object src, object dest) => _apply(src, dest);

            /// <summary>
            /// Read when a copy is made, so a Ctor added after DefineMap is seen.
            /// </summary>
            public Func<object, object> GetConstructor() => _constructor();
        }
    }
}
