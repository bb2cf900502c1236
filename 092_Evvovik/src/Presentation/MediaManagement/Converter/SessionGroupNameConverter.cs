/*
 * Turns a session summary into a localized phrase for the time between one of its dates and now,
 * for use as a group name in a WPF binding; UseLastChanged picks which date is used.
 */
namespace Evvovik.Presentation.MediaManagement.Converter
{
    using Evvovik.Sidexis.Presentation.Common.Extensions;
    using System;
    using System.Globalization;
    using System.Windows.Data;

    public class SessionGroupNameConverter : IValueConverter
    {
        private bool useLastChanged;

        /// <summary>
        /// It is read on each Convert call, so set it before binding; changing it later does not
        /// refresh text already shown.
        /// </summary>
        public bool UseLastChanged
        {
            get => useLastChanged;
            set
            {
                useLastChanged = value;
            }
        }

        public object Convert(
      object value,
      Type targetType,
      object parameter,
      CultureInfo culture)
        {
            SessionSummaryDisplayViewModel session = value as SessionSummaryDisplayViewModel;
            // Anything that is not a SessionSummaryDisplayViewModel yields null rather than a
            // phrase.
            if (session == null)
                return null;
            DateTime time = UseLastChanged ? session.LastChanged : session.CreationTime;
            return TimePeriodLocalizer.GetPeriodUntilNow(time);
        }

        public object ConvertBack(
          object value,
          Type targetType,
          object parameter,
          CultureInfo culture)
        {
            throw new NotSupportedException("Conversion back not supported.");
        }
    }
}
