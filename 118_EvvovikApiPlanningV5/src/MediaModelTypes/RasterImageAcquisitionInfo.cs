/*
 * Carries acquisition data for raster images: device type, device software version and an optional
 * timestamp, all stored by AcquisitionInfo.
 */
using System;

namespace Evvovik.Api.Planning.V5.MediaModelTypes
{
    public class RasterImageAcquisitionInfo : AcquisitionInfo
    {
        /// <summary>
        /// Leaves all three inherited properties null.
        /// </summary>
        internal RasterImageAcquisitionInfo()
        {
        }

        internal RasterImageAcquisitionInfo(string deviceTypeId, string deviceSoftwareVersion, DateTime? acquisitionTimeStamp)
                            : base(deviceTypeId, deviceSoftwareVersion, acquisitionTimeStamp)
        {
        }
    }
}
