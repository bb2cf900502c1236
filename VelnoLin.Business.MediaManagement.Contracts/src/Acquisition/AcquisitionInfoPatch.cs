using VelnoLin.Business.Model.Contracts.ExternalMetadata;

namespace VelnoLin.Business.MediaManagement.Contracts.Acquisition
{
    /// <summary>
    /// Corrections of the acquisition info of a medium.
    /// </summary>
    [ContainsSerializableStreams]
    public class AcquisitionInfoPatch
    {
        public bool OrientationMarkersBurnedIn { get; set; }

        public SerializableRasterImageHeader Header { get; set; }

        /// <summary>The unfiltered pixels of the image as acquired (laid out as <see cref="Header"/> says); null if not kept.</summary>
        public SerializableStream Pixels { get; set; }
    }
}
