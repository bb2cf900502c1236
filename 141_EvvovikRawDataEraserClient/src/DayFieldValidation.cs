/*
 * A WPF validation rule that accepts the bound text only when it parses as a whole number from 1
 * to 31. Every failure returns the invalid-input message, formatted with the rejected value.
 */
using System.Globalization;
using System.Windows.Controls;

namespace Evvovik.RawDataEraser.Client
{
    class DayFieldValidation : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string strValue = value as string;
            if(strValue == null)
                return new ValidationResult(false, string.Format(Resources.Properties.Resources.Error_InputInvalid, value));

            if (string.IsNullOrEmpty(strValue))
                return new ValidationResult(false, string.Format(Resources.Properties.Resources.Error_InputInvalid, value));
            int number;
            // Decimal or non-numeric text such as "12.5" or "abc" fails to parse and is rejected.
            if (!int.TryParse(strValue, out number))
                return new ValidationResult(false, string.Format(Resources.Properties.Resources.Error_InputInvalid, value));

            // Zero and negatives fail here and anything above 31 fails next, so "0" and "32" are
            // rejected while "1" and "31" pass.
            if (number <= 0)
                return new ValidationResult(false, string.Format(Resources.Properties.Resources.Error_InputInvalid, value));
            if (number > 31)
                return new ValidationResult(false, string.Format(Resources.Properties.Resources.Error_InputInvalid, value));

            return new ValidationResult(true, null);
        }
    }
}
