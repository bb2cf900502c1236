using System;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;
using System.Globalization;

namespace SIDEXISNG
{
    /// <summary>
    /// This class wraps a boolean.  Its XML form is always uppercase.
    /// </summary>
    [Serializable]
    public class UpperCaseBool : IXmlSerializable
    {
        /// <summary>
        /// Which value is the wrapper representing?
        /// </summary>
        private bool _value;

        /// <summary>
        /// Unwrap a boolean wrapped in an UpperCaseBool.
        /// </summary>
        public static implicit operator bool(UpperCaseBool ucb)
        {
            // Throws NullReferenceException when ucb is null, which is what an unset Printer flag
            // holds.
            return ucb._value;
        }

        /// <summary>
        /// Wrap a boolean with an UpperCaseBool.
        /// </summary>
        public static implicit operator UpperCaseBool(bool b)
        {
            // Every conversion makes a new instance, so two wrappers of the same value are
            // different objects and compare unequal by reference.
            return new UpperCaseBool { _value = b };
        }

        /// <summary>
        /// Returns the stringified boolean.
        /// </summary>
        public override string ToString()
        {
            // Gives "True" or "False" in mixed case, which differs from the XML form.
            return _value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// This is a Microsoft-mandated stub for boolean serialization.
        /// </summary>
        public XmlSchema GetSchema()
        {
            // Returning null is the usual IXmlSerializable answer when no schema is provided.
            return null;
        }

        /// <summary>
        /// Deserialize the boolean from it's wrapped form.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            String boolText;

            reader.ReadStartElement();
            // Read the text before consuming the end tag; swapping these steps would leave the
            // reader on the wrong node.
            boolText = reader.ReadString();

            reader.ReadEndElement();
            // The match is exact and case-sensitive, so "true", "True" or " TRUE" all read back as
            // false.
            _value = boolText == "TRUE";
        }

        /// <summary>
        /// Serialize the wrapped boolean.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            // The serializer writes the element tags, so only the text is written here, and always
            // in capitals.
            writer.WriteString(_value ? "TRUE" : "FALSE");
        }
    }
}
