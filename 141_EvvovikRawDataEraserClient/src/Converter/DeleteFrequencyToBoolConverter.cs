using System;
using System.Windows;
using System.Windows.Data;

namespace Evvovik.RawDataEraser.Client.Converter
{
    public class DeleteFrequencyToBoolConverter : IValueConverter
    {

        #region IValueConverter Members

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The ConverterParameter must be the enum member name as a string, e.g. "Daily", used
            // to bind a radio button to one enum value.
            if (!(parameter is string parameterString))
                return DependencyProperty.UnsetValue;

            if (value == null)
            {
                return DependencyProperty.UnsetValue;
            }

            var type = value.GetType();
            if (type.IsEnum)
            {
                // An unknown name, or a value that is not an enum, gives UnsetValue so the binding
                // falls back instead of throwing.
                if (Enum.IsDefined(type, parameterString).Equals(true))
                {
                    // Parse returns the boxed enum, so Equals compares type and value; "Daily"
                    // matches only when the bound value is Daily.
                    return Enum.Parse(type, parameterString).Equals(value);
                }
                else
                {
                    return DependencyProperty.UnsetValue;
                }
            }
            else
            {
                return DependencyProperty.UnsetValue;
            }
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var boolResult = false;
            string rawString = parameter as string;

            if (value is bool boolValue)
            {
                boolResult = boolValue;
            }

            if (rawString == null)
            {
                return DependencyProperty.UnsetValue;
            }

            // Only a checked button writes back its enum member; unchecking returns UnsetValue so
            // the source keeps the value set by the newly checked button.
            if (boolResult == true)
            {
                // Throws if the parameter does not name a member of targetType.
                return Enum.Parse(targetType, rawString);
            }


            return DependencyProperty.UnsetValue;

        }

        #endregion
    }
}
