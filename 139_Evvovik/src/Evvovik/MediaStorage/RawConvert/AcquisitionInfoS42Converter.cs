/*
 * Converts an AcquisitionInfoS42 record into an AcquisitionInfo through the
 * ConvertToAcquisitionInfo extension method. That method calls one private builder per section,
 * and each builder reads only the source record. The Try builders return null when their source
 * fields are missing. The results are then assembled into one AcquisitionInfo. The volume-specific
 * section exists only when spatial or simple material data is present, so head pose and panorama
 * regions are dropped for any source that has neither.
 */
using VelnoLin.Business.MediaManagement.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Tools;
using VelnoLin.Tools.Types;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using System.Windows.Media.Media3D;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;

namespace Evvovik.MediaStorage.RawConvert
{
    public static class AcquisitionInfoS42Converter
    {
        /// <summary>
        /// No builder depends on another's output, so the call order here carries no data between
        /// steps. The filter handle is always passed as null.
        /// </summary>
        public static AcquisitionInfo ConvertToAcquisitionInfo(this AcquisitionInfoS42 acquisitionInfoS42)
        {
            var generalAcquisitionInfo = BuildGeneralAcquisitionInfo(acquisitionInfoS42);
            var orientationMarkers = GetValidOrientationMarkers(acquisitionInfoS42);
            // Only AutoCal comes from the source; every other AutoCorrModel argument is a fixed
            // literal or an empty value.
            var autoCorrModel = new AutoCorrModel(1, new int[0], string.Empty, string.Empty, string.Empty, acquisitionInfoS42.AutoCal, string.Empty);
            var headPose = TryBuildHeadPose(acquisitionInfoS42);
            var panoramaRegions = TryBuildPanoramaRegions(acquisitionInfoS42);
            var iSpatialInformation = TryBuildSpatialInformation(acquisitionInfoS42);
            var simpleMaterialInformation = TryBuildSimpleMaterialInformation(acquisitionInfoS42);
            var materialInformation = BuildMaterialInformation(acquisitionInfoS42);

            VolumeSpecificAcquisitionInfo? volumeSpecificAcquisitionInfo = null;
            // Head pose, panorama regions and material list are built above regardless, but they
            // only reach the result through this object. A record with a head pose and curves but
            // no RotationCenter, IncisalPoint, Origin or StructureOffset therefore loses them.
            if (iSpatialInformation is not null || simpleMaterialInformation is not null)
            {
                volumeSpecificAcquisitionInfo = new VolumeSpecificAcquisitionInfo(iSpatialInformation, simpleMaterialInformation, materialInformation, headPose, panoramaRegions);
            }
            
            var mediaFrameConfiguration = BuildMediaFrameConfiguration(acquisitionInfoS42);
            var exposureMeterInfo = TryBuildExposureMeterInfo(acquisitionInfoS42);
            
            return new AcquisitionInfo(
                generalAcquisitionInfo: generalAcquisitionInfo, 
                mediaFrameConfiguration: mediaFrameConfiguration, 
                orientationMarkers: orientationMarkers, 
                autoCorrModel: autoCorrModel, 
                filterHandle: null, 
                volumeSpecificAcquisitionInfo: volumeSpecificAcquisitionInfo,
                exposureMeterInfo: exposureMeterInfo);
        }

        /// <summary>
        /// Returns null unless both a head pose and a curve list are present, even though the head
        /// pose itself is not used here. Regions are keyed by curve Id, and Dictionary.Add throws
        /// an ArgumentException if two curves share an Id.
        /// </summary>
        private static Dictionary<string, PanoramaRegion>? TryBuildPanoramaRegions(AcquisitionInfoS42 acquisitionInfoS42)
        {
            if (acquisitionInfoS42.PanCurveInfo?.HeadPose is null || acquisitionInfoS42.PanCurveInfo.PanCurves is null)
            {
                return null;
            }

            var panoramaRegions = new Dictionary<string, PanoramaRegion>();
            foreach (var panoramaCurve in acquisitionInfoS42.PanCurveInfo.PanCurves)
            {
                panoramaRegions.Add(panoramaCurve.Id, panoramaCurve.ToOws());
            }

            return panoramaRegions;
        }

        /// <summary>
        /// Normal, width and angle are fixed values; only thickness, points and translation come
        /// from the curve.
        /// </summary>
        private static PanoramaRegion ToOws(this PanCurve source)
        {
            return new PanoramaRegion(
                normal: new Vector3D(0.0, 0.0, 1.0),
                thickness: source.Thickness,
                width: 200,
                spline: source.Points.ToOws(source.TranslationX, source.TranslationY),
                angleDeg: 0);
        }

