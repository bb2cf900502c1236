/*
 * Free-hand polyline model for 3D scenes: the constructor stores the given points and makes the
 * model visible, and activation adds a polyline renderer that reads them through GetPoints.
 */
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Visualization
{
    public class SceneModelFreeHand3D : SceneModelFreeHand<Scene3D>
    {
        public SceneModelFreeHand3D(SceneModelConfig<Scene3D> config, IList<Point3D> points, Pen linePen)
            : base(config, linePen)
        {
            IsVisible = true;
            Points = points;
        }

        protected override void OnActivate()
        {
            // The renderer priority is keyed by the runtime type, so a subclass looks up its own
            // entry.
            AddRenderer(new RendererPolyLine<Scene3D>(Priorities.Renderers[GetType()], GetPoints, this));
        }
    }
}
