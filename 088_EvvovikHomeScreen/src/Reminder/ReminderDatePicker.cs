/*
 * A WPF date picker for reminders that blanks the built-in watermark text, starts its calendar at
 * today's date and turns typed text into a date when the inner text box loses focus. Typed text
 * first goes through the framework parser, then through a fallback that inserts the culture's date
 * separator into separator-free input and prefixes "20" to two-digit years. Empty input becomes
 * DateTime.MaxValue, which the focus handler then clears to no date, as it does for MinValue.
 * Opening the calendar on an empty picker shows the current month.
 */
namespace Evvovik.HomeScreen.Reminder
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;

    public class ReminderDatePicker : DatePicker
    {
        public ReminderDatePicker()
        {
            // In the designer the control keeps stock behaviour: no watermark blanking, no
            // calendar handler and no start date.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            this.Loaded += (sender, args) =>
            {
                if (!(sender is DatePicker picker))
                {
                    return;
                }

                if (!(ReminderDatePicker.GetChildOfType<DatePickerTextBox>(picker) is DatePickerTextBox datePickerText))
                {
                    return;
                }

                // The watermark part is looked up by template name inside the text box's own
                // template; if that template has no such part, the watermark text stays.
                if (!(datePickerText.Template.FindName("PART_Watermark", datePickerText) is ContentControl watermarkPart))
                {
                    return;
                }

                watermarkPart.Content = string.Empty;
            };

            this.CalendarOpened += this.CustomDatePickerCalendarOpened;
            // The start date is taken once at construction, so it stays fixed for the lifetime of
            // the picker.
            this.DisplayDateStart = DateTime.Now.Date;
        }

        /// <summary>
        /// Depth-first search: each child is tested before its own subtree, and the first match in
        /// that order is returned; null when nothing matches or depObj is null.
        /// </summary>
        public static T GetChildOfType<T>(DependencyObject depObj)
            where T : DependencyObject
        {
            if (depObj == null)
            {
                return null;
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(depObj, i);

                if (child is T variable)
                {
                    return variable;
                }

                T childItem = GetChildOfType<T>(child);
                if (childItem != null)
                {
                    return childItem;
                }
            }

            return null;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            DatePickerTextBox textBox;
            PropertyInfo watermarkPropertyInfo;
            // Reads the base class's private text box field by reflection and sets its non-public
            // Watermark property to empty; if either member is not found, nothing changes.
            var privateFieldInfo = typeof(DatePicker).GetField("_textBox", BindingFlags.Instance | BindingFlags.NonPublic);

            if (privateFieldInfo != null)
            {
                textBox = (DatePickerTextBox)privateFieldInfo.GetValue(this);
                watermarkPropertyInfo = typeof(DatePickerTextBox).GetProperty("Watermark", BindingFlags.Instance | BindingFlags.NonPublic);

                if (watermarkPropertyInfo != null)
                {
                    watermarkPropertyInfo.SetValue(textBox, string.Empty, null);
                }
            }
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs eventArgs)
        {
            // Conversion runs only when the element losing focus is the inner text box.
            if (!(eventArgs.OldFocus is DatePickerTextBox picker))
            {
                return;
            }

            // Unparsable text gives null, which clears the selection at once.
            this.SelectedDate = this.ConvertInputDate(picker.Text);

            DateTime? newValue = this.SelectedDate;

            if (!newValue.HasValue)
            {
                return;
            }

            // Dates are compared by short date string, so any time on the MaxValue or MinValue day
            // matches; since empty text converts to MaxValue, clearing the box clears the
            // selection.
            if (newValue.Value.ToShortDateString().Equals(DateTime.MaxValue.ToShortDateString())
                || newValue.Value.ToShortDateString().Equals(DateTime.MinValue.ToShortDateString()))
            {
                this.SelectedDate = null;
            }
        }

        protected override void OnKeyDown(KeyEventArgs eventArgs)
        {
            base.OnKeyDown(eventArgs);

            // Letter keys A to Z are marked handled after the base handler runs, so the KeyDown
            // event stops routing there.
            if (eventArgs.Key >= Key.A && eventArgs.Key <= Key.Z)
            {
                eventArgs.Handled = true;
            }
        }

        private static bool TryParse(string inputText, out DateTime result)
        {
            // Only lengths 6 and 8 or more pass: 6 is read as a two-digit year, 8 as a four-digit
            // one; 7 and anything shorter fail with MaxValue.
            if (inputText == null || inputText.Length < 6 || inputText.Length == 7)
            {
                result = DateTime.MaxValue;
                return false;
            }

            string separator = ".";
            string format = "dd.mm.yyyy";
            var culture = CultureInfo.CurrentCulture;
            int yearPosition, firstSeparatorPosition, secondSeparatorPosition;

            if (culture.DateTimeFormat != null)
            {
                if (!string.IsNullOrWhiteSpace(culture.DateTimeFormat.DateSeparator))
                {
                    separator = culture.DateTimeFormat.DateSeparator;
                }

                if (!string.IsNullOrWhiteSpace(culture.DateTimeFormat.ShortDatePattern))
                {
                    // Lowercasing lets the 'y' search match any case, e.g. "dd.MM.yyyy" becomes
                    // "dd.mm.yyyy": year at 6, separators at 2 and 5.
                    format = culture.DateTimeFormat.ShortDatePattern.ToLower();
                }
            }

            yearPosition = format.IndexOf('y');
            firstSeparatorPosition = format.IndexOf(separator, StringComparison.Ordinal);
            // If the pattern has no separator, firstSeparatorPosition is -1 and the search starts at
            // index 0, so secondSeparatorPosition falls back to the first separator.
            secondSeparatorPosition = format.IndexOf(separator, firstSeparatorPosition + 1, StringComparison.Ordinal);

            // Date has no separator (ddMMyyyy)
            string inputDate = inputText;

            // The year's place among the separators picks the layout; year-first, "240102" becomes
            // "20240102", then "2024.0102", then "2024.01.02".
            if (yearPosition < firstSeparatorPosition)
            {
                if (inputDate.Length < 8)
                {
                    inputDate = inputDate.Insert(0, "20");
                }

                inputDate = inputDate.Insert(4, separator);
                inputDate = inputDate.Insert(7, separator);
            }
            else if (yearPosition < secondSeparatorPosition)
            {
                // Year in the middle: "012402" becomes "01202402", then "01.202402", then
                // "01.2024.02".
                if (inputDate.Length < 8)
                {
                    inputDate = inputDate.Insert(2, "20");
                }

                inputDate = inputDate.Insert(2, separator);
                inputDate = inputDate.Insert(7, separator);
            }
            else
            {
                // Year last: "010224" becomes "01022024", then "01.022024", then "01.02.2024".
                if (inputDate.Length < 8)
                {
                    inputDate = inputDate.Insert(4, "20");
                }

                inputDate = inputDate.Insert(2, separator);
                inputDate = inputDate.Insert(5, separator);
            }

            // No format provider is passed, so the rebuilt text is parsed with the current
            // culture.
            return DateTime.TryParse(inputDate, out result);
        }

        private DateTime? ConvertInputDate(string inputText)
        {
            if (string.IsNullOrEmpty(inputText))
            {
                // Empty text maps to MaxValue rather than null; OnLostKeyboardFocus turns that
                // into no selection.
                return DateTime.MaxValue;
            }

            // The framework parser with the current culture gets the first try; the
            // separator-inserting fallback runs only when it fails.
            if (DateTime.TryParse(inputText, out var result))
            {
                return result;
            }

            // Try to parse the string with care of the set users format
            if (TryParse(inputText, out result))
            {
                return result;
            }

            return null;
        }

        private void CustomDatePickerCalendarOpened(object sender, RoutedEventArgs eventArgs)
        {
            DateTime result;
            DateTime now;
            // With text present, the calendar keeps its own display date; only an empty picker is
            // moved.
            if (!string.IsNullOrEmpty(this.Text))
            {
                return;
            }

            now = DateTime.Now;

            if (DateTime.TryParse(now.ToShortDateString(), DateTimeFormatInfo.InvariantInfo, DateTimeStyles.AssumeLocal, out result))
            {
                this.DisplayDate = result;
            }

            // DisplayDate ends at DateTime.Today, the date part of the current time.
            this.DisplayDate = DateTime.Today;
        }
    }
}
