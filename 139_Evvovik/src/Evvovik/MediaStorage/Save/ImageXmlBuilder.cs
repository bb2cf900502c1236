/*
 * Builds one IMAGE XML element from a raster header, image metadata and optional findings, and
 * returns it as serialized text. BuildImageXmlString calls the helpers in a fixed sequence:
 * metadata attributes, pixel attributes (with brightness and contrast read from the
 * post-processing XML), fixed zero attributes, optional PROPERTY children, and then one DIAGNOSIS
 * child per finding. The helpers are static and share no state; each only appends to the element
 * it is given. Metadata strings pass through RemoveInvalidXmlChars so characters not allowed in
 * XML 1.0 are dropped before serialization.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Xml;
using Evvovik.MediaStorage.RawConvert;

namespace Evvovik.MediaStorage.Save
{
    abstract class ImageXmlBuilder
    {
        /// <summary>
        /// md is dereferenced directly, so it must not be null, while rasterImageHeader and
        /// findings may be null. Attributes appear in the output in the order the helpers add them.
        /// </summary>
        public static string BuildImageXmlString(RasterImageHeader rasterImageHeader, 
            DDImageMetadata md, IList<IFindingModel> findings)
        {
            var imageElement = new XElement("IMAGE");
            SetMedicalData(imageElement, md);
            SetPixelProperties(imageElement, rasterImageHeader, md.NGPostProcessing);
            SetConstants(imageElement);
            AddElementIfValueNotNull(imageElement, "NGResponsible", md.NGResponsible);
            AddElementIfValueNotNull(imageElement, "NGDoseValues", md.NGDoseValues);
            AddElementIfValueNotNull(imageElement, "NGPostProcessing", md.NGPostProcessing);
            AddElementIfValueNotNull(imageElement, "NGDevicePluginData", md.NGDevicePluginData);
            AddElementIfValueNotNull(imageElement, "NGTypeVerbose", md.NGTypeVerbose);
            // A null or empty findings list adds no DIAGNOSIS children.
            if (findings != null) { AddFindings(imageElement, findings); }

            return imageElement.ToString();
        }

        private static void SetMedicalData(XElement image, DDImageMetadata md)
        {
            // A null or empty metadata value becomes an empty attribute, so all ten attributes are
            // always written.
            image.Add(new XAttribute("ts", RemoveInvalidXmlChars(md.TimeStamp)));
            image.Add(new XAttribute("make", RemoveInvalidXmlChars(md.Make)));
            image.Add(new XAttribute("hw", RemoveInvalidXmlChars(md.HW)));
            image.Add(new XAttribute("type", RemoveInvalidXmlChars(md.Type)));
            image.Add(new XAttribute("regio", RemoveInvalidXmlChars(md.Regio)));
            image.Add(new XAttribute("sw", RemoveInvalidXmlChars(md.SW)));
            image.Add(new XAttribute("xrayp", RemoveInvalidXmlChars(md.XRayParam)));
            image.Add(new XAttribute("autcr", RemoveInvalidXmlChars(md.AutoCorr)));
            image.Add(new XAttribute("site", RemoveInvalidXmlChars(md.Site)));
            image.Add(new XAttribute("title", RemoveInvalidXmlChars(md.Title)));
        }

        private static void SetPixelProperties(XElement image, RasterImageHeader header, string ngPostProcessing)
        {
            // These defaults are kept only when header is null.
            int width = 400;
            int height = 300;
            GetBrightnessContrast(ngPostProcessing, out int brightness, out int contrast);
            int resX;
            int resY;

            if (header != null)
            {
                width = header.PixelWidth;
                height = header.PixelHeight;

                if (header.PhysicalPixelSizeX.HasValue)
                {
                    const double dpiMultiplier = 1D;
                    // With PhysicalPixelSizeX 0.1, 1 / 0.1 * 1000 gives 10000. The cast truncates
                    // any fraction, so 0.3 gives 3333.
                    resX = (int)(dpiMultiplier / header.PhysicalPixelSizeX.Value * 1000);
                }
                else
                {
                    // A header without a physical pixel size writes 0 for the resolution.
                    resX = 0;
                }

                if (header.PhysicalPixelSizeY.HasValue)
                {
                    const double dpiMultiplier = 1D;
                    resY = (int)(dpiMultiplier / header.PhysicalPixelSizeY.Value * 1000);
                }
                else
                {
                    resY = 0;
                }
            }
            else
            {
                resX = 0;
                resY = 0;
            }

            // Brightness is formatted with the invariant culture; the other integers are passed as
            // int, and XAttribute converts them itself.
            image.Add(new XAttribute("brig", brightness.ToString(CultureInfo.InvariantCulture)));
            image.Add(new XAttribute("contr", contrast));
            image.Add(new XAttribute("XPelsPerMeter", resX));
            image.Add(new XAttribute("YPelsPerMeter", resY));
            image.Add(new XAttribute("width", width));
            image.Add(new XAttribute("height", height));
            // The vWidth and vHeight attributes mirror width and height.
            image.Add(new XAttribute("vWidth", width));
            image.Add(new XAttribute("vHeight", height));
        }

        private static void SetConstants(XElement image)
        {
            image.Add(new XAttribute("x", "0"));
            image.Add(new XAttribute("y", "0"));
            image.Add(new XAttribute("vx", "0"));
            image.Add(new XAttribute("vy", "0"));
            image.Add(new XAttribute("rot", "0"));
            image.Add(new XAttribute("inv", "0"));
            image.Add(new XAttribute("flphrz", "0"));
            image.Add(new XAttribute("flpvrt", "0"));
            image.Add(new XAttribute("cal", "0"));
            image.Add(new XAttribute("calfac", "0"));
        }

        /// <summary>
        /// Although value is typed as object, RemoveInvalidXmlChars casts it to string, so only
        /// strings are accepted. An empty string still produces a PROPERTY with an empty value,
        /// because only null is skipped.
        /// </summary>
        private static void AddElementIfValueNotNull(XElement image, string key, object value)
        {
            if (value == null) { return; }
            value = RemoveInvalidXmlChars(value);
            image.Add(new XElement("PROPERTY", new XAttribute("name", key), new XAttribute("value", value)));
        }

        private static void AddFindings(XElement image, IEnumerable<IFindingModel> findingList)
        {
            foreach (var finding in findingList)
            {
                var textbox = new XElement("TEXTBOX",
                    new XAttribute("visible", "True"),
                    new XAttribute("x", "0"),
                    new XAttribute("y", "0"),
                    new XAttribute("width", "150"),
                    new XAttribute("height", "150"),
                    new XAttribute("text", finding.Title));
                // APPEARANCE is serialized to a string and added as text, so it ends up escaped
                // inside DIAGNOSIS rather than as a nested element.
                var appearance = new XElement("APPEARANCE", textbox).ToString();
                var diagnosis = new XElement("DIAGNOSIS",
                    new XAttribute("x", "0"),
                    new XAttribute("y", "0"),
                    new XAttribute("width", "0"),
                    new XAttribute("height", "0"),
                    new XAttribute("anatomicRegions", finding.ClassicRegions.ToFdiCsv()),
                    appearance);
                image.Add(diagnosis);
            }
        }

        /// <param name="input">The value to have invalid XML 1.0 characters stripped.</param>
        /// <returns><see cref="string.Empty"/> if <paramref name="input"/> is <see langword="null" /> or empty.</returns>
        private static string RemoveInvalidXmlChars(object input)
        {
            // Casting null to string yields null, so a null input reaches the empty-string return
            // instead of throwing.
            if (string.IsNullOrEmpty((string)input))
                return string.Empty;

            return new string(((string)input)
                .Where(XmlConvert.IsXmlChar).ToArray());
        }

        /// <param name="ngPostProcessing">NGPostProcessing metadata. Formatted XML.</param>
        /// <param name="brightness">Brightness or 2.</param>
        /// <param name="contrast">Contrast or 1.</param>
        private static void GetBrightnessContrast(string ngPostProcessing, out int brightness, out int contrast)
        {
            // These defaults are returned whenever the post-processing XML lacks the expected
            // structure or the values do not parse.
            brightness = 2;
            contrast = 1;

            var autoPostElementList = XDocumentUtil.SaveParse(ngPostProcessing)
                .Elements("SIRONAAUTOPOST").ToArray();

            // Exactly one SIRONAAUTOPOST element is required. If there is none, or more than one,
            // both defaults are kept.
            if (autoPostElementList.Length != 1) { return; }

            var autoPostElement = autoPostElementList[0];
            var brightnessElementList = autoPostElement.Descendants("BRIGHTNESS").ToArray();

            // Descendants searches at any depth, and a duplicated BRIGHTNESS keeps the default.
            // Brightness is set independently of contrast, so the input SIRONAAUTOPOST containing
            // only BRIGHTNESS 5 yields brightness 5 and contrast 1.
            if (brightnessElementList.Length == 1
             && int.TryParse(brightnessElementList[0].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int tmpBrightness))
            { brightness = tmpBrightness; }

            var contrastElementList = autoPostElement.Descendants("CONTRAST").ToArray();
            // Contrast changes only if there is exactly one CONTRAST element and its text parses
            // as an invariant-culture integer.
            if (contrastElementList.Length != 1) { return; }
            if (!int.TryParse(contrastElementList[0].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int tmpContrast)) { return; }
            contrast = tmpContrast;
        }
    }
}
