namespace Evvovik.Presentation.Sidexis3GApp.Converter
{
	using System;
	using System.Globalization;
	using System.Windows;
	using System.Windows.Data;

	/// <summary>
	/// Converts <see cref="WindowStyle"/> to a <see cref="bool"/>
	/// </summary>
	public class WindowStyleToBooleanConverter : IValueConverter
	{
		/// <summary>
		/// Converts <see cref="WindowStyle"/> to a <see cref="bool"/>
		/// </summary>
		/// <param name="value">The input value.</param>
		/// <param name="targetType">The type in which the input is to be converted.</param>
		/// <param name="parameter">Optional converter parameter.</param>
		/// <param name="culture">The culture.</param>
		/// <returns>
		///     <c>false</c> for <see cref="WindowStyle.ThreeDBorderWindow" />, <c>true</c> for any other <see cref="WindowStyle" />, <see cref="System.Windows.Data.Binding.DoNothing" /> if the value is no <see cref="WindowStyle" />.
		/// </returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Boxed enum test; a null value or any other type falls through to DoNothing instead
			// of throwing.
			if (value is WindowStyle)
			{
				// Only the 3D border style maps to false, so None, SingleBorderWindow and
				// ToolWindow all yield true.
				return (WindowStyle) value != WindowStyle.ThreeDBorderWindow;
			}

			// DoNothing leaves the target property at its current value rather than setting it to
			// false.
			return Binding.DoNothing;
		}

		/// <summary>
		/// This method is not supported.
		/// </summary>
		/// <param name="value">The input value.</param>
		/// <param name="targetType">The type in which the input is to be converted.</param>
		/// <param name="parameter">Optional converter parameter.</param>
		/// <param name="culture">The culture.</param>
		/// <returns>
		/// An actual implementation would return a value to the binding.
		/// </returns>
		/// <exception cref="System.NotSupportedException">Two way binding not supported.</exception>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// One-way only; a TwoWay or OneWayToSource binding using this converter throws here.
			throw new NotSupportedException("Two way binding not supported.");
		}
	}
}
