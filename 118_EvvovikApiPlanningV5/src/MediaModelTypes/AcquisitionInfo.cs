using System;

namespace Evvovik.Api.Planning.V5.MediaModelTypes
{
    /// <summary>
    /// Base for acquisition details; all constructors are internal, so only this assembly creates
    /// instances, and the setters are private, so values stay fixed once built.
    /// </summary>
    public class AcquisitionInfo
    {
        internal AcquisitionInfo()
        {
        }

        /// <summary>
        /// DeviceSoftware shall follow the "major.minor.build" versioning rule.
        /// And every build gives a build number with an empty label.
        /// </summary>
        /// <param name="deviceTypeId">General device-type ID</param>
        /// <param name="deviceSoftwareVersion">Device software version number</param>
        /// <param name="acquisitionTimeStamp">The time of acquisition</param>
        internal AcquisitionInfo(string deviceTypeId, string deviceSoftwareVersion, DateTime? acquisitionTimeStamp)
        {
            DeviceTypeId = deviceTypeId;
            DeviceSoftwareVersion = deviceSoftwareVersion;
            AcquisitionTimeStamp = acquisitionTimeStamp;
        }

        /// <summary>
        /// Any of these may be null, because the constructor stores its arguments without checks.
        /// </summary>
        public string DeviceTypeId { get; private set; }
        public string DeviceSoftwareVersion { get; private set; }
        public DateTime? AcquisitionTimeStamp { get; private set; }
    }
}
