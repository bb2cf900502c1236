/*
 * Turns a session summary into the period between one of its timestamps and now, via
 * GetPeriodUntilNow; the UseLastChanged property picks which timestamp.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Evvovik.Sidexis.Presentation.Common;
using Evvovik.Sidexis.Presentation.Common.Extensions;

namespace Evvovik.Presentation.MediaManagement.Converter
{
    public class SessionGroupNameConverter : IValueConverter
    {
        public bool UseLastChanged { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var sessionSummary = value as SessionSummaryDisplayViewModel;
            if (sessionSummary == null)
            {
                // Any other value, including null, yields null.
                return null;
            }

            var time = sessionSummary.LastChanged;

            // When UseLastChanged is false, its default, the creation time replaces the
            // last-changed time.
            if (!UseLastChanged)
            {
                time = sessionSummary.CreationTime;
            }

            return time.GetPeriodUntilNow();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Conversion back not supported.");
        }
    }
}
