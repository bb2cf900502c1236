using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Evvovik.Presentation.Reporting.Converters
{
    /// <summary>
    /// Converts a <see cref="bool"/> to a <see cref="HorizontalAlignment"/>.
    /// </summary>
    [ValueConversion(typeof (bool), typeof (HorizontalAlignment))]
    public sealed class BooleanToHorizontalAlignmentConverter : IValueConverter
    {
        /// <summary>
        /// Converts a <see cref="bool"/> to a <see cref="HorizontalAlignment"/>.
        /// </summary>
        /// <param name="value">The value to convert; if false, the first non-default alignment not contained in parameter is returned.</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"><see cref="HorizontalAlignment"/> to return, if value is true and an alignment to return, if value is false. Leave it void to use the first enum value.</param>
        /// <param name="culture"></param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var castParameter = parameter as IEnumerable<HorizontalAlignment>;
            // A missing bool or parameter list gives Left and ignores the parameter.
            if (!(value is bool) || castParameter == null)
            {
                return HorizontalAlignment.Left; // Fallback first in enumeration
            }

            var convertedValue = (bool)value;
            var parameterList = castParameter.ToList();

            if (convertedValue)
            {
                // With true, returns the first listed alignment, or the default when the list is
                // empty.
                return parameterList.Any() ? parameterList.First() : default(HorizontalAlignment);
            }

            // With false, returns the first enum value that is neither listed nor the default; for
            // example, listing Right gives Center.
            var alignmentsToReturn = Enum.GetValues(typeof (HorizontalAlignment))
                .Cast<HorizontalAlignment>()
                .Where(item => !parameterList.Contains(item) && item != default(HorizontalAlignment))
                .ToList();

            return alignmentsToReturn.Any() ? alignmentsToReturn.First() : default(HorizontalAlignment);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var castParameter = parameter as IEnumerable<HorizontalAlignment>;

            if (!(value is HorizontalAlignment) || castParameter == null)
            {
                return false;
            }

            // True only when the value appears in the parameter list, which makes a round trip
            // through true work.
            return castParameter.Contains((HorizontalAlignment) value);
        }
    }
}
