using System;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Tools.Types;
using Evvovik.Api.AppServices.V2.Types.Media;
using ApiPixelFormat = Evvovik.Api.AppServices.V2.Types.Media.PixelFormat;
using ApiGeneralAcquisitionInfo = Evvovik.Api.AppServices.V2.Types.Media.GeneralAcquisitionInfo;
using ApiOrientationMarker = Evvovik.Api.AppServices.V2.Types.Media.OrientationMarker;

namespace Evvovik.Api.AppServices.V2.Client
{
    /// <summary>
    /// Conversions between the version 2 types and the program's own.
    /// </summary>
    public static class AppServiceDtoExtensions
    {
        /// <summary>The app services' view of a media descriptor; null stays null.</summary>
        public static DescriptorInfo ToAppServiceDto(this IMediaBaseDescriptorModel descriptor)
        {
            if (descriptor == null)
                return null;

            return new DescriptorInfo
            {
                LogicalName = descriptor.LogicalName,
                ClassicTakeType = descriptor.ClassicTakeType
            };
        }

        /// <summary>Copies the recorded (non-null) values into <paramref name="target"/>.</summary>
        public static void MapValuesTo(this ApiGeneralAcquisitionInfo source, AcquisitionInfoS42 target)
        {
            // Only source is checked; target must not be null either, since every line below
            // dereferences it.
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            // Where the source has no value, ?? keeps the target's, so a partial source leaves the
            // rest of the target unchanged.
            target.AcquisitionDateTime = source.AcquisitionDateTime ?? target.AcquisitionDateTime;
            target.Vendor = source.Vendor ?? target.Vendor;
            target.Hardware = source.Hardware ?? target.Hardware;
            target.DeviceSerial = source.DeviceSerial ?? target.DeviceSerial;
            target.SoftwareVersion = source.SoftwareVersion ?? target.SoftwareVersion;
            target.TakeType = source.TakeType ?? target.TakeType;
            target.Region = source.Region ?? target.Region;
            target.ExposureTime = source.ExposureTime ?? target.ExposureTime;
            target.XRayTubeCurrent = source.XRayTubeCurrent ?? target.XRayTubeCurrent;
            target.XRayTubeVoltage = source.XRayTubeVoltage ?? target.XRayTubeVoltage;
            target.ImageAreaDoseProduct = source.ImageAreaDoseProduct ?? target.ImageAreaDoseProduct;
        }

        /// <summary>Sets the orientation marker of <paramref name="target"/>.</summary>
        public static void MapValuesTo(this ApiOrientationMarker source, AcquisitionInfoS42 target)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            // Unlike the general values, the marker is replaced as a whole. Position is mapped by
            // member name, so Alignment2D needs a member named like each Position value, or
            // Enum.Parse throws.
            target.OrientationMarker = new OrientationMarkerS41
            {
                LRMark = source.LRMark,
                LogicalPosition = (Alignment2D)Enum.Parse(typeof(Alignment2D), source.Position.ToString())
            };
        }

        /// <summary>Copies the recorded (non-null) values into <paramref name="target"/>.</summary>
        public static void MapValuesTo(this AutoCorrAcquisitionInfo source, AcquisitionInfoS42 target)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            // A null AutoCal keeps the target's value.
            target.AutoCal = source.AutoCal ?? target.AutoCal;
        }

        /// <summary>The WPF pixel format of the same layout.</summary>
        public static System.Windows.Media.PixelFormat ToWpfPixelFormat(this ApiPixelFormat pixelFormat)
        {
            switch (pixelFormat)
            {
                case ApiPixelFormat.Gray8:
                    return PixelFormats.Gray8;
                case ApiPixelFormat.Gray16:
                    return PixelFormats.Gray16;
                case ApiPixelFormat.Bgr24:
                    return PixelFormats.Bgr24;
                case ApiPixelFormat.Rgb24:
                    return PixelFormats.Rgb24;
                case ApiPixelFormat.Bgra32:
                    return PixelFormats.Bgra32;
                // Formats without a counterpart here throw instead of falling back to a default.
                default:
                    throw new ArgumentOutOfRangeException(nameof(pixelFormat), pixelFormat, null);
            }
        }
    }
}