        /// <summary>
        /// Each inner list is read as x at index 0 and y at index 1, and z is set to 0. For
        /// example, [12.5, 40.0, 7.0] becomes Point3D(12.5, 40.0, 0), and any value after index 1
        /// is ignored. A list with fewer than two entries throws. The curve's translation becomes
        /// the spline's offset vector.
        /// </summary>
        private static OwsSpline ToOws(this IEnumerable<List<double>> points, double translationX, double translationY)
            => new(points.Select(point => new Point3D(point[0], point[1], 0)).ToList(), 0.0, new Vector(translationX, translationY));

        /// <summary>
        /// Copies roll, pitch and yaw in that order and passes zero for the remaining three Pose3D
        /// arguments.
        /// </summary>
        private static Pose3D? TryBuildHeadPose(AcquisitionInfoS42 acquisitionInfoS42)
        {
            var headPose = acquisitionInfoS42.PanCurveInfo?.HeadPose;
            return headPose is null
                ? null
                : new Pose3D(headPose.Roll, headPose.Pitch, acquisitionInfoS42.PanCurveInfo.HeadPose.Yaw, 0, 0, 0);
        }

        /// <summary>
        /// Produces at most one marker. An empty array is returned when the marker is absent, its
        /// LRMark is null, empty or whitespace, or its position is Alignment2D.None, so callers
        /// never receive null.
        /// </summary>
        private static IReadOnlyCollection<OrientationMarker> GetValidOrientationMarkers(AcquisitionInfoS42 acquisitionInfoS42)
        {
            var orientationMarkerS41 = acquisitionInfoS42.OrientationMarker;

            if (string.IsNullOrWhiteSpace(orientationMarkerS41?.LRMark) || orientationMarkerS41.LogicalPosition == Alignment2D.None)
            {
                return new OrientationMarker[0];
            }

            return new[] { ToInternalMarker(orientationMarkerS41) };
        }

        private static MediaFrameConfiguration? BuildMediaFrameConfiguration(AcquisitionInfoS42 acquisitionInfoS42)
        {
            // A null ImageProcessingHints or FilterInfos would throw here, because neither is
            // checked before use. The order of the handles follows the source filter list.
            var filterHandles = acquisitionInfoS42.ImageProcessingHints.FilterInfos.Select(CreateFilterHandleByFilterInfo).ToList();

            // The LUT is always null and all three correction flags are always false; only
            // brightness and contrast come from the source.
            return new MediaFrameConfiguration(
                filterHandles: filterHandles,
                lutValues: null,
                brightness: acquisitionInfoS42.ImageProcessingHints.Brightness,
                contrast: acquisitionInfoS42.ImageProcessingHints.Contrast,
                aecCorrectionEnabled: false,
                gammaCorrectionEnabled: false,
                obsCorrectionEnabled: false);
        }

        /// <summary>
        /// Matching uses C# string switch semantics, so it is exact and case-sensitive. The three
        /// recognised keys get parameter objects built with their default constructors, so the
        /// source FilterParameter is not carried over for them. Any other key, such as
        /// "unsharpFilter" with a lower-case u, falls to the generic handle, which keeps both key
        /// and parameter.
        /// </summary>
        private static IFilterHandle CreateFilterHandleByFilterInfo(FilterInfoS42 filterInfo)
        {
            switch (filterInfo.FilterKey)
            {
                case "UnsharpFilter":
                    return new UnsharpFilterParameters();
                case "CLAHEFilter":
                    return new ClaHeFilterParameters();
                case "MedianFilter":
                    return new MedianFilterParameters();
                default:
                    return new GenericFilterHandle(filterInfo.FilterKey, filterInfo.FilterParameter);
            }
        }

        /// <summary>
        /// Only StructureOffset is read; the whole object is null when that nullable value has
        /// none.
        /// </summary>
        private static ISimpleMaterialInformation? TryBuildSimpleMaterialInformation(AcquisitionInfoS42 acquisitionInfoS42)
        {
            if (acquisitionInfoS42.StructureOffset is null)
            {
                return null;
            }

            return new SimpleMaterialInformation
            {
                StructureOffset = acquisitionInfoS42.StructureOffset.Value
            };
        }

        /// <summary>
        /// Entries rejected by TryBuildMaterialInformation are filtered out, so the list may be
        /// shorter than MaterialParameter or empty, but never contains nulls. A null
        /// MaterialParameter collection would throw.
        /// </summary>
        private static List<IMaterialInformation> BuildMaterialInformation(AcquisitionInfoS42 acquisitionInfoS42)
        {
            return acquisitionInfoS42.MaterialParameter
                .Select(TryBuildMaterialInformation)
                .Where(it => it is not null)
                .ToList();
        }

