/*
 * Fills acquisition and image-plane attributes of a DicomWriter from a string tag dictionary,
 * choosing which ones by the raster header. SetXRayAcquisitionModuleAttributes reads values
 * through Find and through two helpers that filter free text down to allowed letters. A null
 * header or a non-Bgr24 format writes the four group 0x0018 values. A non-null header then writes
 * laterality and orientation in group 0x0020, while a null header sets the device serial instead.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.MediaFileIO;

namespace Evvovik.MediaStorage.Tools
{
    internal static class DicomModuleWriterUtils
    {
        private const ushort XRayAcquisitionGroup = 0x0018;
        private const ushort XRayTubeVoltageElement = 0x0060;
        private const ushort XRayTubeCurrentElement = 0x1151;
        private const ushort ExposureTimeElement = 0x1150;
        private const ushort ImageAreaDoseProductElement = 0x115E;

        private const ushort ImagePlaneGroup = 0x0020;
        private const ushort ImageLateralityElement = 0x0062;
        private const ushort LateralityElement = 0x0060;
        private const ushort PatientOrientationElement = 0x0020;

        internal static void SetXRayAcquisitionModuleAttributes(this DicomWriter dicomWriter, Dictionary<string, string> dicomTags, RasterImageHeader rasterImageHeader)
        {
            bool isColorImage = rasterImageHeader != null;
            bool isRadiologicalImage = (rasterImageHeader == null || rasterImageHeader.Format != System.Windows.Media.PixelFormats.Bgr24);

            //XRayTubeVoltage
            if (isRadiologicalImage)
            {
                dicomWriter.SetStringValue(XRayAcquisitionGroup, XRayTubeVoltageElement, Find(dicomTags, "XRayTubeVoltage"));

                //XRayTubeCurrent
                dicomWriter.SetStringValue(XRayAcquisitionGroup, XRayTubeCurrentElement, Find(dicomTags, "XRayTubeCurrent"));

                //ExposureTime
                dicomWriter.SetStringValue(XRayAcquisitionGroup, ExposureTimeElement, Find(dicomTags, "ExposureTime"));

                //ImageAreaDoseProduct
                dicomWriter.SetStringValue(XRayAcquisitionGroup, ImageAreaDoseProductElement, Find(dicomTags, "ImageAreaDoseProduct"));
            }

            if (isColorImage)
            {
                // A Bgr24 header sends laterality to element 0x0060 rather than 0x0062; a missing
                // or unusable "Page" value becomes "B".
                var imageLateralityTag = isRadiologicalImage ? ImageLateralityElement : LateralityElement;

                //ImageLaterality
                dicomWriter.SetStringValue(ImagePlaneGroup, imageLateralityTag, GetLaterality(dicomTags) ?? "B");

                //PatientOrientation
                var patientOrientation = GetPatientOrientation(dicomTags);
                // When the orientation can't be reduced to two letters, the tag is still written,
                // only empty.
                if (patientOrientation != null)
                    dicomWriter.SetStringValue(ImagePlaneGroup, PatientOrientationElement, patientOrientation);
                else
                    dicomWriter.InsertEmptyTag(ImagePlaneGroup, PatientOrientationElement);
            }
            else //SC Image Module
            {
                //DeviceSerialNumber
                var deviceSerialNumber = Find(dicomTags, "DeviceSerial");
                var cameraSerialNumer = Find(dicomTags, "CameraSerial");

                // The camera serial is used whenever the device serial is empty, which includes a
                // missing "DeviceSerial" key, since Find returns an empty string.
                dicomWriter.DicomRadiation.DeviceSerialNumber = (deviceSerialNumber.IsNullOrEmpty() ? cameraSerialNumer : deviceSerialNumber);
            }
        }
        private static string GetPatientOrientation(Dictionary<string, string> dicomTags)
        {
            if (!dicomTags.ContainsKey("Orientation"))
                return null;
            // Every character outside A, P, R, L, H and F is dropped: "A-F" becomes "AF" and is
            // returned as "A\F", the two letters joined by a backslash. Any other count of
            // remaining letters, such as "APR", gives null.
            var rgx = new Regex("[^APRLHF]");
            var orientationTagSafe = rgx.Replace(dicomTags["Orientation"], string.Empty);
            if (orientationTagSafe.Count() != 2)
                return null;
            return orientationTagSafe[0] + @"\" + orientationTagSafe[1];
        }

        private static string GetLaterality(Dictionary<string, string> dicomTags)
        {
            if (!dicomTags.ContainsKey("Page"))
                return null;
            // Keeps only R, L, B and U, so "R side" yields "R" and "left" yields null; several
            // kept letters, like "RL", are returned together.
            var rgx = new Regex("[^RLBU]");
            var lateralityTagSafe = rgx.Replace(dicomTags["Page"], string.Empty);
            if (string.IsNullOrEmpty(lateralityTagSafe))
                return null;
            return lateralityTagSafe;
        }

        private static string Find(Dictionary<string, string> dicomTags, string key)
        {
            // Missing keys give an empty string rather than null, so callers pass "" to
            // SetStringValue.
            return dicomTags.ContainsKey(key) ? dicomTags[key] : string.Empty;
        }
    }
}
