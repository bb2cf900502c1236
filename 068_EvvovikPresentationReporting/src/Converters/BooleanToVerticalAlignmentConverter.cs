using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Evvovik.Presentation.Reporting.Converters
{
    /// <summary>
    /// Converts a <see cref="bool"/> to a <see cref="VerticalAlignment"/>.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(VerticalAlignment))]
    public sealed class BooleanToVerticalAlignmentConverter : IValueConverter
    {
        /// <summary>
        /// Converts a <see cref="bool"/> to a <see cref="VerticalAlignment"/>.
        /// </summary>
        /// <param name="value">The value to convert; if false, the first non-default alignment not contained in parameter is returned.</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"><see cref="VerticalAlignment"/> to return, if value is true and an alignment to return, if value is false. Leave it void to use the first enum value.</param>
        /// <param name="culture"></param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var castParameter = parameter as IEnumerable<VerticalAlignment>;
            // A missing bool or parameter list gives Top and ignores the parameter.
            if (!(value is bool) || castParameter == null)
            {
                return VerticalAlignment.Top; // Fallback first in enumeration
            }

            var convertedValue = (bool)value;
            var parameterList = castParameter.ToList();

            if (convertedValue)
            {
                // With true, returns the first listed alignment, or the default when the list is
                // empty.
                return parameterList.Any() ? parameterList.First() : default(VerticalAlignment);
            }

            // With false, returns the first enum value that is neither listed nor the default; for
            // example, listing Bottom gives Center.
            var alignmentsToReturn = Enum.GetValues(typeof(VerticalAlignment))
                .Cast<VerticalAlignment>()
                .Where(item => !parameterList.Contains(item) && item != default(VerticalAlignment))
                .ToList();

            return alignmentsToReturn.Any() ? alignmentsToReturn.First() : default(VerticalAlignment);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var castParameter = parameter as IEnumerable<VerticalAlignment>;

            if (!(value is VerticalAlignment) || castParameter == null)
            {
                return false;
            }

            // True only when the value appears in the parameter list.
            return castParameter.Contains((VerticalAlignment)value);
        }
    }
}
