using System;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Renders a single circle.
    /// </summary>
    public class RendererCircle : Renderer<Scene>
    {
        private readonly Func<Point3D> _pointSource;
        private readonly Func<Pen> _pen;
        
        /// <summary>
        /// Create a new object <see cref="RendererCircle"/>
        /// </summary>
        /// <param name="priority">
        /// Sets this renderers rendering<see cref="PriorityInfo"/>
        /// </param>
        /// <param name="scene">
        /// The scene this renderer belongs to.
        /// </param>
        /// <param name="pointSource">
        /// A function that sets the center of the circle to be rendered.
        /// </param>
        /// <param name="penSource">
        /// Function that sets the pen to render the circle with.
        /// </param>
        public RendererCircle(PriorityInfo priority, Scene scene, Func<Point3D> pointSource, Func<Pen> penSource) : base(priority, scene)
        {
            // Both sources are required up front, because Render invokes them without null checks.
            _pen = penSource ?? throw new ArgumentNullException("penSource");
            _pointSource = pointSource ?? throw new ArgumentNullException("pointSource");
        }

        /// <summary>
        /// Render this Renderer
        /// </summary>
        public override void Render()
        {
            // Both sources are invoked on every render, so the centre and pen follow their latest
            // values. The pen is passed unscaled, without ToRenderingPen.
            MyScene.RenderDevice.Engine.RenderFilledCircle(_pointSource.Invoke(), _pen.Invoke());
        }
    }
}
