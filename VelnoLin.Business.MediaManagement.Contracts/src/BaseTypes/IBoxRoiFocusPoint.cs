using System.Windows.Media.Media3D;
using VelnoLin.Tools.Domain.Core;

namespace VelnoLin.Business.MediaManagement.Contracts.BaseTypes
{
    /// <summary>
    /// The focus point of a planar or 3D volume frame: its region of interest is a box of the
    /// volume. Immutable: the Change methods return a moved copy kept inside the box.
    /// </summary>
    public interface IBoxRoiFocusPoint : IOwsFocusPoint
    {
        BoxRoi Roi { get; }

        /// <summary>The focus point moved to <paramref name="position"/> (volume coordinates).</summary>
        IBoxRoiFocusPoint ChangePosition(Point3D position);

        /// <summary>The focus point moved to <paramref name="roiPosition"/> (region coordinates).</summary>
        IBoxRoiFocusPoint ChangeRoiPosition(Point3D roiPosition);
    }
}
