using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace VelnoLin.Tools.MediaFileIO
{
    /// <summary>Renders DICOM sequences as XML in the layout of DCMTK's dcm2xml.</summary>
    internal static class DicomXml
    {
        public static string SequenceToXml(DicomDataset dataset, ushort group, ushort element, string name)
        {
            var sequence = dataset.Get(group, element);
            // Returns null when the tag is absent or is not a sequence.
            if (sequence?.Items == null)
                return null;
            var root = new XElement("sequence",
                new XAttribute("tag", TagText(DicomDataset.Key(group, element))),
                new XAttribute("vr", "SQ"),
                new XAttribute("card", sequence.Items.Count.ToString(CultureInfo.InvariantCulture)),
                new XAttribute("name", name));
            foreach (var item in sequence.Items)
                root.Add(ItemToXml(item));
            return root.ToString(SaveOptions.DisableFormatting);
        }

        private static XElement ItemToXml(DicomDataset item)
        {
            // The item's card attribute counts its top-level elements, and nested sequences count
            // as one each.
            var node = new XElement("item", new XAttribute("card", item.Elements.Count.ToString(CultureInfo.InvariantCulture)));
            foreach (var pair in item.Elements)
            {
                if (pair.Value.Items != null)
                {
                    // Nested sequences carry no card or name attribute, unlike the root sequence.
                    var nested = new XElement("sequence", new XAttribute("tag", TagText(pair.Key)), new XAttribute("vr", "SQ"));
                    foreach (var nestedItem in pair.Value.Items)
                        nested.Add(ItemToXml(nestedItem));
                    node.Add(nested);
                    continue;
                }
                // Every non-sequence value is decoded as text, binary VRs included. Trailing NUL
                // and space padding is stripped.
                var text = DicomDataset.DicomEncoding.GetString(pair.Value.Value ?? new byte[0]).TrimEnd('\0', ' ');
                node.Add(new XElement("element", new XAttribute("tag", TagText(pair.Key)), new XAttribute("vr", pair.Value.VR ?? "UN"), text));
            }
            return node;
        }

        /// <summary>
        /// The tag is written as lower-case hex "gggg,eeee", so 0x00082228 gives "0008,2228".
        /// </summary>
        private static string TagText(uint key) => ((key >> 16)).ToString("x4", CultureInfo.InvariantCulture) + "," + (key & 0xFFFF).ToString("x4", CultureInfo.InvariantCulture);
    }
}
