/*
 * Carries acquisition data for a volume. It adds an optional incisal point, an optional origin and
 * a list of material entries to the device and timestamp values that AcquisitionInfo stores.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace Evvovik.Api.Planning.V5.MediaModelTypes
{
    public class VolumeAcquisitionInfo : AcquisitionInfo
    {
        /// <summary>
        /// Leaves every property null, including the inherited ones.
        /// </summary>
        internal VolumeAcquisitionInfo()
        {
        }

        internal VolumeAcquisitionInfo(string deviceTypeId, string deviceSoftwareVersion, DateTime? acquisitionTimeStamp,
                                                                    Vector3D? incisalPoint, Vector3D? origin,
                                                                    IList<MaterialInformation> materialInfo) : base(deviceTypeId, deviceSoftwareVersion, acquisitionTimeStamp)
        {
            IncisalPoint = incisalPoint;
            Origin = origin;
            // The list is stored by reference, so the caller and this object share it.
            MaterialInfo = materialInfo;
        }

        public Vector3D? IncisalPoint { get; private set; }
        public Vector3D? Origin { get; private set; }
        /// <summary>
        /// The private setter stops the list from being replaced, but its elements can still be
        /// changed through IList.
        /// </summary>
        public IList<MaterialInformation> MaterialInfo { get; private set; } 
    }
}
