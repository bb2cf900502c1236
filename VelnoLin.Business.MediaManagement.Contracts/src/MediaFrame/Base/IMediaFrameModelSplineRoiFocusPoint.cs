using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base
{
    /// <summary>
    /// A volume frame whose focus point lies on the volume's panorama curve (spline region of
    /// interest); synchronizers and mappers replace its focus point.
    /// </summary>
    public interface IMediaFrameModelSplineRoiFocusPoint : IMediaFrameModel
    {
        new ISplineRoiFocusPoint FocusPoint { get; set; }

        IVolumeModel Volume { get; }

        /// <summary>
        /// Moves the focus point to the given position in spline (region of interest) coordinates.
        /// </summary>
        void SetSplineRoiPosition(Point3D roiPosition);
    }
}
