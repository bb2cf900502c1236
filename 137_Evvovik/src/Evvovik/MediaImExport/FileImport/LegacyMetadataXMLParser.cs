using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using VelnoLin.Tools.Xml;
using VelnoLin.Tools.Extensions;
using Evvovik.MediaStorage.ExternalLegacyMetadata;
using System.Xml.XPath;
using FreeImageAPI;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;


namespace Evvovik.MediaImExport.FileImport
{
    internal class LegacyMetadataXMLParser
    {
        private IList<Tuple<string, Guid>> _blobPathsWithGuid;

        /// <summary>
        /// Property keys whose values hold embedded XML. AdjustXML looks them up with an exact,
        /// case-sensitive match.
        /// </summary>
        private static readonly string[] xmlProperties = new string[] { "NGDataDescription", "FindingsData", "ImplantPlanData", "CadCamContent", "CadCamProjectContent" };
        /// <summary>
        /// Maps each original sequence to the token that stands for it in the export. UnmaskXml
        /// replaces each value (the token) with its key (the original text).
        /// </summary>
        private static readonly Dictionary<string, string> _tokens = new Dictionary<string, string>
        {
            {"\r\n", "||r|n||"},
            {"\n", "||n||"},
            {"'", "&#x27;" } //Apostroph im XML...xstream meldet einen Fehler davon
        };

        #region PublicMethods
        /// <summary>
        /// Receives XML of COMPOSITES and generates the
        /// last layer of objects that are either Composites or Properties.
        /// The Objects are then passed by reference into the structure of the WriteReport.
        /// <param name="xmlElementCompositeString">Given XDocument with at least one COMPOSITE node representing a Midv0 File</param>
        /// <param name="blobPathsWithGuid"></param>
        /// </summary>
        public LegacyMetadataScan ParseXMLToMetadataScan(string xmlElementCompositeString, IList<Tuple<string, Guid>> blobPathsWithGuid)
        {

            var xDoc = xmlElementCompositeString.SaveParse();

            // Check for Null
            if (xDoc.Root == null)
                return null;

            //Try parsing derecitvley, some xml-files have one root
            var elements = xDoc.Root.Elements("COMPOSITE").ToList();

            //if empty continue with expected composite set
            if (!elements.Any())
            {
                // Fallback for files where the composites are wrapped in a COMPOSITES element
                // under the root.
                elements = xDoc.Root.Elements("COMPOSITES").Elements("COMPOSITE").ToList();
            }

            // Parse methods save the list in a field for ParseBlobs instead of passing it along. A
            // parser instance therefore serves one call at a time.
            _blobPathsWithGuid = blobPathsWithGuid;

            var comps = new List<LegacyMetadataComposite>();

            foreach (var x in elements)
            {
                var compositeAttribute = x.Attribute("name");
                // Volume_000 is left to ParseXMLToMetadataVolume, and S4MedicalData is never
                // imported. Composites without a name are dropped at this level, although nested
                // ones are kept with a null name.
                if (compositeAttribute == null || compositeAttribute.Value.Equals("Volume_000") || compositeAttribute.Value.Equals("S4MedicalData"))
                    continue;

                var comp = new LegacyMetadataComposite
                { Name = compositeAttribute.Value };
                comps.Add(comp);

                ParseComposite(x, comp);
            }

            // No usable top-level composite means no scan metadata. Callers get null rather than
            // an empty scan.
            if (!comps.Any())
                return null;

            var lmv = new LegacyMetadataScan();
            lmv.Cs.AddRange(comps);

            return lmv;
        }

