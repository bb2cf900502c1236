using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Evvovik.Sidexis.Business.Common.Contracts.Tools
{
    /// <summary>
    /// A dictionary that the <see cref="XmlSerializer"/> can write and read, so it can be a member of
    /// an XML-stored configuration. Each entry is written as
    /// <c>&lt;item&gt;&lt;key&gt;..&lt;/key&gt;&lt;value&gt;..&lt;/value&gt;&lt;/item&gt;</c>.
    /// </summary>
    [Serializable]
    [XmlRoot("dictionary")]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        private const string ItemElementName = "item";
        private const string KeyElementName = "key";
        private const string ValueElementName = "value";

        public SerializableDictionary()
        {
        }

        public SerializableDictionary(IDictionary<TKey, TValue> dictionary)
            : base(dictionary)
        {
        }

        protected SerializableDictionary(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public XmlSchema GetSchema()
        {
            // IXmlSerializable expects null here; the format is defined only by ReadXml and
            // WriteXml.
            return null;
        }

        /// <summary>
        /// Adds the entries read from the reader to the ones already present; a repeated key keeps the
        /// last value read.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));

            // IsEmptyElement must be read before Read moves past the start tag. An empty
            // dictionary element leaves the present entries unchanged.
            var wasEmpty = reader.IsEmptyElement;
            reader.Read();
            if (wasEmpty)
            {
                return;
            }

            reader.MoveToContent();
            // Stopping at None as well as at the wrapper's end tag ends the loop when the input
            // runs out.
            while (reader.NodeType != XmlNodeType.EndElement && reader.NodeType != XmlNodeType.None)
            {
                // Anything but an item element, such as a comment or an unknown element, is
                // skipped instead of failing the read.
                if (reader.NodeType != XmlNodeType.Element || reader.LocalName != ItemElementName)
                {
                    reader.Skip();
                    reader.MoveToContent();
                    continue;
                }

                reader.ReadStartElement(ItemElementName);
                reader.MoveToContent();

                // Inside each item the key must come before the value, the order WriteXml writes
                // them.
                reader.ReadStartElement(KeyElementName);
                var key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.MoveToContent();

                reader.ReadStartElement(ValueElementName);
                var value = (TValue)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.MoveToContent();

                // The indexer rather than Add, so a repeated key overwrites instead of throwing.
                this[key] = value;

                reader.ReadEndElement();
                reader.MoveToContent();
            }

            // Consumes the wrapper's end tag so the caller's reader continues after the
            // dictionary.
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));
            // Mapping the empty prefix to the empty namespace keeps the serializer from adding xsi
            // and xsd declarations to every key and value.
            var noNamespaces = new XmlSerializerNamespaces();
            noNamespaces.Add(string.Empty, string.Empty);

            // No wrapper element is written here; the caller writes the dictionary's start and end
            // tags.
            foreach (var pair in this)
            {
                writer.WriteStartElement(ItemElementName);

                writer.WriteStartElement(KeyElementName);
                keySerializer.Serialize(writer, pair.Key, noNamespaces);
                writer.WriteEndElement();

                writer.WriteStartElement(ValueElementName);
                valueSerializer.Serialize(writer, pair.Value, noNamespaces);
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
        }
    }
}
