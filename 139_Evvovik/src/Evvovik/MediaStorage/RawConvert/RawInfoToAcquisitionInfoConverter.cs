/*
 * Turns acquisition metadata read from raw files into model objects: encoded auto-correction
 * strings into an AutoCorrModel, coordinate elements into SpatialInformation, device plugin data
 * and dose strings into values on a GeneralAcquisitionInfo, marking parameters into orientation
 * markers, and postprocessing XML into a MediaFrameConfiguration. The entry points keep no shared
 * state and can be called in any order. The private helpers parse numbers with the invariant
 * culture and return null instead of throwing when a value is missing or malformed. Postprocessing
 * maps numeric filter class codes to filter names, then turns those names plus the WWE values into
 * filter handles.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using VelnoLin.Business.MediaManagement.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.Xml;
using Evvovik.MediaStorage.Tools;

namespace Evvovik.MediaStorage.RawConvert
{
    /// <summary>
    /// Spezielle Konvertierung von <see cref="AcqInfoFromRaw"/> zu den diversen <see cref="IAcquisitionInfo"/>-Ableitungen.
    /// </summary>
    public static class RawInfoToAcquisitionInfoConverter
    {
        /// <summary>
        /// Parses auto corr values from previous frame processing
        /// </summary>
        public static AutoCorrModel ParseAutoCorr(this string encoded)
        {
            // Null or empty input yields a default model rather than an exception.
            if (string.IsNullOrEmpty(encoded))
            {
                return new AutoCorrModel();
            }

            // The string is a space-separated list of tokens; repeated spaces produce no empty
            // tokens.
            var autoCorrTokens = encoded.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            // A leading "V,1" token makes the whole string count as a default model, and the
            // remaining tokens are ignored.
            if (autoCorrTokens.Length != 0 && autoCorrTokens[0] == "V,1")
            {
                return new AutoCorrModel();
            }

            int[] filterIndices = null;
            string externSharpness = null;
            string frameAreaString = null;
            string linLogString = null;
            double? maxGry = null;
            string brightnessString = null;

            // Each token is read as a one-letter type at index 0, a separator at index 1 and the
            // content from index 2. Tokens of two characters or fewer have no content and are
            // skipped. If a type appears twice, the later token wins.
            foreach (var autoCorr in autoCorrTokens.Where(autoCorr => autoCorr.Length > 2))
            {
                var type = autoCorr.Substring(0, 1);
                var content = autoCorr.Substring(2);
                switch (type)
                {
                    // DoseNormValue (MaxGry)
                    case "C":
                        if (int.TryParse(content, NumberStyles.Integer, CultureInfo.InvariantCulture, out var maxGryInt))
                        {
                            // The integer is scaled down by 1000, so "C,2500" gives 2.5; an
                            // unparsable value leaves maxGry null.
                            maxGry = maxGryInt / 1000.0;
                        }

                        break;

                    // LUT
                    case "X":
                        linLogString = content;
                        break;

                    // Brightness
                    case "K":
                        brightnessString = content;
                        break;

                    // Sharpness
                    case "T":
                        externSharpness = content;
                        break;

                    case "N":
                        // Only exactly two comma-separated entries are accepted, e.g. "N,3,7"
                        // gives {3, 7}. If the array is created but either entry fails to parse,
                        // it stays {0, 0} rather than null.
                        var filterTokens = content.Split(',');
                        if (filterTokens.Length == 2)
                        {
                            filterIndices = new int[2];
                            if (int.TryParse(filterTokens[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out var firstFilterIndex) &&
                                int.TryParse(filterTokens[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out var secondFilterIndex))
                            {
                                filterIndices[0] = firstFilterIndex;
                                filterIndices[1] = secondFilterIndex;
                            }
                        }

                        break;

                    // FrameArea
                    case "L":
                        frameAreaString = content;
                        break;
                }
            }

            // Uncoded fields reach the model unchanged as raw strings; any field whose token was
            // absent stays null.
            return new AutoCorrModel(1, filterIndices, linLogString, externSharpness, frameAreaString, maxGry, brightnessString);
        }

        internal static SpatialInformation BuildSpatialInformationFromLibParams(this XContainer libParams)
        {
            // Each point is read separately; a point with any missing or unparsable coordinate is
            // null without affecting the others.
            var rotationCenter = TryGetVector3D(libParams, "RotationCenterX", "RotationCenterY", "RotationCenterZ");
            var origin = TryGetVector3D(libParams, "CenterX", "CenterY", "CenterZ");
            var incisalPoint = TryGetVector3D(libParams, "IncisalPointX", "IncisalPointY", "IncisalPointZ");

            return new SpatialInformation
            {
                IncisalPoint = incisalPoint,
                RotationCenter = rotationCenter,
                Origin = origin
            };
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "The PngInfoEntry will be returned from this method and will be disposed of along with the Mediaframe")]
        internal static IFilterHandle ProcessEvvovikPrivateTag(this GeneralAcquisitionInfo generalAcquisitionInfo, string ngDevicePluginData, string ngDoseValues)
        {
            // The device plugin data is parsed once and supplies the filter handle, a fallback
            // acquisition time and the DICOM tag values.
            var deviceData = ngDevicePluginData.ToNgDevicePluginDataObject();
            var filterHandle = deviceData.GetDataFilter();

            // Suchen der vorhanden AcquisitionDateTime (z.B. Sided)
            var generalAcquisitionInfoAcquisitionDateTime = generalAcquisitionInfo.AcquisitionDateTime;
            // An acquisition time already present on the info takes precedence, and the one from
            // the device data is only used to fill a gap.
            if (generalAcquisitionInfoAcquisitionDateTime.HasValue == false)
            {
                var acquisitionDateTime = deviceData.ParseAcquisitionDateTime();

                if (acquisitionDateTime.HasValue)
                {
                    generalAcquisitionInfo.AcquisitionDateTime = acquisitionDateTime.Value;
                }
            }

            // Tag values from the device data are merged into the info after the time check.
            generalAcquisitionInfo.SetOrAddValues(deviceData.GetDicomTagData());

            var parsedDap = ngDoseValues.TryGetDap();
            if (parsedDap != null)
            {
                // An unparsable DAP string stores null here, since GetParsedDoubleValue returns
                // null on failure.
                generalAcquisitionInfo.ImageAreaDoseProduct = GetParsedDoubleValue(parsedDap);
            }

            return filterHandle;
        }

        internal static IEnumerable<OrientationMarker> ParseOrientationMarkers(ushort? imageWidth, string regio, string type, IDictionary<string, string> xrayParamsArray, XGSoftwareString xgSoftwareString)
        {
            // The burned-in flag is shared by every marker produced below, whichever path creates
            // them.
            var isBurnedIn = xgSoftwareString.Label == "1";

            // Dictionary keys are unique, so at most one LRMarking entry exists; its
            // comma-separated value yields one marker per part.
            var parsed = xrayParamsArray
                .Where(keyValuePair => keyValuePair.Key == "LRMarking")
                .SelectMany(keyValuePair => keyValuePair.Value.Split(',').Select(om => new OrientationMarker(om, isBurnedIn)).ToList()).ToList();

            if (parsed.Any())
            {
                return parsed;
            }

            // rückwärtskompatibel
            var programId = -1;

            // ProgramId stays -1 when the key is missing or the value does not parse with the
            // current culture. For example, 0x1012 becomes 0x012.
            if (xrayParamsArray.ContainsKey("ProgramId") && int.TryParse(xrayParamsArray["ProgramId"], out var programIdInt))
            {
                // Flaggen im obersten Nibble ausblenden, die unteren drei Nibbles bilden das "reguläre" Programm
                programId = programIdInt & 0x0FFF;
            }

            return OrientationMarkerParser.Parse(programId, imageWidth, regio, type, isBurnedIn);
        }

        internal static MediaFrameConfiguration ExtractMediaFrameConfiguration(this string ngPostProcessingXml, bool applyFilter = true, double? brightness = null, double? contrast = null, ushort[] lUT = null)
        {
            // An absent root element still gives a configuration, just with
            // hasManualPostprocessing false and no filters.
            var ngPostprocessing = XDocumentUtil.SaveParse(ngPostProcessingXml);
            var rootElements = ngPostprocessing.Elements("SIRONAAUTOPOST").ToArray();

            var hasManualPostprocessing = rootElements.Any();

            var iniElements = rootElements.Elements("INI").ToArray();
            // Filters are built only when exactly one INI element exists; otherwise the fallback
            // at the end returns no filters.
            if (iniElements.Length == 1)
            {
                var iniElement = iniElements[0];

                // Brightness and contrast passed by the caller take precedence over the XML
                // values.
                if (!brightness.HasValue)
                {
                    // The value is searched anywhere below the root elements, not only inside INI,
                    // and must occur exactly once.
                    var brightnessElements = rootElements.Descendants("BRIGHTNESS").ToArray();
                    if (brightnessElements.Length == 1 &&
                        int.TryParse(
                            brightnessElements[0].Value,
                            NumberStyles.Integer,
                            CultureInfo.InvariantCulture, out var parsedBrightness))
                    {
                        // Maps the parsed value linearly to about -1 to 1: -253 gives -1, 0 gives
                        // about -0.004 and 254 gives about 0.996.
                        brightness = (parsedBrightness + 253) / (double) (254 * 2) * 2 - 1;
                    }
                }

                if (!contrast.HasValue)
                {
                    var contrastElements = rootElements.Descendants("CONTRAST").ToArray();
                    if (contrastElements.Length == 1 &&
                        int.TryParse(
                            contrastElements[0].Value,
                            NumberStyles.Integer,
                            CultureInfo.InvariantCulture, out var parsedContrast))
                    {
                        // Maps -126 to -1 and 127 to 1, so 0 gives about 0.992.
                        contrast = (parsedContrast + 126) / (double) 253 * 2 - 1;
                    }
                }

                // Filter order follows FILTERCLASS, FILTERCLASS1 and FILTERCLASS2. Unknown or
                // missing codes are dropped, and a repeated code yields a repeated name.
                var activeFilterNames = new[]
                    {
                        GetFilterClass(iniElement, "FILTERCLASS"),
                        GetFilterClass(iniElement, "FILTERCLASS1"),
                        GetFilterClass(iniElement, "FILTERCLASS2")
                    }.Where(filterName => !string.IsNullOrEmpty(filterName))
                    .ToArray();

                var wwe = new int[0];
                XElement descendantWWE;
                if ((descendantWWE = iniElement.Element("WWE")) != null)
                {
                    // Each comma-separated entry keeps its position, and an unparsable entry stays
                    // 0 instead of shifting later values.
                    var wweSplit = descendantWWE.Value.Split(',');
                    wwe = new int[wweSplit.Length];
                    for (var i = 0; i < wweSplit.Length; i++)
                    {
                        if (int.TryParse(wweSplit[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out var number))
                        {
                            wwe[i] = number;
                        }
                    }
                }

                var filtersHandles = BuildFilterHandles(activeFilterNames, wwe);

                // With applyFilter false the filters are still built but not passed on.
                return new MediaFrameConfiguration(applyFilter ? filtersHandles : null, lUT, brightness, contrast, false, false, hasManualPostprocessing);
            }

            return new MediaFrameConfiguration((IEnumerable<IFilterHandle>) null, lUT, brightness, contrast, false, false, hasManualPostprocessing);
        }

        private static Vector3D? TryGetVector3D(XContainer libParams, string keyX, string keyY, string keyZ)
        {
            var x = TryGetDouble(libParams, keyX);
            var y = TryGetDouble(libParams, keyY);
            var z = TryGetDouble(libParams, keyZ);

            Vector3D? vector = null;

            if (x.HasValue && y.HasValue && z.HasValue)
            {
                vector = new Vector3D(x.Value, y.Value, z.Value);
            }

            return vector;
        }

        private static double? TryGetDouble(XContainer allAttributes, string name)
        {
            var element = allAttributes.Element(name);

            // Only a direct child element is read, and its text is parsed as a float with the
            // invariant culture.
            if (element != null && double.TryParse(element.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var result))
            {
                return result;
            }

            return null;
        }

        private static double? GetParsedDoubleValue(string valueToParse)
        {
            // Commas become dots, so "1,25" gives 1.25. AllowDecimalPoint without sign or
            // thousands handling means "-1.5" or "1,000.5" return null.
            if (double.TryParse(valueToParse.Replace(',', '.'), NumberStyles.AllowDecimalPoint,
                CultureInfo.InvariantCulture, out var result))
            {
                return result;
            }

            return null;
        }

        private static IEnumerable<IFilterHandle> BuildFilterHandles(IEnumerable<string> activeFilterNames, IList<int> wwe)
        {
            var filtersHandles = new List<IFilterHandle>();

            foreach (var curFilter in activeFilterNames)
            {
                // The unsharp filter needs exactly five WWE values in the order its constructor
                // takes them; with any other count it is left out.
                if ((curFilter == "UnsharpFilter") && (wwe.Count == 5))
                {
                    var unsharpFilter = new UnsharpFilterParameters(wwe[0], wwe[1], wwe[2], wwe[3], wwe[4]);
                    filtersHandles.Add(unsharpFilter);
                }
                else if (curFilter == "CLAHEFilter")
                {
                    filtersHandles.Add(new ClaHeFilterParameters());
                }
                else if (curFilter == "MedianFilter")
                {
                    filtersHandles.Add(new MedianFilterParameters());
                }
            }

            return filtersHandles;
        }

        private static string GetFilterClass(XContainer elem, string name)
        {
            XElement filterClassElement;
            if ((filterClassElement = elem.Element(name)) != null)
            {
                // Codes other than "1", "2" and "3" fall through and give null, as a missing
                // element does.
                switch (filterClassElement.Value)
                {
                    case "1":
                        return "CLAHEFilter";
                    case "2":
                        return "UnsharpFilter";
                    case "3":
                        return "MedianFilter";
                }
            }

            return null;
        }
    }
}
