using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace VelnoLin.Business.Model.Configuration
{
    /// <summary>
    /// Turns configuration objects into bytes and back (XML, UTF-8), as the categorized configuration
    /// stores them. A root element name may be given, so that several classes of one configuration
    /// (its versions, which share a type identifier) read and write the same data.
    /// </summary>
    public class CategorizedConfigurationSerializer
    {
        private static readonly ConcurrentDictionary<Tuple<Type, string>, XmlSerializer> Serializers =
            new ConcurrentDictionary<Tuple<Type, string>, XmlSerializer>();

        public byte[] Serialize(object value)
        {
            return Serialize(value, null);
        }

        /// <summary>
        /// The value's XML, with <paramref name="rootElementName"/> (when given) as its root element.
        /// </summary>
        public byte[] Serialize(object value, string rootElementName)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));

            var settings = new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true };
            using (var stream = new MemoryStream())
            {
                using (var writer = XmlWriter.Create(stream, settings))
                {
                    GetSerializer(value.GetType(), rootElementName).Serialize(writer, value);
                }

                return stream.ToArray();
            }
        }

        public object Deserialize(byte[] data, Type type)
        {
            return Deserialize(data, type, null);
        }

        /// <summary>
        /// Reads an object of <paramref name="type"/> from data written by <see cref="Serialize(object, string)"/>
        /// with the same root element name. Elements the type does not have are skipped, and members the data
        /// does not hold keep the values the type's constructor gives them. Data that is no such XML throws
        /// <see cref="InvalidOperationException"/>.
        /// </summary>
        public object Deserialize(byte[] data, Type type, string rootElementName)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));
            if (type == null)
                throw new ArgumentNullException(nameof(type));

            using (var stream = new MemoryStream(data, false))
            using (var reader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                return GetSerializer(type, rootElementName).Deserialize(reader);
            }
        }

        private static XmlSerializer GetSerializer(Type type, string rootElementName)
        {
            // A serializer built with a root override makes a new assembly on every construction, so each
            // one is kept.
            return Serializers.GetOrAdd(
                Tuple.Create(type, rootElementName ?? string.Empty),
                key => string.IsNullOrEmpty(rootElementName)
                    ? new XmlSerializer(type)
                    : new XmlSerializer(type, new XmlRootAttribute(rootElementName)));
        }
    }
}
