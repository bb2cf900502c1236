/*
 * Draws a text label at a 3D point projected to screen space, rotated about the Z axis around that
 * projected point, with black shadow layers drawn beneath it. Text, anchor point, rotation,
 * optional layout size and projection all come from delegates polled on each Render call, so the
 * label follows whatever the sources return at render time.
 */
namespace Evvovik.Quatato.Visualization
{
	#region Using Directives

	using System;
	using System.Windows;
	using System.Windows.Media;
	using System.Windows.Media.Media3D;
	using Utilities;

	#endregion

	public class RendererText : Renderer<Scene>
	{
		private readonly Func<Text3D> _textSource;
		private readonly Func<Point3D?> _pointSource;
		private readonly Func<Size?> _rectSource;
		private readonly Func<Point3D, Point> _projection;
		private readonly Func<double> _rotationSource;
		private readonly bool _useShadow;

		public RendererText(PriorityInfo priority, Scene scene, Func<Point3D?> pointSource, Func<double> rotationSource, Func<Text3D> textSource, Func<Size?> rectSource, Func<Point3D, Point> projection)
			: base(priority, scene)
		{
			_textSource = textSource;
			_pointSource = pointSource;
			_rectSource = rectSource;
			_projection = projection;
			_rotationSource = rotationSource;
			_useShadow = true;
		}

		public override void Render()
		{
			Text3D textObject = _textSource();
			Point3D? inspectionPoint = _pointSource();
			double rotation = _rotationSource();
			Size? textSize = _rectSource();

			// All four sources have already been evaluated; empty text or a missing anchor point
			// ends the call without drawing anything.
			if (textObject == null || string.IsNullOrEmpty(textObject.Text))
			{
				return;
			}
			if (!inspectionPoint.HasValue)
			{
				return;
			}

			Point point = _projection(inspectionPoint.Value);
			double fontSize = textObject.Size * MyScene.VisualElementScaling;
			RotateTransform3D matrix = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 0, 1), rotation), point.X, point.Y, 0);
			RenderEngine engine = m_Device.Engine;

			if (_useShadow)
			{
				// One shadow layer per 10 units of scaled font size, clamped to 1..4; a font size
				// of 25 gives Ceiling(2.5) = 3 layers, each drawn twice at offsets of 1, 2 and 3
				// pixels to the right and diagonally.
				int layerCount = (int)Math.Min(4, Math.Max(1, Math.Ceiling(fontSize / 10)));
				for (int shadowLayer = 1; shadowLayer < 1 + layerCount; shadowLayer++)
				{
					if (textSize.HasValue)
					{
						Rect rectangle3 = new Rect(point + new Vector(shadowLayer, 0), textSize.Value);
						Rect rectangle = new Rect(point + new Vector(shadowLayer, shadowLayer), textSize.Value);
						engine.RenderText(textObject.Text, rectangle3, textObject.Typeface, fontSize, new ArgbColor(Colors.Black), matrix.Value);
						engine.RenderText(textObject.Text, rectangle, textObject.Typeface, fontSize, new ArgbColor(Colors.Black), matrix.Value);
					}
					else
					{
						engine.RenderText(textObject.Text, point + new Vector(shadowLayer, 0), textObject.Typeface, fontSize, new ArgbColor(Colors.Black), matrix.Value);
						engine.RenderText(textObject.Text, point + new Vector(shadowLayer, shadowLayer), textObject.Typeface, fontSize, new ArgbColor(Colors.Black), matrix.Value);
					}
				}
			}

			// The colored text is issued after the shadow layers so it lands on top; with a size
			// it is laid out in a rectangle, otherwise anchored at the point.
			if (textSize.HasValue)
			{
				Rect rectangle2 = new Rect(point, textSize.Value);
				engine.RenderText(textObject.Text, rectangle2, textObject.Typeface, fontSize, textObject.Color, matrix.Value);
			}
			else
			{
				engine.RenderText(textObject.Text, point, textObject.Typeface, fontSize, textObject.Color, matrix.Value);
			}
		}
	}
}
