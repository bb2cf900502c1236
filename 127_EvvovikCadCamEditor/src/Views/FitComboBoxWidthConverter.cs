/*
 * A one-way value converter that gives a bound width minus 15; a null value leaves the target
 * unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Evvovik.CadCamEditor.Views
{
    public class FitComboBoxWidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return Binding.DoNothing;

            // A width of 200 gives 185.
            return (double)value - 15d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
