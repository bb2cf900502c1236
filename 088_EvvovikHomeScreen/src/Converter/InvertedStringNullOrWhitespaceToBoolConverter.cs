namespace Evvovik.HomeScreen.Converter
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Converter class to convert a value to another one.
    /// </summary>
    /// <seealso cref="System.Windows.Data.IValueConverter" />
    public class InvertedStringNullOrWhitespaceToBoolConverter : System.Windows.Data.IValueConverter
    {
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
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns true for a non-empty, non-whitespace string. Null, non-string values and
            // blank text all give false, which inverts string.IsNullOrWhiteSpace.
            return !string.IsNullOrWhiteSpace(value as string);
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
        /// <exception cref="NotImplementedException"></exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way bindings are supported, and any binding that writes back through this
            // converter throws.
            throw new NotImplementedException();
        }
    }
}
