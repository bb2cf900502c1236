/*
 * Adds a list of 3D points to what IPosition3D already provides.
 */
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Domain;


namespace Evvovik.Quatato.Visualization
{
    public interface IPoint3DList:IPosition3D
    {
        IList<Point3D> Points { get; }
    }
}
