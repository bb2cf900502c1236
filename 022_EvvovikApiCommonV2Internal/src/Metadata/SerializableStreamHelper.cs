/*
 * Fills byte-array list properties of a deserialized metadata object with stream data whose names
 * are stored in its XML. The walk starts at the first child node of /Collection/MetaData. It then
 * steps through the object's public properties alongside the XML child elements that share their
 * names, and recurses into nested reference-type properties. For each List<byte[]> property, the
 * element texts are taken as stream names and passed to loadStreamData, and the returned bytes are
 * appended to the list.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Evvovik.Api.Common.V2.Internal.Metadata
{
    internal static class SerializableStreamHelper
    {
        public static void ProcessSerializableStreams(XNode sourceXml, object metadata, Func<string, byte[]> loadStreamData)
        {
            var propertiesOfCurrentInstance = sourceXml.XPathSelectElement("/Collection/MetaData").FirstNode;
            DoProcessSerializableStreams(metadata, propertiesOfCurrentInstance, loadStreamData);
        }

        private static void DoProcessSerializableStreams(object currentInstance, XNode currentElement, Func<string, byte[]> loadStreamData)
        {
            // Only properties with at least one same-named child element are kept. Value is a
            // closure that re-reads the property, so it sees a list assigned later in the loop.
            var propertyContainers = currentInstance.GetType()
                .GetProperties()
                .Select(propertyInfo => new PropertyContainer
                {
                    Children = currentElement.XPathSelectElements(propertyInfo.Name),
                    Type = propertyInfo.PropertyType,
                    Value = () => propertyInfo.GetValue(currentInstance),
                    PropertyInfo = propertyInfo
                })
                .Where(propertyContainer => propertyContainer.Children.Any()).ToList();

            foreach (var propertyContainer in propertyContainers)
            {
                // Plain byte[] properties are left unchanged.
                if (propertyContainer.Type == typeof(byte[]))
                {
                    continue;
                }
                else if (propertyContainer.Type == typeof(System.Collections.Generic.List<byte[]>))
                {
                    if (propertyContainer.Value() == null)
                    {
                        // A null list is replaced by a new empty one first, so that the Add calls
                        // below have a target.
                        propertyContainer.PropertyInfo.SetValue(currentInstance, Activator.CreateInstance(propertyContainer.Type));
                    }

                    // Two sibling <Images> elements with the texts a and b yield the names a and b
                    // directly. A single <Images> element holding two <SerializableStream>
                    // children with the texts a and b yields the same two names.
                    var children = propertyContainer.Children.Count() > 1 ? propertyContainer.Children : propertyContainer.Children.Single().XPathSelectElements("SerializableStream");

                    foreach (var streamname in children.Select(xElement => xElement.Value).ToList())
                    {
                        var streamData = loadStreamData(streamname);
                        // Add appends, so entries already in the list are kept and the new data
                        // follow in XML order.
                        propertyContainer.Type.GetMethod("Add").Invoke(propertyContainer.Value(), new object[] { streamData });
                    }
                }
                else if (!propertyContainer.Type.IsValueType && propertyContainer.Type != typeof(string))
                {
                    // Nested objects recurse with their one matching element. Single throws
                    // InvalidOperationException if the property name appears more than once at
                    // this level; value types and strings are skipped.
                    DoProcessSerializableStreams(propertyContainer.Value(), propertyContainer.Children.Single(), loadStreamData);
                }
            }
        }

        /// <summary>
        /// Pairs a property's reflection data and current value with the XML elements named after
        /// it.
        /// </summary>
        private class PropertyContainer
        {
            public System.Collections.Generic.IEnumerable<XElement> Children { get; set; }
            public Type Type { get; set; }
            public Func<object> Value { get; set; } 
            public PropertyInfo PropertyInfo { get; set; }

            public PropertyContainer()
            {
            }
        }
    }
}
