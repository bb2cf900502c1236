using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame
{
    /// <summary>
    /// A volume frame showing the panorama reconstructed along the panorama curve.
    /// </summary>
    public interface IMediaFrameVolPanoramaModel : IMediaFrameVolProjection
    {
        /// <summary>
        /// Whether the unrolled slab is cut to the volume's height (true, the default) or shown at the
        /// full height of the panorama region.
        /// </summary>
        bool FitExtentToVolume { get; set; }
    }
}
