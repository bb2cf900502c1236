using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;

namespace VelnoLin.Business.Model.ExternalMetaData.Namespace
{
    /// <summary>
    /// The serializable streams of a metadata object: the XML of the object leaves them out, and each one that is
    /// set is stored as a chunk of its own, named by its place in the object (e.g. "Blobs.0.RawBlob").
    /// </summary>
    internal static class MetadataStreams
    {
        /// <summary>
        /// Bounds the recursion of Collect, so a cyclic object graph stops at this depth instead of
        /// overflowing the stack; slots deeper down are not found.
        /// </summary>
        private const int MaxDepth = 32;

        /// <summary>
        /// XmlSerializer built with overrides is not cached by the framework and each one generates
        /// an assembly, so one per type is kept here.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, XmlSerializer> Serializers = new ConcurrentDictionary<Type, XmlSerializer>();

        /// <summary>
        /// The XML serializer of the metadata type, leaving out every serializable stream property of the types it
        /// reaches.
        /// </summary>
        public static XmlSerializer SerializerFor(Type metadataType)
        {
            return Serializers.GetOrAdd(metadataType, type =>
            {
                var overrides = new XmlAttributeOverrides();
                // Each type is visited once, which also ends recursion on types that reach
                // themselves.
                var seen = new HashSet<Type>();
                AddStreamOverrides(type, overrides, seen);
                return new XmlSerializer(type, overrides);
            });
        }

        /// <summary>
        /// The serializable stream slots of the object, by their place in it.
        /// </summary>
        public static IList<Slot> SlotsOf(object metadata)
        {
            var slots = new List<Slot>();
            Collect(metadata, string.Empty, slots, 0);
            return slots;
        }

        private static void AddStreamOverrides(Type type, XmlAttributeOverrides overrides, HashSet<Type> seen)
        {
            // Arrays and generic collections are looked into through their element type; for a
            // dictionary, the last generic argument.
            type = ElementTypeOf(type);
            if (!IsWalked(type) || !seen.Add(type))
            {
                return;
            }

            foreach (var property in PropertiesOf(type))
            {
                if (property.PropertyType == typeof(SerializableStream))
                {
                    // Keyed by the declaring type, so an inherited stream property is ignored
                    // where it is declared.
                    overrides.Add(property.DeclaringType, property.Name, new XmlAttributes { XmlIgnore = true });
                }
                else
                {
                    AddStreamOverrides(property.PropertyType, overrides, seen);
                }
            }
        }

        private static void Collect(object instance, string place, List<Slot> slots, int depth)
        {
            if (instance == null || depth > MaxDepth || !IsWalked(instance.GetType()))
            {
                return;
            }

            foreach (var property in PropertiesOf(instance.GetType()))
            {
                // A top-level property is named alone; deeper ones are dotted, with list indexes,
                // e.g. "Blobs.0.RawBlob".
                var propertyPlace = place.Length == 0 ? property.Name : place + "." + property.Name;
                if (property.PropertyType == typeof(SerializableStream))
                {
                    // A read-only stream cannot be set back, so it gets no slot, though the XML
                    // still leaves it out.
                    if (property.CanWrite)
                    {
                        slots.Add(new Slot(propertyPlace, instance, property));
                    }

                    continue;
                }

                var value = property.GetValue(instance);
                // Arrays of primitives such as byte[] are not walked item by item; other lists add
                // the item index to the place.
                if (value is IList list && !(value is Array array && array.GetType().GetElementType()?.IsPrimitive == true))
                {
                    for (var index = 0; index < list.Count; index++)
                    {
                        // Null and framework items are skipped at the start of Collect, but still
                        // use up their index.
                        Collect(list[index], propertyPlace + "." + index, slots, depth + 1);
                    }
                }
                else
                {
                    Collect(value, propertyPlace, slots, depth + 1);
                }
            }
        }

        private static IEnumerable<PropertyInfo> PropertiesOf(Type type)
        {
            // Indexers are left out, as reading them needs arguments.
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(property => property.CanRead && property.GetIndexParameters().Length == 0);
        }

        private static Type ElementTypeOf(Type type)
        {
            if (type.IsArray)
            {
                return type.GetElementType();
            }

            if (type.IsGenericType && typeof(IEnumerable).IsAssignableFrom(type))
            {
                return type.GetGenericArguments().Last();
            }

            return type;
        }

        /// <summary>
        /// Only the program's own classes are looked into, not the framework's types.
        /// </summary>
        private static bool IsWalked(Type type)
        {
            // Leaves out value types, string, the stream type itself and types from the core
            // library and the assembly of Uri.
            return type != null && type.IsClass && type != typeof(string) && type.Assembly != typeof(object).Assembly
                   && type.Assembly != typeof(Uri).Assembly && type != typeof(SerializableStream);
        }

        internal sealed class Slot
        {
            private readonly object _owner;
            private readonly PropertyInfo _property;

            public Slot(string place, object owner, PropertyInfo property)
            {
                Place = place;
                _owner = owner;
                _property = property;
            }

            public string Place { get; }

            public SerializableStream Value
            {
                get => (SerializableStream)_property.GetValue(_owner);
                set => _property.SetValue(_owner, value);
            }
        }
    }
}
