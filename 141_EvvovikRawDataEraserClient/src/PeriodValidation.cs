/*
 * A WPF validation rule that accepts any text parsing as an integer of zero or more, so "0" and
 * "365" pass.
 */
using System.Globalization;
using System.Windows.Controls;


namespace Evvovik.RawDataEraser.Client
{
    class PeriodValidation : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {

            string strValue = value as string;
            if (strValue == null)
                return new ValidationResult(false, string.Format(Resources.Properties.Resources.Error_InputInvalid, value));

            if (string.IsNullOrEmpty(strValue))
                return new ValidationResult(false, string.Format(Resources.Properties.Resources.Error_InputInvalid, value));
            int number;
            if (!int.TryParse(strValue, out number))
                return new ValidationResult(false, string.Format(Resources.Properties.Resources.Error_InputInvalid, value));

            // Negatives get their own unformatted message, while null, empty and non-numeric input
            // get the invalid-input message with the value.
            if (number < 0)
                return new ValidationResult(false, Resources.Properties.Resources.Error_InputSmallerZero);

            return new ValidationResult(true, null);
        }
    }
}
