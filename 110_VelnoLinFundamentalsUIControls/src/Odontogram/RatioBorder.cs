/*
 * Border that sizes itself to keep a width-to-height proportion of RatioX:RatioY, which defaults
 * to 25:72. Changing either ratio triggers a new measure pass.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace VelnoLin.Fundamentals.UI.Controls.Odontogram
{
	public class RatioBorder : Border
	{
		public static readonly DependencyProperty RatioYProperty;
		public static readonly DependencyProperty RatioXProperty;

		static RatioBorder()
		{
			RatioYProperty = DependencyProperty.Register("RatioY", typeof(double), typeof(RatioBorder), new PropertyMetadata(72d, new PropertyChangedCallback(HandleRatioChanged)));
			RatioXProperty = DependencyProperty.Register("RatioX", typeof(double), typeof(RatioBorder), new PropertyMetadata(25d, new PropertyChangedCallback(HandleRatioChanged)));
		}

		public double RatioX
		{
			get => (double)GetValue(RatioXProperty);
			set => SetValue(RatioXProperty, value);
		}

		public double RatioY
		{
			get => (double)GetValue(RatioYProperty);
			set => SetValue(RatioYProperty, value);
		}
		protected override Size MeasureOverride(Size constraint)
		{
			double width;
			double height;
			// A zero or NaN ratio would divide by zero or spread NaN, so the border measures as
			// empty.
			if (RatioY == 0.0 || Double.IsNaN(RatioY) || RatioX == 0.0 || Double.IsNaN(RatioX))
				return new Size();
			width = constraint.Width;
			if (Double.IsInfinity(width))
				width = constraint.Height * RatioX / RatioY;
			if (Double.IsInfinity(width))
				return base.MeasureOverride(constraint);
			// With a width of 50, height is 50 × 72 / 25 = 144. If the height limit is 100, height
			// is clamped to 100 and width becomes 100 × 25 / 72 ≈ 34.7.
			height = width * RatioY / RatioX;
			if (height > constraint.Height)
			{
				height = constraint.Height;
				width = height * RatioX / RatioY;
			}
			return new Size(width, height);
		}

		private static void HandleRatioChanged(object dependencyObject, DependencyPropertyChangedEventArgs args)
		{
			var element = dependencyObject as RatioBorder;
			if (element == null)
				return;
			element.InvalidateMeasure();
		}
	}
}
