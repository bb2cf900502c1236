using System;
using System.Globalization;
using System.Windows.Data;

namespace Evvovik.PatientManagement.Converter
{
    /// <summary>
    /// Checks the editor's gender radio button whose parameter (a <c>Sex</c>) is the bound gender;
    /// checking a button sets its parameter, unchecking one sets nothing.
    /// </summary>
    public class GenderToCheckedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => Equals(value, parameter);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => Equals(value, true) ? parameter : Binding.DoNothing;
    }
}
