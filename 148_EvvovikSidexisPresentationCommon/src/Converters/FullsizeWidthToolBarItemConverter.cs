/*
 * Multi-binding converter that takes a width and a Thickness and returns the width minus the
 * thickness's left and right parts, which fits an item to its full available width.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Evvovik.Sidexis.Presentation.Common.Converters
{
    public class FullsizeWidthToolBarItemConverter : IMultiValueConverter
    {
        #region Instance Methods

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any other shape of input leaves the target unchanged instead of producing a value.
            if (values == null || values.Length != 2 || !(values[0] is double) || !(values[1] is Thickness))
            {
                return Binding.DoNothing;
            }

            double contentWidth = (double)values[0] - (((Thickness)values[1]).Left + ((Thickness)values[1]).Right);
            // A negative result falls back to the raw width, so 100 with Left 8 and Right 12 gives
            // 80, while 10 with the same thickness returns 10; zero counts as usable.
            return (double)Math.Sign(value: contentWidth) != -1.0
                ? (object)contentWidth
                : values[0];
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
