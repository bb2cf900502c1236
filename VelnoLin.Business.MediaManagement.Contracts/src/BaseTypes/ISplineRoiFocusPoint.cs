using System.Windows.Media.Media3D;
using VelnoLin.Tools.Domain.Core;

namespace VelnoLin.Business.MediaManagement.Contracts.BaseTypes
{
    /// <summary>
    /// The focus point of a panorama frame: its region of interest is the slab along the panorama
    /// curve (null before the frame has a curve). Immutable: the Change methods return a moved
    /// copy kept inside the slab.
    /// </summary>
    public interface ISplineRoiFocusPoint : IOwsFocusPoint
    {
        SplineDefinedRoi Roi { get; }

        /// <summary>The focus point moved to <paramref name="position"/> (volume coordinates).</summary>
        ISplineRoiFocusPoint ChangePosition(Point3D position);

        /// <summary>The focus point moved to <paramref name="roiPosition"/> (region coordinates).</summary>
        ISplineRoiFocusPoint ChangeRoiPosition(Point3D roiPosition);
    }
}
