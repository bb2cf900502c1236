using System;
using System.IO;
using System.Xml;

namespace VelnoLin.Tools.Documents
{
    /// <summary>
    /// Reading and writing single values of an XML document addressed by an XPath relative to the document,
    /// e.g. "sidexisXG/mainWnd/backgroundimage".
    /// </summary>
    public static class XmlDocumentExtensions
    {
        /// <summary>Reads the XML of <paramref name="stream"/> into a new document; the stream stays open.</summary>
        public static XmlDocument LoadXmlDocument(this Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            var document = new XmlDocument();
            using (var reader = XmlReader.Create(stream, new XmlReaderSettings { CloseInput = false }))
            {
                document.Load(reader);
            }

            return document;
        }

        /// <summary>The text of the node <paramref name="xpath"/> selects (an attribute's value, an element's inner text); null when it selects none.</summary>
        public static string ReadXmlValue(this XmlDocument document, string xpath)
        {
            if (document == null)
            {
                throw new ArgumentNullException(nameof(document));
            }

            var node = document.SelectSingleNode(xpath);
            if (node == null)
            {
                return null;
            }

            return node.NodeType == XmlNodeType.Element ? node.InnerText : node.Value;
        }

        /// <summary>
        /// Sets the text of the node <paramref name="xpath"/> selects. When it selects none, the path is taken as
        /// element names separated by '/' and the missing elements are added below the deepest existing one.
        /// </summary>
        public static void WriteXmlValue(this XmlDocument document, string xpath, string value)
        {
            if (document == null)
            {
                throw new ArgumentNullException(nameof(document));
            }

            if (string.IsNullOrEmpty(xpath))
            {
                throw new ArgumentException("An XPath is needed.", nameof(xpath));
            }

            var node = document.SelectSingleNode(xpath) ?? CreateElementPath(document, xpath);
            if (node.NodeType == XmlNodeType.Element)
            {
                node.InnerText = value ?? string.Empty;
            }
            else
            {
                node.Value = value ?? string.Empty;
            }
        }

        private static XmlNode CreateElementPath(XmlDocument document, string xpath)
        {
            XmlNode parent = document;
            foreach (var name in xpath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                XmlNode child;
                try
                {
                    child = parent.SelectSingleNode(name);
                }
                catch (System.Xml.XPath.XPathException exception)
                {
                    throw new ArgumentException($"The path '{xpath}' selects no node and cannot be created.", nameof(xpath), exception);
                }

                if (child == null)
                {
                    if (parent == document && document.DocumentElement != null)
                    {
                        throw new ArgumentException($"The path '{xpath}' does not start at the root element '{document.DocumentElement.Name}'.", nameof(xpath));
                    }

                    child = parent.AppendChild(document.CreateElement(XmlConvert.VerifyName(name)));
                }

                parent = child;
            }

            return parent;
        }
    }
}
