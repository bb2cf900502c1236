using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace Evvovik.Sidexis.Presentation.Common.Contracts.Imaging3D
{
    /// <summary>
    /// Layout containing the MPR media frames.
    /// </summary>
    public interface IMprLayout : IImaging3DLayout
    {
        /// <summary>
        /// Coronal slice volume.
        /// </summary>
        IMediaFrameVolSliceProjection CoronalSliceVolume { get; }

        /// <summary>
        /// Sagittal slice volume.
        /// </summary>
        IMediaFrameVolSliceProjection SagittalSliceVolume { get; }
    }
}
