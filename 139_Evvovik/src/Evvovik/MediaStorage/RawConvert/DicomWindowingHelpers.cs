/*
 * Derives display windowing for a DICOM image from its header. It computes a brightness and
 * contrast pair from the Window Center, Window Width and Bits Stored tags, and rebuilds a lookup
 * table from the VOI LUT sequence, which the reader exposes as an XML string. Both public entry
 * points run the same two private extractions. One opens and disposes its own reader over the raw
 * header bytes and returns null when nothing is found. The other uses a caller-owned reader and
 * hands its results, with the post-processing settings, to RawInfoToAcquisitionInfoConverter.
 * Brightness and contrast are returned normalised to the range -1 to 1.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.MediaFileIO.DicomTagGroups;
using VelnoLin.Tools.Xml;
using Evvovik.MediaStorage.RawInfo;
using FloatingPointExtensions = VelnoLin.Tools.Extensions.FloatingPointExtensions;
using IComparableExtensions = VelnoLin.Tools.Extensions.IComparableExtensions;
using StringExtensions = VelnoLin.Tools.Extensions.StringExtensions;

namespace Evvovik.MediaStorage.RawConvert
{
    /// <summary>
    /// Gets the windowing(brightness and contrast) from dicom files
    /// </summary>
    public abstract class DicomWindowingHelpers
    {
        /// <summary>
        /// Gets the windowing(brightness and contrast) from dicom files
        /// </summary>
        /// <returns>MediaFrameConfiguration</returns>
        public static MediaFrameConfiguration TryGetMediaFrameConfiguration
            (DicomRawInfo dicomRawInfo)
        {
            // Declared outside the try so the finally block can dispose it; if the constructor
            // throws, it stays null and nothing is disposed.
            DicomReader dicomHeaderReader = null;
            MediaFrameConfiguration configuration = null;

            // There is no catch, so parse errors such as a non-numeric LUT descriptor propagate to
            // the caller after the reader is disposed; a null result only means no windowing was
            // found.
            try
            {
                dicomHeaderReader =
                    new DicomReader(new MemoryStream(dicomRawInfo.DicomHeader));
                TryGetBrightnessContrast(dicomRawInfo, dicomHeaderReader, out var    brightness, out var contrast);
                
                ushort[] lut = ConvertDcmtkXMLLutToLUTTable(dicomHeaderReader.
                        DicomImaging.VOILUTSequence);
                
                // A configuration is built when at least one of the three values exists; otherwise
                // the method returns null.
                if (brightness.HasValue || contrast.HasValue || lut != null)
                {
                    configuration = new MediaFrameConfiguration(null, lut,
                        brightness, contrast, false,
                        false, false);
                }
            }
            finally
            {
                if(dicomHeaderReader != null)
                    dicomHeaderReader.Dispose();
            }
            
            return configuration;
        }
        
        /// <summary>
        /// Gets the windowing(brightness and contrast) from dicom files
        /// </summary>
        /// <returns>MediaFrameConfiguration</returns>
        public static MediaFrameConfiguration GetMediaFrameConfiguration(
            DicomRawInfo dicomRawInfo, DicomReader dicomHeaderReader, NgProperties parts)
        {
            // The reader belongs to the caller and is not disposed here; any of the three values
            // may be null when passed on.
            TryGetBrightnessContrast(dicomRawInfo, dicomHeaderReader, out var brightness, out var contrast);
                
            ushort[] lut = ConvertDcmtkXMLLutToLUTTable(dicomHeaderReader.DicomImaging.VOILUTSequence);
            
            return RawInfoToAcquisitionInfoConverter.ExtractMediaFrameConfiguration(
                parts.NgPostProcessing, false, brightness, contrast, lut);
        }

        private static void TryGetBrightnessContrast
            (object dicomRawInfo, DicomReader dicomHeaderReader, out double? brightness, out double? contrast)
        {
            brightness = null;
            contrast = null;

            var dicomImaging = dicomHeaderReader.DicomImaging;

            var photometricInterpretation =
                dicomImaging.PhotometricInterpretation;

            // MONOCHROME1 images get no brightness or contrast, but the callers still read the LUT
            // for them.
            if (photometricInterpretation == 
                DicomImagingGroup.Photometric_Interpretation.
                    Monochrome1.ToString())
                return;
            
            // Try to get windows width and center from dicom tags
            var windowCenter = dicomImaging.WindowCenter;
            var windowWidth = dicomImaging.WindowWidth;

            // Both window tags and the bit depth are needed; if any is missing, both outputs stay
            // null.
            if (windowCenter.HasValue && windowWidth.HasValue)
            {
                var bitsStored = dicomImaging.BitsStored;
                
                if (bitsStored.HasValue)
                {
                    var bitsStoredValue = bitsStored.Value;
                
                    // Largest pixel value for the stored depth, e.g. 12 bits gives 2^12 - 1 =
                    // 4095.
                    var maxContrast =
                        (int) (Math.Pow(2, bitsStoredValue) - 1);

                    ConvertDcmWindowingToBrightnessContrast(
                        windowCenter.Value, 
                        windowWidth.Value, maxContrast,
                        out brightness,
                        out contrast);
                }
            }
        }
        
        
        private static ushort[] 
            ConvertDcmtkXMLLutToLUTTable(string voilutSequence)
        {
            if (StringExtensions.IsNullOrEmpty(voilutSequence))
                return null;
            
            var doc = 
                XDocumentUtil.TryParse(voilutSequence);

            // TryParse yields null for unparsable XML, and the null-conditional then makes the
            // element null too.
            var lutDescriptorElement = 
                doc?.XPathSelectElement("sequence/item/element" + 
                                        "[@name='LUTDescriptor']");
             
            if(lutDescriptorElement == null)
                return null;
            
            // The descriptor is three backslash-separated integers in the order entry count, first
            // mapped input value, bits per entry.
            var lutDescriptor =
                lutDescriptorElement.Value.Split(
                    new [] { "\\" }, 
                    StringSplitOptions.RemoveEmptyEntries)
                    .Select(x => int.Parse(x,
                        NumberStyles.Integer)).ToList();

            if (lutDescriptor.Count != 3)
                return null;

            int firstEntry = Convert.ToInt32(lutDescriptor[1]);
                
            var numEntries = 
                Convert.ToInt32(lutDescriptor[0]);
            
            int nBits = Convert.ToInt32(lutDescriptor[2]);

            if (nBits != 8 && nBits != 16)
                return null;

            if (firstEntry < 0)
                return null;
            
            if (numEntries < 0)
                return null;

            // A zero count is read as 65536 entries, the full 16-bit range.
            if (numEntries == 0)
                numEntries = 65536;

            // Guards the later sum firstEntry + numEntries against int overflow.
            if (firstEntry > int.MaxValue - numEntries)
                return null;

            // The table covers every input of the given bit depth and grows if the mapped range
            // runs past it; e.g. descriptor 4\10\8 gives 256 slots.
            var tableSize = 1 << nBits;

            if (tableSize < firstEntry + numEntries)
                tableSize = firstEntry + numEntries;

            var lutDataElement = doc.
                XPathSelectElement("sequence/item/element" + 
                                   "[@name='LUTData']");

            var vrAttribute = lutDataElement?.Attribute("vr");

            if (vrAttribute == null)
                return null;

            var lutValues = 
                lutDataElement.Value.Split(
                    new[] {"\\"}, 
                    StringSplitOptions.RemoveEmptyEntries);

            List<ushort> lut;

            // US data is parsed as decimal; any other VR is parsed as hexadecimal digits.
            if (vrAttribute.Value == "US")
            {
                lut = lutValues.
                    Select(x => ushort.Parse(x, 
                        NumberStyles.Integer)).
                    ToList();
            }
            else
            {
                lut = lutValues.
                    Select(x => ushort.Parse(x, 
                        NumberStyles.AllowHexSpecifier)).
                    ToList();
            }

            // Surplus values beyond numEntries are ignored.
            if (lut.Count < numEntries)
                return null;
                
            var lutTable = new ushort[tableSize];
        
            // With descriptor 4\10\8, slots 0 to 9 take lut[0], slots 10 to 13 take lut[0..3], and
            // slots 14 to 255 take lut[3], so out-of-range inputs clamp to the end values.
            for (int i = 0; i < firstEntry; i++)
            {
                lutTable[i] = lut[0];
            }

            for (int i = firstEntry; i < firstEntry + numEntries; i++)
            {
                lutTable[i] = lut[i - firstEntry];
            }
            
            var lastValue = lut[numEntries - 1];
            for (int i = firstEntry + numEntries; i < tableSize; i++)
            {
                lutTable[i] = lastValue;
            }
            
            return lutTable;
        }

        private static void ConvertDcmWindowingToBrightnessContrast(
            double windowCenter, 
            double windowWidth, int maxValue, out double? brightness, 
            out double? contrast) 
        {
            brightness = null;
            contrast = null;

            // A window width of 1 or less is a hard threshold: the center is clamped to
            // 0..maxValue+1 and contrast is set to the maximum. E.g. with maxValue 4095 and center
            // 2048, brightness becomes 0.
            if (windowWidth <= 1.00)
            {
                if (windowCenter < 0.0)
                    windowCenter = 0.0;
                else if (windowCenter > maxValue + 1.0)
                    windowCenter = maxValue + 1.0;

                brightness = -2.0 * windowCenter + maxValue + 1.0;
                contrast = maxValue;
            }
            else if (!FloatingPointExtensions.AlmostEqual(windowWidth, 1.0))
            {
                // ratio between Dicom and IPicture slopes
                var coefficient = maxValue / (windowWidth - 1.0);

                // Worked example with maxValue 4095 and center 2048: width 4096 gives coefficient
                // 1, offset 0, and brightness and contrast 0. Width 8191 gives coefficient 0.5,
                // offset 1023.75, contrast -1023.75 and brightness 0.
                var offset = maxValue / 2.0 -
                             maxValue * (windowCenter - 0.5) / (windowWidth - 1.0);

                // Windows wider than the full range give a coefficient below 1 and negative
                // contrast; narrower windows give positive contrast.
                if (coefficient < 1.0)
                {
                    contrast = (coefficient - 1.0) * maxValue / 2.0;
                    brightness = (offset + contrast) * maxValue / (maxValue + 1.0);
                }
                else if (!FloatingPointExtensions.AlmostEqual(coefficient, 0.0))
                {
                    contrast = (1.0 - 1.0 / coefficient) * maxValue / 2.0;
                    brightness = offset / coefficient * maxValue / (maxValue + 1.0) + contrast;
                }
            }

            // If the width is only marginally above 1 or the coefficient is near zero, no branch
            // assigns a value and both results stay null. Brightness is always set together with
            // contrast.
            if (!contrast.HasValue)
                return;

            // Scales to -1..1; in the example above, contrast -1023.75 * 2 / 4095 = -0.5, and the
            // threshold case's 4095 becomes 2, which clamps to 1.
            contrast = IComparableExtensions.Clamp(contrast.Value * 2.0 / maxValue, -1.0, 1.0);
            brightness = IComparableExtensions.Clamp(brightness.Value * 2.0 / (2 * maxValue + 1), -1.0, 1.0);
        }
    }
}
