using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Evvovik.MediaStorage.MediaService
{
    /// <remarks>
    /// Don't depend in any other project than always available references
    /// </remarks>
    internal class ServerSideXGVolumeProcessing
    {
        /// <summary>
        /// Parses the desc.xml file for order of file names.
        /// </summary>
        /// <param name="path">Path to volume directory.</param>
        internal static IList<string> ParseDescXml(string path)
        {
            // Entries without a numeric PMNAME or with a blank FILENAME are dropped; the rest are
            // sorted by PMNAME, so slice order never depends on element order.
            var fileNames = XDocument.Load(Path.Combine(path, "desc.xml"))
                .XPathSelectElements("/FOLDERDESC/BLOBs/BLOB")
                .Select(xElement  => new IndexFileNamePair
                {
                    Index = (int?) xElement.Attribute("PMNAME"),
                    FileName = (string) xElement.Attribute("FILENAME")
                })
                .Where(pair => pair.Index != null && !string.IsNullOrWhiteSpace(pair.FileName))
                .OrderBy(pair => pair.Index.Value)
                .Select(indexFileNamePair => Path.Combine(path, indexFileNamePair.FileName));

            // Materialised so the file is read once, here; an empty BLOBs list gives an empty
            // array.
            return fileNames.ToArray();
        }
        
        internal static string GetFbpParamsXml(string volumePath)
        {
            var elem = XDocument.Load(Path.Combine(volumePath, "Properties.xml"))
                .XPathSelectElement("/PROPERTY_INFORMATION/PROPERTIES/PROPERTY[@name='NGDataDescription']");

            if (elem == null)
                return null;

            // The value attribute holds the FBP params XML as text; null when the attribute or the
            // property is absent.
            return (string)elem.Attribute("value");
        }

        /// <summary>
        /// Checks the file extension of the first slice.
        /// If .gz then we know its compressed.
        /// </summary>
        /// <param name="firstSlice">Path to the first slice in the volume.</param>
        internal static  bool IsCompressed(string firstSlice)
        {
            // The comparison is case-sensitive, so ".GZ" counts as uncompressed.
            return Path.GetExtension(firstSlice) == ".gz";
        }

        /// <summary>
        /// Returns the file name of the first blob listed in desc.xml, or null.
        /// </summary>
        private static string SinglePath(object path)
        {
            string headerPath = Path.Combine((string) path, "desc.xml");

            if (!File.Exists(headerPath))
                return null;

            using (var file = File.OpenRead(headerPath))
            {
                var navigator = new XPathDocument(file).CreateNavigator();
                var pathToSingle = navigator.SelectSingleNode("/FOLDERDESC/BLOBs");
                if (pathToSingle != null)
                {
                    if (pathToSingle.HasChildren)
                    {
                        // Takes the first child in document order, not the lowest PMNAME, so it
                        // may differ from the first entry of ParseDescXml.
                        pathToSingle.MoveToFirstChild();

                        return pathToSingle.GetAttribute("FILENAME", string.Empty);
                    }
                }

                return null;
            }
        }
    }
}
