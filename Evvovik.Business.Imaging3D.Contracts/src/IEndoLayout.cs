using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;

namespace Evvovik.Business.Imaging3D.Contracts
{
    /// <summary>
    /// Endo layout: the three orthogonal planes as Sidexis slices.
    /// </summary>
    public interface IEndoLayout : IImaging3DLayout
    {
        ISidexisMediaFrameSlice CoronalSliceVolume { get; }

        ISidexisMediaFrameSlice SagittalSliceVolume { get; }

        /// <summary>
        /// The axial slice as Sidexis slice (the same frame as AxialSliceVolume).
        /// </summary>
        ISidexisMediaFrameSlice SidexisAxialSliceVolume { get; }
    }
}
