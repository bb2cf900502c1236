/*
 * Maps a bool to a horizontal alignment for WPF bindings, where the binding parameter supplies a
 * collection of candidate alignments. True picks the first candidate, and false picks the first
 * enum member that is neither a candidate nor Left. ConvertBack reports whether an alignment is
 * one of the candidates.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Evvovik.Reporting.Converters
{
    [ValueConversion(typeof(bool), typeof(HorizontalAlignment))]
    public sealed class BooleanToHorizontalAlignmentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var castParameter = parameter as IEnumerable<HorizontalAlignment>;

            if (value is bool vbool && castParameter != null)
            {
                var boolValue = vbool;

                // Materialized once so that Any, First and the Contains inside the filter below do
                // not enumerate the source again.
                castParameter = castParameter.ToList();

                if (boolValue)
                {
                    return castParameter.Any() ? castParameter.First() : HorizontalAlignment.Left;
                }

                // Enum order is Left, Center, Right, Stretch, so candidates {Right} with a false
                // value yield Center.
                var otherAlignments = Enum.GetValues(typeof(HorizontalAlignment)).Cast<HorizontalAlignment>().Where(item => !castParameter.Contains(item) && item != HorizontalAlignment.Left).ToList();
                return otherAlignments.Any() ? otherAlignments.First() : HorizontalAlignment.Left;
            }

            return HorizontalAlignment.Left;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var castParameter = parameter as IEnumerable<HorizontalAlignment>;

            if (value is HorizontalAlignment && castParameter != null)
            {
                return castParameter.Contains((HorizontalAlignment)value);
            }

            return false;
        }
    }
}
