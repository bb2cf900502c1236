using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace VelnoLin.Tools.Xml
{
    /// <summary>Fault-tolerant ("save") parsing of the XML texts stored with media.</summary>
    public static class XDocumentUtil
    {
        /// <summary>The escape classic software writes for a line break inside attribute values.</summary>
        public const string XgLineBreak = "\\n";

        /// <summary>Parses <paramref name="xml"/>; null, empty or malformed text gives an empty document (never null).</summary>
        public static XDocument SaveParse(this string xml)
        {
            return TryParse(xml) ?? new XDocument();
        }

        /// <summary>Parses <paramref name="xml"/>; null, empty or malformed text gives null.</summary>
        public static XDocument TryParse(this string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
                return null;
            try
            {
                return XDocument.Parse(xml.Trim('\0', ' ', '\r', '\n', '\t'));
            }
            catch (XmlException)
            {
                return null;
            }
        }

        /// <summary>
        /// The element named <paramref name="name"/>: for a document its root (if so named), for an
        /// element its first child of that name. When there is none, a new empty element is returned
        /// (not added), so callers can read from it without checks.
        /// </summary>
        public static XElement SaveElement(this XContainer container, string name)
        {
            if (container is XDocument document)
            {
                var root = document.Root;
                if (root != null && root.Name.LocalName == name)
                    return root;
                return root?.Element(name) ?? new XElement(name);
            }
            return container?.Element(name) ?? new XElement(name);
        }

        /// <summary>The attribute <paramref name="name"/>; when the element has none, a detached attribute with an empty value.</summary>
        public static XAttribute SaveAttribute(this XElement element, string name)
        {
            return element?.Attribute(name) ?? new XAttribute(name, string.Empty);
        }

        /// <summary>Turns the classic line break escapes back into line breaks; null stays null.</summary>
        public static string DecodeXgLineBreaks(this string text)
        {
            return text?.Replace("\\r\\n", Environment.NewLine).Replace(XgLineBreak, Environment.NewLine);
        }

        /// <summary>
        /// Puts <paramref name="element"/> into <paramref name="container"/>: an existing child element
        /// of the same name whose "tag" attribute matches (ignoring blanks and case) is replaced,
        /// otherwise the element is added.
        /// </summary>
        public static void InsertOrUpdateValueByTag(this XContainer container, XElement element)
        {
            if (container == null)
                throw new ArgumentNullException(nameof(container));
            if (element == null)
                throw new ArgumentNullException(nameof(element));
            var tag = CleanTag((string)element.Attribute("tag"));
            var existing = container.Elements(element.Name).FirstOrDefault(e => CleanTag((string)e.Attribute("tag")) == tag);
            if (existing != null)
                existing.ReplaceWith(element);
            else
                container.Add(element);
        }

        private static string CleanTag(string tag)
        {
            return tag == null ? null : new string(tag.Where(c => !char.IsWhiteSpace(c)).ToArray()).ToUpperInvariant();
        }

    }
}