        private static IMaterialInformation? TryBuildMaterialInformation(MaterialParameter materialParameter)
        {
            // An exact zero attenuation or mean, or a missing sigma, discards the entry. A value
            // of 0.001f is accepted, since the comparison is exact equality.
            if (materialParameter.AttenuationAt50KeV == 0.0f || materialParameter.Mean == 0.0f || materialParameter.Sigma is null)
            {
                return null;
            }

            return new MaterialInformation(
                materialParameter.DeveloperReadableName,
                materialParameter.AttenuationAt50KeV,
                materialParameter.Mean,
                materialParameter.Sigma);
        }

        /// <summary>
        /// All four exposure values are copied unchanged: Low, High, Optimum and Value.
        /// </summary>
        private static ExposureMeterInfo? TryBuildExposureMeterInfo(AcquisitionInfoS42 acquisitionInfoS42)
        {
            var exposureQuality = acquisitionInfoS42.ExposureQuality;
            if (exposureQuality is null)
            {
                return null;
            }

            return new ExposureMeterInfo(
                lowerBoundary: exposureQuality.Low,
                upperBoundary: exposureQuality.High,
                optimalValue: exposureQuality.Optimum,
                value: exposureQuality.Value);
        }

        private static ISpatialInformation? TryBuildSpatialInformation(AcquisitionInfoS42 acquisitionInfoS42)
        {
            // All three points are required together; if any one is missing, the spatial section
            // is skipped entirely.
            if (acquisitionInfoS42.RotationCenter is null || acquisitionInfoS42.IncisalPoint is null || acquisitionInfoS42.Origin is null)
            {
                return null;
            }

            return new SpatialInformation
            {
                RotationCenter = acquisitionInfoS42.RotationCenter,
                IncisalPoint = acquisitionInfoS42.IncisalPoint,
                Origin = acquisitionInfoS42.Origin
            };
        }
        /// <summary>
        /// Fields are copied one-to-one except Vendor, which maps to Producer, and ForheadBrace.
        /// </summary>
        private static GeneralAcquisitionInfo BuildGeneralAcquisitionInfo(AcquisitionInfoS42 acquisitionInfoS42)
        {
            var generalAcquisitionInfo = new GeneralAcquisitionInfo
            {
                AcquisitionDateTime = acquisitionInfoS42.AcquisitionDateTime,
                Hardware = acquisitionInfoS42.Hardware,
                Producer = acquisitionInfoS42.Vendor,
                AcquisitionDriver = acquisitionInfoS42.AcquisitionDriver,
                ImageAreaDoseProduct = acquisitionInfoS42.ImageAreaDoseProduct,
                ExposureTime = acquisitionInfoS42.ExposureTime,
                XRayTubeCurrent = acquisitionInfoS42.XRayTubeCurrent,
                XRayTubeVoltage = acquisitionInfoS42.XRayTubeVoltage,
                TripodPosition = acquisitionInfoS42.TripodPosition,
                TempleWidth = acquisitionInfoS42.TempleWidth,
                ForheadBrace = acquisitionInfoS42.ForheadBrace * 1000,
                JawForm = acquisitionInfoS42.JawForm,
                SequenceID = acquisitionInfoS42.SequenceID,
                CameraSerial = acquisitionInfoS42.CameraSerial,
                AcquisitionWasInterrupted = acquisitionInfoS42.AcquisitionWasInterrupted,
                DeviceSerial = acquisitionInfoS42.DeviceSerial,               
                SoftwareVersion = acquisitionInfoS42.SoftwareVersion,               
                ImageProcessingSoftwareVersion = acquisitionInfoS42.ImageProcessingSoftwareVersion,               
                TubeSerial = acquisitionInfoS42.TubeSerial,               
                DiaphragmSerial = acquisitionInfoS42.DiaphragmSerial
            };
            // Take type and region are applied after the initializer through SetClassicTakeType
            // rather than as plain properties.
            generalAcquisitionInfo.SetClassicTakeType(acquisitionInfoS42.TakeType, acquisitionInfoS42.Region);
            return generalAcquisitionInfo;
        }

        /// <summary>
        /// The converted marker is always marked as not burned in and gets a zero offset, because
        /// new Vector() is (0, 0). Only position and LRMark are copied.
        /// </summary>
        private static OrientationMarker ToInternalMarker(OrientationMarkerS41 orientationMarkerS41)
        {
            return new OrientationMarker
            {
                IsBurnedIn = false,
                LogicalPosition = orientationMarkerS41.LogicalPosition,
                LRMark = orientationMarkerS41.LRMark,
                Offset = new Vector()
            };
        }
    }
}