        /// <summary>
        /// Receives XML of COMPOSITES and generates the
        /// last layer of objects that are either Composites or Properties.
        /// The Objects are then passed by reference into the structure of the WriteReport.
        /// </summary>
        public LegacyMetadataVolume ParseXMLToMetadataVolume(string xmlElementCompositeString, IList<Tuple<string, Guid>> blobPathsWithGuid)
        {
            var lmv = new LegacyMetadataVolume();

            var xDoc = xmlElementCompositeString.SaveParse();
            // Check for Null
            if (xDoc.Root == null)
                return null;
            _blobPathsWithGuid = blobPathsWithGuid;

            foreach (var vol in xDoc.Root.Elements("COMPOSITE"))
            {
                // A direct COMPOSITE child without a name attribute is skipped,
                // as ParseXMLToMetadataScan does.
                var compositeAttribute = vol.Attribute("name")?.Value;

                if (!compositeAttribute.IsNullOrEmpty() && compositeAttribute.Equals("Volume_000"))
                {
                    foreach (var x in vol.XPathSelectElements("COMPOSITES/COMPOSITE"))
                    {
                        compositeAttribute = x.Attribute("name")?.Value;
                        if (!compositeAttribute.IsNullOrEmpty())
                        {
                            var comp = new LegacyMetadataComposite();
                            comp.Name = compositeAttribute;
                            lmv.Cs.Add(comp);

                            ParseComposite(x, comp);
                        }
                    }

                    // Only properties of the component named "Volume" are kept. They go into
                    // CnProps, flattened, without creating component objects.
                    foreach (var x in vol.XPathSelectElements("COMPONENTS/COMPONENT"))
                    {
                        compositeAttribute = x.Attribute("name")?.Value;
                        if (!compositeAttribute.IsNullOrEmpty() && compositeAttribute.Equals("Volume"))
                        {
                            var volumeProperties = x.XPathSelectElements("PROPERTY");
                            if (volumeProperties.IsNotNullOrEmpty())
                            {
                                ParseProperties(volumeProperties, lmv.CnProps);
                            }
                        }
                    }
                }
            }

            // Props is never filled in this method, so the result is null unless a nested
            // composite or Volume property was found.
            if (!lmv.Cs.Any() && !lmv.CnProps.Any() && !lmv.Props.Any())
                return null;

            return lmv;
        }

        /// <summary>
        /// Receives XML of PROPERTY and generates the
        /// last layer property.
        /// The Objects are then passed by reference into the structure of the WriteReport.
        /// </summary>
        public LegacyMetadataRasterImage ParseXMLToMetadataImage(XElement xmlElementImageString)
        {
            var properties = new List<LegacyMetadataProperty>();
            foreach (var prop in xmlElementImageString.Elements("PROPERTY"))
            {
                var key = prop.Attribute("name")?.Value;
                var value = prop.Attribute("value")?.Value;
                if (key != null && value != null)
                {
                    // Image properties only have their line breaks decoded, through
                    // DecodeXgLineBreaks. The apostrophe token and the key list in xmlProperties
                    // do not apply here.
                    properties.Add(new LegacyMetadataProperty(key, value.DecodeXgLineBreaks()));
                }
            }
            // An image element without a complete name/value pair yields null rather than an empty
            // image.
            if (!properties.Any())
            {
                return null;
            }

            var limg = new LegacyMetadataRasterImage();
            limg.Properties.AddRange(properties);
            return limg;
        }

        /// <summary>
        /// Processes composite nodes recursively
        /// </summary>
        /// <param name="composite">The composite node</param>
        /// <param name="legacyMetadataCompositeParent">The parent of the LegacyMetadataComposite</param>
        private void ParseComposite(XElement composite, LegacyMetadataComposite legacyMetadataCompositeParent)
        {
            // Order of filling: nested composites first (depth-first), then components, then the
            // composite's own properties.
            XElement components = null;

            //Create a new LegacyMetadataComposite and fill it.
            foreach (var comp_inner in composite.XPathSelectElements("COMPOSITES/COMPOSITE"))
            {
                var compositeInner = new LegacyMetadataComposite();
                var nameAttribute = comp_inner.Attribute("name");
                if (nameAttribute != null)
                    compositeInner.Name = nameAttribute.Value;

                legacyMetadataCompositeParent.Cs.Add(compositeInner);

                //Has next Layer Composites? >Go deep<

                ParseComposite(comp_inner, compositeInner);
            }

            components = composite.XPathSelectElement("COMPONENTS");

            if (components != null)
            {
                ParseComponents(components, legacyMetadataCompositeParent.Cn);
            }
            var properties = composite.XPathSelectElements("PROPERTY");
            if (properties.IsNotNullOrEmpty())
            {
                ParseProperties(properties, legacyMetadataCompositeParent.Props);
            }
        }

