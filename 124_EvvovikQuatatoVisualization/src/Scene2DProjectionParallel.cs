/*
 * A box-ROI slice scene that also stores a projection thickness, given at construction and
 * settable afterwards.
 */
using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.Domain.Core;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Visualization
{
    public abstract class Scene2DProjectionParallel : SceneBoxRoi2DSlice
    {
        public Scene2DProjectionParallel(double thickness)
        {
            Thickness = thickness;
        }

        public double Thickness { get; set; }
    }
}
