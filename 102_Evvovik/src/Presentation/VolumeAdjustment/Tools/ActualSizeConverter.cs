/*
 * Turns a bound double into that value plus an optional numeric offset from the converter
 * parameter, floored at zero, for one-way WPF bindings.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Evvovik.Presentation.VolumeAdjustment.Tools
{
    public class ActualSizeConverter : IValueConverter
    {
        /// <summary>
        /// Instance of the converter
        /// </summary>
        public static ActualSizeConverter Instance => new ActualSizeConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == DependencyProperty.UnsetValue)
            {
              return Binding.DoNothing;
            }

            if (value is double doubleValue)
            {
                var adjustment = 0.0d;
                if (parameter == null)
                {
                    // With no parameter the value passes through unclamped, so a negative input
                    // stays negative.
                    return doubleValue;
                }

                // An unparsable parameter leaves adjustment at 0; e.g. value 10 with parameter
                // "-15" yields Max(-5, 0) = 0.
                double.TryParse(parameter.ToString(), out adjustment);
                return Math.Max(adjustment + doubleValue, 0);
            }

          return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Conversion back not supported by ActualSizeConverter");
        }
    }
}
