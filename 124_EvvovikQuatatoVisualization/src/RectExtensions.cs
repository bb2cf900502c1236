using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;

namespace Evvovik.Quatato.Visualization
{
	public static class RectExtensions
	{
		/// <summary>
		/// Cheap way to move clipping rectangle within generally good bounds.
		/// </summary>
		public static Rect MoveWithinBounds(this Rect rectangle, Vector offset, Rect bounds)
		{
			Debug.Print("Ref ({0}, {1}, {2}, {3}) Offset ({4}, {5}) Right {6}", rectangle.X, rectangle.Y, rectangle.Right, rectangle.Bottom, offset.X, offset.Y, bounds.Right);

			var sweep = rectangle.Sweep(offset);

			var remainder = bounds;
			remainder.Intersect(sweep);

			var moved = rectangle;

			// This is how far the sweep sticks out past the bounds. For example, a sweep of 0..120
			// inside bounds of 0..100 gives 0 + 20 = 20, which cuts the shift by 20.
			var offX = sweep.Left - remainder.Left + (sweep.Right - remainder.Right);
			var offY = sweep.Top - remainder.Top + (sweep.Bottom - remainder.Bottom);
			if (offX > 10)
			{
				Debug.Print("");
			}

			var transform = new Matrix();
			transform.Translate(offset.X - offX, offset.Y - offY);
			moved.Transform(transform);

			return moved;
		}

		/// <summary>
		/// Returns a new rectangle (expanded out) with the specified offset added to its dimensions.
		/// </summary>
		public static Rect Sweep(this Rect rectangle, Vector offset)
		{
			// Only the side facing the offset grows. For example, a rectangle spanning 10..20 with
			// an X offset of -5 becomes 5..20.
			return new Rect(new Point(rectangle.Left + Math.Min(offset.X, 0), rectangle.Top + Math.Min(offset.Y, 0)), 
							new Point(rectangle.Right + Math.Max(offset.X, 0), rectangle.Bottom + Math.Max(offset.Y, 0)));
		}
	}
}
