/*
 * Free-hand polyline model for 2D scenes: the constructor keeps the given points and makes the
 * model visible, and activation registers a polyline renderer reading them through GetPoints.
 */
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Visualization
{
    public class SceneModelFreeHandScene2D : SceneModelFreeHand<Scene2D>
    {
        public SceneModelFreeHandScene2D(SceneModelConfig<Scene2D> config, IList<Point3D> points, Pen linePen)
            : base(config, linePen)
        {
            Points = points;
            IsVisible = true;
        }

        protected override void OnActivate()
        {
            // The priority key is typeof of this class, not GetType(), so any subclass shares this
            // class's renderer priority.
            AddRenderer(new RendererPolyLine<Scene2D>(Priorities.Renderers[typeof(SceneModelFreeHandScene2D)], GetPoints, this));
        }
    }
}
