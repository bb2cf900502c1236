/*
 * A WPF validation rule that accepts text only if TimeSpan.TryParse reads it, and reports the
 * wrong-format message with the value otherwise.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace Evvovik.RawDataEraser.Client
{
    class TimeFieldValidation : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string strValue = value as string;
            if (strValue == null)
                return new ValidationResult(false, string.Format(Resources.Properties.Resources.Error_InputWrongFormat, value));

            if (string.IsNullOrEmpty(strValue))
                return new ValidationResult(false, string.Format(Resources.Properties.Resources.Error_InputWrongFormat, value));
            TimeSpan time;
            // Parsing uses the current culture and accepts forms such as "14:30" or "1.02:00:00",
            // so a day component is not rejected.
            if (!TimeSpan.TryParse(strValue, out time))
                return new ValidationResult(false, string.Format(Resources.Properties.Resources.Error_InputWrongFormat, value));
            return new ValidationResult(true, null);
        }
    }
}
