using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace Evvovik.Business.Imaging3D.Contracts
{
    /// <summary>
    /// Common shape of every 3D layout; Modus tells which derived interface (Ceph, Galaxis, Mpr,
    /// Endo) an instance belongs to. MediaFrames starts with the perspective 3D volume and then the
    /// axial slice, which all layouts share.
    /// </summary>
    public interface IImaging3DLayout
    {
        Imaging3DLayoutModus Modus { get; }

        /// <summary>
        /// Smallest width at which the layout can still be shown.
        /// </summary>
        double MinWidth { get; }

        /// <summary>
        /// Smallest height at which the layout can still be shown.
        /// </summary>
        double MinHeight { get; }

        IEnumerable<IMediaFrameModel> MediaFrames { get; }

        IMediaFrameVol3DModel Perspective3DVolume { get; }

        IMediaFrameVolSliceProjection AxialSliceVolume { get; }
    }
}
