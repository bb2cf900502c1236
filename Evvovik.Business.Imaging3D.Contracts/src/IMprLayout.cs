using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace Evvovik.Business.Imaging3D.Contracts
{
    /// <summary>
    /// Multiplanar layout: coronal and sagittal slices beside the axial slice.
    /// </summary>
    public interface IMprLayout : IImaging3DLayout
    {
        IMediaFrameVolSliceProjection CoronalSliceVolume { get; }

        IMediaFrameVolSliceProjection SagittalSliceVolume { get; }
    }
}
