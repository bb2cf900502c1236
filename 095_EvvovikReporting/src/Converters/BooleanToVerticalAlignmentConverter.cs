/*
 * Vertical counterpart of the horizontal converter: true returns the first candidate from the
 * parameter, or Top when there are none, and false returns the first enum member that is neither a
 * candidate nor Top.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Evvovik.Reporting.Converters
{
    [ValueConversion(typeof(bool), typeof(VerticalAlignment))]
    public sealed class BooleanToVerticalAlignmentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var castParameter = parameter as IEnumerable<VerticalAlignment>;

            if (value is bool bvalue && castParameter != null)
            {
                var boolValue = bvalue;

                castParameter = castParameter.ToList();

                if (boolValue)
                {
                    return castParameter.Any() ? castParameter.First() : VerticalAlignment.Top;
                }

                // Enum order is Top, Center, Bottom, Stretch, so candidates {Center, Bottom} with
                // a false value yield Stretch; if every member other than Top is a candidate, the
                // result falls back to Top.
                var otherAlignments = Enum.GetValues(typeof(VerticalAlignment)).Cast<VerticalAlignment>().Where(item => !castParameter.Contains(item) && item != VerticalAlignment.Top).ToList();
                return otherAlignments.Any() ? otherAlignments.First() : VerticalAlignment.Top;
            }

            return VerticalAlignment.Top;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var castParameter = parameter as IEnumerable<VerticalAlignment>;

            // A value that is not an alignment, or a missing parameter, reads as false.
            if (value is VerticalAlignment && castParameter != null)
            {
                return castParameter.Contains((VerticalAlignment)value);
            }

            return false;
        }
    }
}
