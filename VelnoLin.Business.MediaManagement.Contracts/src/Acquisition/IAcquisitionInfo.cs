using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace VelnoLin.Business.MediaManagement.Contracts.Acquisition
{
    /// <summary>
    /// The acquisition data of a medium.
    /// </summary>
    public interface IAcquisitionInfo
    {
        MediaFrameConfiguration MediaFrameConfiguration { get; }

        GeneralAcquisitionInfo General { get; }

        /// <summary>The data only volumes have; null for other media.</summary>
        VolumeSpecificAcquisitionInfo VolumeSpecific { get; }

        IReadOnlyList<OrientationMarker> OrientationMarkers { get; }
    }
}
