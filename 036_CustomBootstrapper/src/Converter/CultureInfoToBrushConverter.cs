/*
 * Maps a CultureInfo binding value to one of several brush properties by exact LCID match. It
 * returns FallbackBrush for null, unset or non-culture values, or for an LCID with no brush. It
 * converts one way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace CustomBootstrapper.Converter
{
    public class CultureInfoToBrushConverter : IValueConverter
    {
        /// <summary>
        /// These brushes are plain properties with no default values, so an unassigned one makes
        /// Convert return null for its culture.
        /// </summary>
        internal Brush FallbackBrush {get; set;}
        internal Brush EnFlagBrush { get; set; }
        internal Brush DeFlagBrush { get; set; }
        internal Brush EsFlagBrush { get; set; }
        internal Brush FrFlagBrush { get; set; }
        internal Brush ItFlagBrush { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var currentCulture = value as CultureInfo;

            if (value is null || value == System.Windows.DependencyProperty.UnsetValue || currentCulture is null)
                return FallbackBrush;

            Brush result = FallbackBrush;

            // The checks are independent ifs, but an LCID holds one value, so at most one matches;
            // a culture with any other LCID keeps the fallback.
            if (currentCulture.LCID == 1033)
            {
                result = EnFlagBrush;
            }

            if (currentCulture.LCID == 1031)
            {
                result = DeFlagBrush;
            }

            if (currentCulture.LCID == 1034)
            {
                result = EsFlagBrush;
            }

            if (currentCulture.LCID == 1036)
            {
                result = FrFlagBrush;
            }

            if (currentCulture.LCID == 1040)
            {
                result = ItFlagBrush;
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException("Conversion back not supported");
    }
}
