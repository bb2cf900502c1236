using System.Windows.Media.Media3D;

namespace VelnoLin.Business.MediaManagement.Contracts.BaseTypes
{
    /// <summary>
    /// The focus point of a frame in volume coordinates.
    /// </summary>
    public interface IOwsFocusPoint
    {
        Point3D Position { get; }

        Point3D RoiPosition { get; }
    }
}
