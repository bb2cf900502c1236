using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using VelnoLin.Infrastructure.Core.Assertions;

namespace Evvovik.Presentation.VolumeAdjustment
{
	/// <summary>
	///     A custom control for rotation the crop area
	/// </summary>
	public class RotationControl : Control
	{
		#region Constructors

		/// <summary>
		///     Initializes a new instance of the <see cref="RotationControl" /> class.
		/// </summary>
		public RotationControl()
		{
		}

		#endregion

		#region Events

		/// <summary>
		///     The interaction is starting
		/// </summary>
		public event Action InteractionStarted = () => { };

		/// <summary>
		///     The interaction is finished
		/// </summary>
		public event Action InteractionFinished = () => { };

		#endregion

		#region Properties

		/// <summary>
		///    Gets or sets a value indicating whether this instance is pressed.
		/// </summary>
		/// <value>
		///     <c>true</c> if this instance is pressed; otherwise, <c>false</c>.
		/// </value>
		public bool IsPressed
		{
			get => (bool) GetValue(IsPressedProperty);
			set => SetValue(IsPressedProperty, value);
		}

		/// <summary>
		///     Gets or sets the color of the control.
		/// </summary>
		/// <value>
		///     The color of the control.
		/// </value>
		public Brush ControlColor
		{
			get => (Brush) GetValue(ControlColorProperty);
			set => SetValue(ControlColorProperty, value);
		}

		/// <summary>
		///     Gets or sets the minimum value.
		/// </summary>
		/// <value>
		///     The minimum value.
		/// </value>
		public double MinValue
		{
			get => (double) GetValue(MinValueProperty);
			set => SetValue(MinValueProperty, value);
		}

		/// <summary>
		///     Gets or sets the maximum value.
		/// </summary>
		/// <value>
		///     The maximum value.
		/// </value>
		public double MaxValue
		{
			get => (double) GetValue(MaxValueProperty);
			set => SetValue(MaxValueProperty, value);
		}

		/// <summary>
		///     Gets or sets the angle.
		/// </summary>
		/// <value>
		///     The angle.
		/// </value>
		public double Angle
		{
			get => (double) GetValue(AngleProperty);
			set
			{
				SetValue(AngleProperty, value);
			}
		}

		#endregion

		#region Explicit Implementations

		#region UIElement

		/// <inheritdoc />
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			var rotationThumb = GetTemplateChild("RotationThumb") as FrameworkElement;
			_mainControlGrid = GetTemplateChild("MainGrid") as FrameworkElement;

			// OnMouseMove measures against MainGrid, so the template must provide it.
			Assertion.NotNull(_mainControlGrid, () => _mainControlGrid);

			// The thumb is optional, but without it capture is never taken and dragging never
			// updates Angle.
			if (rotationThumb != null)
			{
				rotationThumb.PreviewMouseLeftButtonDown += ThumbMouseDown;
			}
		}

		/// <inheritdoc />
		protected override void OnMouseUp(MouseButtonEventArgs e)
		{
			// This runs for any button release the control receives. It raises InteractionFinished
			// even if InteractionStarted was never raised.
			Mouse.Capture(null);
			IsPressed = false;
			InteractionFinished?.Invoke();
		}

		/// <inheritdoc />
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);
			IsPressed = true;
		}

		/// <inheritdoc />
		protected override Size MeasureOverride(Size constraint)
		{
			//Minimal size of the container.
			double size = Math.Min(constraint.Height, constraint.Width);
			// The control is measured as a square using the smaller side, so the dial stays
			// circular.
			return base.MeasureOverride(new Size(size, size));
		}

		/// <inheritdoc />
		protected override Size ArrangeOverride(Size arrangeBounds)
		{
			//Maximal size of the container.
			double size = Math.Min(arrangeBounds.Height, arrangeBounds.Width);
			// The arranged size is squared the same way, which keeps the grid's centre consistent
			// with measurement.
			return base.ArrangeOverride(new Size(size, size));
		}

		/// <inheritdoc />
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			// Angles are tracked only while this control holds the capture, which the thumb takes
			// in ThumbMouseDown.
			if (Mouse.Captured != this)
				return;

			var center = new Point(_mainControlGrid.ActualHeight / 2, _mainControlGrid.ActualWidth / 2);
			Point position = Mouse.GetPosition(_mainControlGrid);
			//Calculate Angle
			double angle = Math.Atan((position.Y - center.Y) / (position.X - center.X)) * 180 / Math.PI;
			// Atan gives only -90 to 90 degrees, so points left of the centre are moved into the
			// other half. Up-left maps to -180..-90 and down-left to 90..180, so the full range is
			// -180 to 180. WPF's Y axis points down, so a positive angle turns clockwise. For
			// example, an offset of (-1, -1) gives atan(1) = 45, minus 180, which is -135. When X
			// equals the centre, the division gives ±infinity and Atan returns ±90.
			if (position.X - center.X < 0)
			{
				//Rotation is between 90 and 270 degrees.
				if (position.Y - center.Y < 0)
				{
					angle -= 180;
				}
				else
				{
					angle += 180;
				}
			}

			if (angle > MaxValue)
			{
				angle = MaxValue;
			}
			// MinValue is checked last, so it wins if MinValue is greater than MaxValue. With the
			// default limits (double.MinValue and double.MaxValue), no clamping happens.
			if (angle < MinValue)
			{
				angle = MinValue;
			}

			Angle = angle;
		}

		#endregion

		#endregion

		#region Standard Implementations

		private void ThumbMouseDown(object sender, MouseButtonEventArgs args)
		{
			InteractionStarted?.Invoke();
			// Capture keeps move and up events coming to this control when the pointer leaves it,
			// so the drag and the finish event still arrive.
			Mouse.Capture(this);
		}
		#endregion

		#region Fields

		/// <summary>
		///     Dependency object of the <see cref="Angle" />
		/// </summary>
		public static readonly DependencyProperty AngleProperty =
			DependencyProperty.Register("Angle", typeof(double), typeof(RotationControl), new PropertyMetadata(0d));

		/// <summary>
		///     Dependency object of the <see cref="MinValue" />
		/// </summary>
		public static readonly DependencyProperty MinValueProperty =
			DependencyProperty.Register("MinValue", typeof(double), typeof(RotationControl),
				new PropertyMetadata(double.MinValue));

		/// <summary>
		///     Dependency object of the <see cref="MaxValue" />
		/// </summary>
		public static readonly DependencyProperty MaxValueProperty =
			DependencyProperty.Register("MaxValue", typeof(double), typeof(RotationControl),
				new PropertyMetadata(double.MaxValue));

		/// <summary>
		///     Dependency object of the <see cref="IsPressed" />
		/// </summary>
		public static readonly DependencyProperty IsPressedProperty =
			DependencyProperty.Register("IsPressed", typeof(bool), typeof(RotationControl), new PropertyMetadata(false));

		/// <summary>
		///     Dependeny object of the <see cref="ControlColor" />
		/// </summary>
		public static readonly DependencyProperty ControlColorProperty =
			DependencyProperty.Register("ControlColor", typeof(Brush), typeof(RotationControl), new PropertyMetadata(Brushes.LightSalmon));

		private FrameworkElement _mainControlGrid;

		#endregion
	}
}
