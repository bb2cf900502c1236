using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace VelnoLin.Business.MediaManagement.Acquisition
{
    /// <summary>The acquisition data of a medium as read from its stored raw info.</summary>
    public class AcquisitionInfo : IAcquisitionInfo
    {
        /// <summary>
        /// Kept as a List so Patch can walk the same markers; OrientationMarkers exposes it as
        /// IReadOnlyList.
        /// </summary>
        private List<OrientationMarker> _orientationMarkers;

        public AcquisitionInfo(GeneralAcquisitionInfo generalAcquisitionInfo, MediaFrameConfiguration mediaFrameConfiguration,
            IEnumerable<OrientationMarker> orientationMarkers, AutoCorrModel autoCorrModel, IFilterHandle filterHandle,
            VolumeSpecificAcquisitionInfo volumeSpecificAcquisitionInfo, ExposureMeterInfo exposureMeterInfo)
        {
            General = generalAcquisitionInfo;
            MediaFrameConfiguration = mediaFrameConfiguration;
            // Copies the markers and turns null into an empty list, so Patch and
            // OrientationMarkers never see null.
            _orientationMarkers = orientationMarkers?.ToList() ?? new List<OrientationMarker>();
            AutoCorr = autoCorrModel;
            FilterHandle = filterHandle;
            VolumeSpecific = volumeSpecificAcquisitionInfo;
            ExposureMeterInfo = exposureMeterInfo;
        }

        public GeneralAcquisitionInfo General { get; }

        /// <summary>
        /// Private setter: Patch is the only member that changes it after construction.
        /// </summary>
        public MediaFrameConfiguration MediaFrameConfiguration { get; private set; }

        public IReadOnlyList<OrientationMarker> OrientationMarkers => _orientationMarkers;

        public AutoCorrModel AutoCorr { get; }

        /// <summary>The device's data filter, null if none applies.</summary>
        public IFilterHandle FilterHandle { get; }

        public VolumeSpecificAcquisitionInfo VolumeSpecific { get; }

        public ExposureMeterInfo ExposureMeterInfo { get; }

        /// <summary>
        /// Applies the stored patch: every orientation marker takes <paramref name="orientationMarkersBurnedIn"/>,
        /// and a non-null <paramref name="mediaFrameConfiguration"/> replaces the frame configuration.
        /// </summary>
        public void Patch(bool orientationMarkersBurnedIn, MediaFrameConfiguration mediaFrameConfiguration)
        {
            // Markers are changed in place, so anyone holding a marker taken from
            // OrientationMarkers sees the new value.
            foreach (var marker in _orientationMarkers)
                marker.IsBurnedIn = orientationMarkersBurnedIn;
            if (mediaFrameConfiguration != null)
                MediaFrameConfiguration = mediaFrameConfiguration;
        }
    }
}
