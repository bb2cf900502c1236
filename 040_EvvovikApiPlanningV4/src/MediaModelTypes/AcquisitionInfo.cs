/*
 * Immutable acquisition metadata: a base type with device type, software version and an optional
 * timestamp, plus raster and volume variants, where the volume one adds two optional 3D vectors.
 * All constructors are internal, so outside code can read these objects but only this assembly
 * creates them.
 */
using System;
using System.Windows.Media.Media3D;

namespace Evvovik.Api.Planning.V4.MediaModelTypes
{
    public class AcquisitionInfo
    {
        /// <summary>
        /// Leaves all three properties null; the derived parameterless constructors chain here.
        /// </summary>
        internal AcquisitionInfo()
        {
        }

        internal AcquisitionInfo(string deviceTypeId, string deviceSoftwareVersion,
            DateTime? acquisitionTimeStamp)
        {
            DeviceTypeId = deviceTypeId;
            DeviceSoftwareVersion = deviceSoftwareVersion;
            AcquisitionTimeStamp = acquisitionTimeStamp;
        }

        public string DeviceTypeId { get; private set; }
        public string DeviceSoftwareVersion { get; private set; }
        public DateTime? AcquisitionTimeStamp { get; private set; }
    }

    public class RasterImageAcquisitionInfo : AcquisitionInfo
    {
        internal RasterImageAcquisitionInfo()
        {
        }

        internal RasterImageAcquisitionInfo(string deviceTypeId, string deviceSoftwareVersion,
            DateTime? acquisitionTimeStamp)
            : base(deviceTypeId, deviceSoftwareVersion, acquisitionTimeStamp)
        {
        }
    }

    public class VolumeAcquisitionInfo : AcquisitionInfo
    {
        internal VolumeAcquisitionInfo()
        {
        }

        /// <summary>
        /// Either vector may be null on its own, and both are stored as given.
        /// </summary>
        internal VolumeAcquisitionInfo(string deviceTypeId, string deviceSoftwareVersion,
            DateTime? acquisitionTimeStamp, Vector3D? incisalPoint, Vector3D? origin)
            : base(deviceTypeId, deviceSoftwareVersion, acquisitionTimeStamp)
        {
            IncisalPoint = incisalPoint;
            Origin = origin;
        }

        public Vector3D? IncisalPoint { get; private set; }
        public Vector3D? Origin { get; private set; }
    }
}
