/*
 * Implements a knob-like WPF control whose Value changes when the mouse is dragged vertically or
 * the wheel is turned, clamped into MinValue..MaxValue by a coercion callback. Mouse-down captures
 * the mouse and stores the pointer's Y, each move turns the Y difference into a share of the
 * range, and mouse-up releases. Changes to Value, the bounds or the format raise PropertyChanged
 * for the computed DisplayValue.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;

namespace VelnoLin.Fundamentals.UI.Controls
{
	/// <summary>
	/// Nudge control - allows to adjust something within Min-Max range.
	/// </summary>
	public class NumericAdjust : Control, INotifyPropertyChanged
	{

		/// <summary>
		/// True between button down and up; moves change Value only while it is true, and the wheel
		/// leaves Value alone while it is.
		/// </summary>
		private bool isCaptured = false;
		private double lastMousePosition;

		public static readonly DependencyProperty ValueProperty =
			DependencyProperty.Register("Value", typeof(double), typeof(NumericAdjust), new FrameworkPropertyMetadata(0d, new PropertyChangedCallback(OnValueChanged), CoerceValue));

		public static readonly DependencyProperty MinValueProperty =
			DependencyProperty.Register("MinValue", typeof(double), typeof(NumericAdjust), new FrameworkPropertyMetadata(0d, new PropertyChangedCallback(OnMinValueChanged)));

		public static readonly DependencyProperty MaxValueProperty =
			DependencyProperty.Register("MaxValue", typeof(double), typeof(NumericAdjust), new FrameworkPropertyMetadata(1d, new PropertyChangedCallback(OnMaxValueChanged)));

        /// <summary>
        /// Registered under the name ValueFormat, which bindings and styles must use; the default
        /// P0 shows a whole-number percentage.
        /// </summary>
        public static readonly DependencyProperty StringFormatProperty =
            DependencyProperty.Register("ValueFormat", typeof(string), typeof(NumericAdjust), new FrameworkPropertyMetadata("P0", new PropertyChangedCallback(OnStringFormatChanged)));

        public double Value
		{
			get { return (double)GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); } 
		}

		public double MinValue
		{
			get { return (double)GetValue(MinValueProperty); }
			set { SetValue(MinValueProperty, value); }
		}

		public double MaxValue
		{
			get { return (double)GetValue(MaxValueProperty); }
			set { SetValue(MaxValueProperty, value); }
		}

		public string DisplayValue
		{
			get
			{
				// Maps Value to its share of the range, (Value - Min) / (Max - Min): with Min 10,
				// Max 20 and Value 15 this gives 0.5, which P0 shows as fifty percent.
				return (Value / (MaxValue - MinValue) - MinValue / (MaxValue - MinValue)).ToString(ValueFormat);
			}
		}

		public string ValueFormat
		{
			get { return (string)GetValue(StringFormatProperty); }
			set { SetValue(StringFormatProperty, value); }
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			CaptureMouse();
			isCaptured = true;
			Point position = e.GetPosition(this);
			lastMousePosition = position.Y;
			e.Handled = true;
		}

		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			ReleaseMouseCapture();
			isCaptured = false;
			e.Handled = true;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			e.Handled = true;
			if (!isCaptured)
				return;

			Point position = e.GetPosition(this);
			double currentPosition = position.Y;
			// Screen Y grows downward, so moving up gives a positive delta; 300 pixels span the
			// whole range, e.g. range 0..1 and a 30-pixel upward drag adds 0.1.
			double valueDelta = lastMousePosition - currentPosition;
			Value += valueDelta * ((MaxValue - MinValue) / 300d);
			lastMousePosition = currentPosition;
		}

		protected override void OnMouseWheel(MouseWheelEventArgs e)
		{
			if (isCaptured)
			{
				base.OnMouseWheel(e);
				return;
			}

			// A standard wheel notch reports a Delta of 120, so each notch moves about 3.4 percent
			// of the range.
			Value += e.Delta * ((MaxValue - MinValue) / 3500d);
			e.Handled = true;
		}

		static object CoerceValue(DependencyObject d, object value)
		{
			var control = (NumericAdjust)d;
			double min = control.MinValue;
			double max = control.MaxValue;
			double current = (double)value;

			if (current < min)
				return min;

			if (current > max)
				return max;

			return value;
		}

		static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
		{
			UpdateDisplayValue(d);
		}

		static void OnMinValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
		{
			// Re-coercing after a bound changes re-clamps Value from its stored base value, so a
			// value clamped earlier can return when the range widens.
			d.CoerceValue(ValueProperty);
			d.CoerceValue(MaxValueProperty);
			UpdateDisplayValue(d);
		}

		static void OnMaxValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
		{
			d.CoerceValue(ValueProperty);
			UpdateDisplayValue(d);
		}

		static void OnStringFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
		{
			UpdateDisplayValue(d);
		}

		static void UpdateDisplayValue(DependencyObject d)
		{
			// DisplayValue is a plain computed property, so bindings see it change only through
			// this notification.
			if (d is NumericAdjust)
			{
				var n = d as NumericAdjust;
				n.OnPropertyChanged("DisplayValue");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}
	}

}
