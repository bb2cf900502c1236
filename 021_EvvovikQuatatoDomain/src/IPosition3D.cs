/*
 * Marks an object as having a readable, settable position in 3D space.
 */
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Domain
{
    public interface IPosition3D
    {
        Point3D Position { get; set; }
    }
}
