using System;
using System.Globalization;
using System.Linq;
using VelnoLin.Business.MediaManagement.Acquisition;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.Types;
using Evvovik.MediaStorage.RawInfo;
using Evvovik.MediaStorage.Tools;

namespace Evvovik.MediaStorage.RawConvert
{
    /// <summary>
    /// Converts the key/value acquisition data of classic images (the keys StorageMetadataGatherer
    /// reads: Make, HW, SW, TimeStamp, Type, Regio, XRayParam, AutoCorr, NGDevicePluginData,
    /// NGDoseValues, NGPostProcessing) to an acquisition info, the same way as the classic TIFF data.
    /// </summary>
    public static class AcquisitionRawInfoConverter
    {
        public static AcquisitionInfo ConvertToAcquisitionInfo(AcquisitionRawInfo acquisitionRawInfo)
        {
            string Get(string key) => acquisitionRawInfo.AcquisitionData.Find(d => d.Item1 == key)?.Item2;

            var software = new XGSoftwareString(Get("SW"));
            var generalAcquisitionInfo = new GeneralAcquisitionInfo
            {
                Producer = Get("Make"),
                Hardware = Get("HW"),
                AcquisitionDriver = software.Logo + " " + software.Version,
                AcquisitionDateTime = TryParseTimeStamp(Get("TimeStamp"))
            };

            var type = ClassicTakeTypeHelper.SanitizeTakeTypePart(Get("Type"));
            var region = ClassicTakeTypeHelper.SanitizeTakeTypePart(Get("Regio"));
            generalAcquisitionInfo.SetClassicTakeType(type, region);

            var xrayParams = Get("XRayParam").GetDicomTagData();
            generalAcquisitionInfo.SetOrAddValues(xrayParams);

            var filters = generalAcquisitionInfo.ProcessEvvovikPrivateTag(Get("NGDevicePluginData"), Get("NGDoseValues"));
            var orientationMarkers = RawInfoToAcquisitionInfoConverter.ParseOrientationMarkers(null, region, type, xrayParams, software).ToList();
            var mediaFrameConfiguration = RawInfoToAcquisitionInfoConverter.ExtractMediaFrameConfiguration(Get("NGPostProcessing"), software.State == ".", null, null, null);

            return new AcquisitionInfo(generalAcquisitionInfo, mediaFrameConfiguration, orientationMarkers, (Get("AutoCorr") ?? string.Empty).ParseAutoCorr(), filters, null, null);
        }

        /// <summary>Time stamps are stored as "yyyy:MM:dd HH:mm:ss" (as the TIFF DateTime) or "yyyyMMddHHmmss"; others give null.</summary>
        private static DateTime? TryParseTimeStamp(string timeStamp)
        {
            if (string.IsNullOrWhiteSpace(timeStamp))
                return null;
            return DateTime.TryParseExact(timeStamp.Trim(), new[] { "yyyy:MM:dd HH:mm:ss", "yyyyMMddHHmmss" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var result)
                ? result
                : (DateTime?)null;
        }
    }
}