        /// <summary>
        /// Checks for Components, that are simple, provides a List where LegacyMetadataComponents are
        /// written into.
        /// </summary>
        /// <param name="components">XML components</param>
        /// <param name="legacyMetadataComponents">a List, where LegacyMetadataComponents are written into</param>
        /// <param name="filter">be filtering for a special Component name</param>
        private void ParseComponents(XElement components, List<LegacyMetadataComponent> legacyMetadataComponents,
                string filter = null)
        {
            foreach (var x in components.XPathSelectElements("COMPONENT"))
            {
                LegacyMetadataComponent lmC = new LegacyMetadataComponent();

                var nameAttribute = x.Attribute("name");
                if (nameAttribute != null)
                {
                    // The comparison is made on the XAttribute object, not on its Value. Passing a
                    // non-null filter therefore skips every component that has a name attribute.
                    // Components without a name are never filtered.
                    if (filter != null && !nameAttribute.Equals(filter))
                        continue;
                    lmC.Name = nameAttribute.Value;
                }

                //Check for Properties
                var properties = x.XPathSelectElements("PROPERTY");
                if (properties.IsNotNullOrEmpty())
                {
                    ParseProperties(properties, lmC.Props);
                }

                // ".//BLOB" finds blobs at any depth below the component, not only its direct
                // children.
                var blobs = x.XPathSelectElements(".//BLOB");
                if (blobs.IsNotNullOrEmpty())
                {
                    ParseBlobs(blobs, lmC.Blobs);
                }

                legacyMetadataComponents.Add(lmC);
            }
        }


        /// <summary>
        /// Processes property nodes. On failed node filling the corresponding property will be skipped.
        /// </summary>
        /// <param name="properties">The properties.</param>
        /// <param name="legacyMetadataProperties">The legacy metadata properties.</param>
        private static void ParseProperties(IEnumerable<XElement> properties, List<LegacyMetadataProperty> legacyMetadataProperties)
        {
            foreach (var prop in properties)
            {
                var key = prop.Attribute("name");
                var value = prop.Attribute("value");
                // A property is added only when it has both a name and a value. An empty value
                // string still counts.
                if (key != null && value != null)
                {
                    var metadataProperty = new LegacyMetadataProperty(key.Value, value.Value);
                    // The ref keyword lets AdjustXML replace the whole variable. Here it only sets
                    // Value on the same object.
                    AdjustXML(ref metadataProperty);
                    legacyMetadataProperties.Add(metadataProperty);
                }
            }
        }
        private static void AdjustXML(ref LegacyMetadataProperty metadataProperty)
        {
            // Only values of the listed keys carry embedded XML and get their escaped line breaks
            // and apostrophes restored. All other property values are kept exactly as read.
            if (xmlProperties.Contains(metadataProperty.Key))
            {
                metadataProperty.Value = UnmaskXml(metadataProperty.Value);
            }
        }

        private static string UnmaskXml(string input)
        {
            // Tokens are replaced in dictionary order, so "||r|n||" is restored before "||n||".
            // Neither token contains the other, so "a||r|n||b||n||c" becomes "a\r\nb\nc" whatever
            // the order.
            return _tokens.Aggregate(input, (current, token) => current.Replace(token.Value, token.Key));
        }


        /// <summary>
        /// Parses the blobs.
        /// </summary>
        /// <param name="blobs">The blobs.</param>
        /// <param name="legacyMetadataBlobs">The legacy metadata blobs.</param>
        private void ParseBlobs(IEnumerable<XElement> blobs, List<LegacyMetadataBLOB> legacyMetadataBlobs)
        {
            // Without an identifier-to-path list, no blobs can be linked, so components are
            // returned without attachments.
            if (_blobPathsWithGuid.IsNullOrEmpty())
                return;
            foreach (var blob in blobs)
            {
                // A blob without a Name attribute is still linked, with an empty name.
                var BlobName = string.Empty;
                var blobNameAttribute = blob.Attribute("Name");
                if (blobNameAttribute != null)
                    BlobName = blobNameAttribute.Value;

                var guid = blob.Attribute("Guid");
                if (guid != null)
                {
                    // Translate from XML Guid to File Physical Location
                    var v = _blobPathsWithGuid.FirstOrDefault(tuple => tuple.Item2.Equals(new Guid(guid.Value)));
                    if (v != null)
                    {
                        var s = v.Item1;
                        // An entry whose path is null is skipped, so its blob is not added.
                        if (s != null)
                        {
                            var bl = new LegacyMetadataBLOB
                            {
                                RawBlob = (VelnoLin.Business.Model.Contracts.ExternalMetadata.SerializableStream)new DicomPrivateTagStream(s),
                                Name = BlobName
                            };

                            legacyMetadataBlobs.Add(bl);
                        }
                    }
                }
            }
        }
        #endregion

    }
}
