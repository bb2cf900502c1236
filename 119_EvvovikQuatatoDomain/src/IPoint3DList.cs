using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Domain
{
    /// <summary>
    /// A 3D position (the first point) that also exposes its ordered points.
    /// </summary>
    public interface IPoint3DList : IPosition3D
    {
        IEnumerable<Point3D> Points { get; }
    }
}
