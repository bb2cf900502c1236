using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;

namespace Evvovik.Sidexis.Presentation.Common.Contracts.Imaging3D
{
    /// <summary>
    /// Layout containing the Endo media frames.
    /// </summary>
    public interface IEndoLayout : IImaging3DLayout
    {
        /// <summary>
        /// Coronal slice volume.
        /// </summary>
        ISidexisMediaFrameSlice CoronalSliceVolume { get; }

        /// <summary>
        /// Sagittal slice volume.
        /// </summary>
        ISidexisMediaFrameSlice SagittalSliceVolume { get; }

        /// <summary>
        /// Axial slice volume.
        /// </summary>
        ISidexisMediaFrameSlice SidexisAxialSliceVolume { get; }
    }
}
