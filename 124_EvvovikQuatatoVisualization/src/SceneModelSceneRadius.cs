/*
 * Draws a half-transparent indigo circle at the origin to mark the scene radius. The pen is
 * rebuilt through a callback, so its width follows the current canvas resolution.
 */
namespace Evvovik.Quatato.Visualization
{
    using System.Windows;
    using System.Windows.Media;
	using System.Windows.Media.Media3D;
	using Evvovik.Quatato.Domain;
	using Evvovik.Quatato.Utilities;
	using Pen = Evvovik.Quatato.Utilities.Pen;

	public class SceneModelSceneRadius : SceneModel<Scene2D>
    {
		private readonly Point3D _origin;

		public SceneModelSceneRadius(SceneModelConfig<Scene2D> config)
			: base(config)
        {
			_origin = new Point3D(0, 0, 0);
        }

        protected override void OnActivate()
		{
			AddRenderer(new RendererCircle(
							Priorities.Renderers[typeof(SceneModelSceneRadius)],
							Scene,
							() => _origin,
							SceneRadiusPen));
		}
	
        private Pen SceneRadiusPen()
        {
	        // The width is twice the scene radius divided by the resolution. For example, radius
	        // 100 and resolution 0.5 give 400. A non-positive resolution gives 20.
	        var fontSize = 2 * (Scene.CalculateRendertimeCanvasResolution() > 0 ? (Scene.SceneExtent.Radius / Scene.CalculateRendertimeCanvasResolution()) : 10.0);
            var color = Colors.Indigo;
            // An alpha of 128 makes the circle about half opaque.
            color.A = 128;
            return new Pen(color, fontSize);
        }
    }
}
