using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using CommonImaging3D = Evvovik.Sidexis.Presentation.Common.Contracts.Imaging3D;

namespace Evvovik.Business.Imaging3D.Contracts
{
    /// <summary>
    /// Common shape of every 3D layout; Modus tells which derived interface (Ceph, Galaxis, Mpr,
    /// Endo) an instance belongs to. MediaFrames starts with the perspective 3D volume and then the
    /// axial slice, which all layouts share. It is also the common contracts' layout, whose sizes
    /// and shared frames it takes; its modus and frames stand under their names here.
    /// </summary>
    public interface IImaging3DLayout : CommonImaging3D.IImaging3DLayout
    {
        new Imaging3DLayoutModus Modus { get; }

        new IEnumerable<IMediaFrameModel> MediaFrames { get; }
    }
}
