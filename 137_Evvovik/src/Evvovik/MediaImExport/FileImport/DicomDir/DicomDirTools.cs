using Evvovik.MediaStorage;
using Evvovik.MediaStorage.Save;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.MediaFileIO;
using Evvovik.MediaImExport.FileImport.Directory;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Evvovik.MediaImExport.FileImport.DicomDir
{
    /// <summary>Tools for DICMDIR import</summary>
    public abstract class DicomDirTools
    {
        /// <summary>
        /// Erzeugt eine Liste für BlobUpload für Composite(und Component)-Elemente in einem Dicomdir-XML-File
        /// </summary>
        /// <param name="inputXml">Original-XML
        /// <para>Für ein Zusammenspiel mit XsltProcessor.PreProcess kann hier auch bereits das verarbeitete XML übergeben werden -
        /// das gibt kein Problem.</para></param>
        /// <param name="seriesPathsHolder">Zugriff auf vorhandene Datein</param>
        /// <param name="compositeName">Name des zu verarbeitenden Composite-Tags</param>
        /// <param name="componentName">Name des zu verarbeitenden Component-Tags</param>
        public static Tuple<string, List<Tuple<string, Guid>>> CreateBlobList(XDocument inputXml, SeriesPathsHolder seriesPathsHolder, string compositeName, string componentName)
        {
            var xmlDocument = new XDocument(inputXml); // nicht das ganze Input-File bearbeiten
            var elementCollection = FindAllComposites(xmlDocument, compositeName);
            if (!string.IsNullOrEmpty(componentName))
            {
                elementCollection.AddRange(FindAllComponents(xmlDocument, componentName));
            }

            return CreateBlobList(xmlDocument, seriesPathsHolder, elementCollection);
        }

        /// <summary>
        /// Erzeugt eine Liste für BlobUpload für die berechneten Composite-Elemente in einem Dicomdir-XML-File
        /// </summary>
        /// <param name="inputXml">Original-XML
        /// <para>Für ein Zusammenspiel mit XsltProcessor.PreProcess kann hier auch bereits das verarbeitete XML übergeben werden -
        /// das gibt kein Problem.</para></param>
        /// <param name="seriesPathsHolder">Zugriff auf vorhandene Datein</param>
        /// <param name="elements">zu verarbeitenden XML-Elemente</param>
        public static Tuple<string, List<Tuple<string, Guid>>> CreateBlobList(XDocument inputXml, SeriesPathsHolder seriesPathsHolder, List<XElement> elements)
        {
            // Ergebniss: Liste: Länge der Daten, Pfad der Daten, Guid
            var blobs = new List<(int lenght, string path, Guid guid)>();
            int i = 0;
            foreach (var composite in elements)
            {
                var listTag = new XElement("BLOBs");

                // Elements without an id contribute nothing.
                var id = GetXElementAttribute(composite, "id");
                var any = id.IsNotNullOrEmpty();
                if (any)
                {
                    var name = string.Empty;
                    if (composite.Attribute("name") != null)
                    {
                        name = composite.Attribute("name").Value;
                    }
                    foreach (var path in seriesPathsHolder.GetAllPathsBySeries(GUIDtoUID(id, name)))
                    {
                        // The main volume component is left out of the blob list for every file in
                        // its series.
                        if (IsMainVolume(inputXml, id))
                        {
                            continue;
                        }
                        using (var reader = new DicomReader(path))
                        {
                            var place = reader.PrivObjectModelPlace(); // um welchen BLOB geht es hier?
                            if (place == null)
                            {
                                continue;
                            }
                            // Empty segments are removed, so a trailing slash still leaves the
                            // last real segment as the BLOB name.
                            var splitted = place.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                            if (splitted.Any())
                            {
                                var rawDataLength = reader.DicomEvvovik.PrivRawDataArrayLength;
                                // Files without a raw data length are not listed and get no BLOB
                                // entry.
                                if (rawDataLength.HasValue)
                                    {
                                    var newGuid = Guid.NewGuid();
                                    // The Guid is shared by the upload entry and the BLOB element,
                                    // which links the uploaded file to its place in the XML.
                                    blobs.Add(((int)rawDataLength.Value, path, newGuid));

                                    var blob = new XElement("BLOB");
                                    blob.SetAttributeValue("Guid", newGuid.ToString());
                                    blob.SetAttributeValue("Name", splitted.Last());
                                    listTag.Add(blob);
                                }
                            }
                        }
                    }
                }
                i++;

                // Composites without any matching file get no empty BLOBs element.
                if (listTag.Elements().Any())
                {
                    composite.Add(listTag);
                }
            }

            var resultBlobToUpload = blobs.Select(it => Tuple.Create(it.path, it.guid)).ToList();
            return new Tuple<string, List<Tuple<string, Guid>>>(inputXml.ToString(), resultBlobToUpload);
        }

        private static string GetXElementAttribute(XElement xElement, string attribute)
        {
            if (xElement != null)
            {
                var xAttribute = xElement.Attribute(attribute);
                if (xAttribute != null)
                {
                    return xAttribute.Value;
                }
            }
            return string.Empty;
        }

        public static List<XElement> FindAllComposites(XDocument xmlDocument, string tag)
        {
            var nodes = new List<XElement>();

            //
            // Weil "PROPERTIES" Freitext ist und somit Groß- und Kleinschreibung nicht zwingend gleich ist,
            // müssen wir den Tag umwandeln bzw. vergleichstechnisch auf Kleinschreibung umwandeln.
            //
            tag = tag.ToLower();

            // Jedes Element "PROPERTY" durchgehen
            foreach (XElement child in xmlDocument.Descendants("PROPERTY"))
            {
                XAttribute attribute = child.Attribute("name");
                if (attribute != null)
                {
                    // The composite is the element that owns the PROPERTY, so a PROPERTY at the
                    // root level is ignored.
                    if (attribute.Value.ToLower() == tag && child.Parent != null)
                    {
                        nodes.Add(child.Parent);
                    }
                }
            }

            return nodes;
        }

        public static List<XElement> FindAllComponents(XDocument xmlDocument, string tag)
        {
            var nodes = new List<XElement>();

            //
            // Weil "PROPERTIES" Freitext ist und somit Groß- und Kleinschreibung nicht zwingend gleich ist,
            // müssen wir den Tag umwandeln bzw. vergleichstechnisch auf Kleinschreibung umwandeln.
            //
            tag = tag.ToLower();

            // Jedes Element "COMPONENT" durchgehen
            foreach (XElement child in xmlDocument.Descendants("COMPONENT"))
            {
                XAttribute attribute = child.Attribute("name");
                if (attribute != null)
                {
                    // Component names are matched case-insensitively, like composite properties.
                    if (attribute.Value.ToLower() == tag)
                    {
                        nodes.Add(child);
                    }
                }
            }

            return nodes;
        }

        public static List<XElement> FindAllComponentsWithValidID(XDocument xmlDocument)
        {
            var nodes = new List<XElement>();

            // Jedes Element "COMPONENT" durchgehen
            foreach (XElement child in xmlDocument.Descendants("COMPONENT"))
            {
                if (child.Attribute("name") != null)
                {
                    nodes.Add(child);
                }
            }
            return nodes;
        }

        #region Local
        internal static string GetPath(SeriesPathsHolder seriesPathsHolder, string compositeGuid)
        {
            // Single throws unless the series has exactly one file.
            return seriesPathsHolder.GetAllPathsBySeries(GUIDtoUID(compositeGuid)).Single();
        }

        /// <summary>
        /// Umwandeln einer GUID (16 ASCII-Ziffern; dargestellt in Hexadezimal) in eine DICOM-UID
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public static string GUIDtoUID(string guid)
        {
            if (!guid.IsNotNullOrEmpty())
                return string.Empty;

            // bereinige GUID: entferne führende und endende und enthaltene geschweifte Klammern
            var cleanguid = Regex.Replace(guid, @"[{}-]", string.Empty, RegexOptions.None);

            // Grammatik: gültige OID sind #dezimalzahlen[.#dezimalzahlen]{n} wobei #dezimalzahlen ohne führende Nullen sein muss
            // und die Gesamtlänge darf 64 Zeichen nicht überschreiten
            string uid = string.Empty;

            // The cleaned GUID is cut into 4-character hex groups, and each group becomes one
            // decimal UID component. For example, "1a2b" becomes 6699 and "00ff" becomes 255.
            // Characters after the last full group of 4 are dropped.
            foreach (var split in Enumerable.Range(0, cleanguid.Length / 4).Select(i => cleanguid.Substring(i * 4, 4)))
            {
                if (!string.IsNullOrWhiteSpace(split))
                {
                    int result;
                    // A group that is not valid hex is skipped, so the UID just has one component
                    // fewer. Parsing as int never yields leading zeros, so "0000" becomes "0",
                    // which the OID grammar allows.
                    if (!int.TryParse(split, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out result))
                    {
                        continue;
                    }
                    uid += result.ToString(System.Globalization.CultureInfo.InvariantCulture) + ".";
                }
            }

            // Removes the trailing dot. An input with no full group gives an empty string. Eight
            // groups give at most 47 characters, which stays under the 64 limit even with ".200".
            if (uid.Length > 0)
                uid = uid.Substring(0, uid.Length - 1);

            return uid;
        }

        public static string GUIDtoUID(string guid, string componentName)
        {
            if (!guid.IsNotNullOrEmpty())
                return string.Empty;

            string uid = GUIDtoUID(guid);

            // predefined UID suffix for the corrected series
            if (componentName == "CorrectedImages")
            {
                // The comparison is exact and case-sensitive. Only a component named
                // "CorrectedImages" maps to the suffixed series UID.
                uid = uid + ".200";
            }

            return uid;
        }

        /// <summary>
        /// Prüfen ob ein Knoten für das Haupt-Volume steht
        /// </summary>
        /// <param name="xmlDocument"></param>
        /// <param name="componentGUID">nach der GUID des Volume-Knotens suchen</param>
        /// <returns></returns>
        internal static bool IsMainVolume(XDocument xmlDocument, string componentGUID)
        {
            // gucken, ob noch weitere Composites auf das Volume zeigen, wenn ja -> 
            // sind evtl. mehrere Volume-Blöcke vorhanden -> nur den ersten wählen
            var volumeComponents = xmlDocument.Descendants("COMPONENT").GetEnumerator();
            XElement volumeElement = null;
            while (volumeComponents.MoveNext())
            {
                var volumeComponentElement = volumeComponents.Current;
                var id = volumeComponentElement.Attribute("id");
                if (id == null)
                    continue;
                // The ids are compared exactly. Only the first COMPONENT with a matching id is
                // used, even if later ones share it.
                if (((string)id.Value).CompareTo(componentGUID) == 0)
                {
                    volumeElement = volumeComponentElement;
                    break;
                }
            }

            if (volumeElement == null)
                return false;

            var parent = volumeElement.Parent;
            if (parent == null)
                return false;

            var volumeBlock = parent.Parent;
            if (volumeBlock == null)
                return false;

            // The grandparent of the component must be named exactly "Volume_000", while the
            // component's own name is matched case-insensitively below.
            if (GetXElementAttribute(volumeBlock, "name").CompareTo("Volume_000") != 0)
                return false;

            var name = ((string)volumeElement.Attribute("name").Value).ToLower();
            return name == "volume";
        }
        #endregion

        internal static string TryGetVolumeID(DicomReader dicomReader, SeriesPathsHolder seriesPathsHolder,
            CombiFaceScanBlobs combi)
        {
            if (seriesPathsHolder == null)
                return null;
            // This stays empty when there is no volume, so only referenced IDs are considered.
            var local = new string[0];
            if (combi.HasVolume)
            {
                local = new[] {GUIDtoUID(combi.VolumeGuid())};
            }

            // ToDictionary throws if the same volume ID appears twice. Volume IDs whose series has
            // no files on disk are dropped.
            var pathsByVolumeId = dicomReader.GetReferencedVolumeIDs()
                .Concat(local).ToDictionary(s => s, seriesPathsHolder.GetAllPathsBySeries)
                .Where(pair => pair.Value.Any()).ToArray();
            // A volume whose first slice has series number "100" is preferred. Otherwise the first
            // remaining ID is used, with referenced IDs ordered before the local one. The result
            // is null if none remain.
            return (TryFindMainVolume(pathsByVolumeId) ?? TryFindFallback(pathsByVolumeId));
        }

        private static string TryFindMainVolume(IEnumerable<KeyValuePair<string, IList<string>>> pathsByVolumeId)
        {
            return pathsByVolumeId.Where(pair => IsMainVolume(pair.Value.First())).Select(pair => pair.Key)
                .FirstOrDefault();
        }

        private static bool IsMainVolume(string slicePath)
        {
            using (DicomReader dicomReader = new DicomReader(slicePath))
            {
                // Series number "100" marks the main volume. This is a string comparison, so
                // "0100" does not match.
                return dicomReader.DicomMediaInfo.SeriesNumber == "100";
            }
        }

        private static string TryFindFallback(IEnumerable<KeyValuePair<string, IList<string>>> pathsByVolumeId)
        {
            return pathsByVolumeId.Select(pair => pair.Key).FirstOrDefault();
        }
    }
}
