/*
 * Extends the WPF date picker with a watermark and lenient parsing of typed dates. The Watermark
 * change callback and OnApplyTemplate both push the text into the PART_Watermark content of the
 * inner text box. When the watermark is blank, that part's first-seen content is restored. When
 * focus leaves the inner text box, its text goes through ConvertInputDate, which tries the
 * standard parser first and then digit strings with separators inserted per the current culture's
 * pattern. Empty text yields DateTime.MaxValue, which is cleared to no selection, as is MinValue.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace VelnoLin.Fundamentals.UI.Controls
{
    /// <summary>
    ///     Date picker with watermark.
    /// </summary>
    public class CustomDatePicker : DatePicker
    {
        /// <summary>
        ///     Indentifies the watermark dependency property.
        /// </summary>
        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register(nameof(Watermark), typeof(string), typeof(CustomDatePicker), new PropertyMetadata(string.Empty, HandleWatermarkChanged));

        /// <summary>
        /// Content the watermark part held before any watermark was set, captured once so a blank
        /// watermark can restore it.
        /// </summary>
        private object _defaultContent;

        /// <summary>
        /// Inner text box from the template, or a fresh instance when the template has none, so
        /// OnWatermarkChanged always has a target after templating.
        /// </summary>
        private DatePickerTextBox _datePickerTextBox;

        /// <summary>
        ///     The watermark of the date picker. This shows if the input as no input.
        /// </summary>
        public string Watermark
        {
            get => (string)GetValue(WatermarkProperty);
            set => SetValue(WatermarkProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _datePickerTextBox = GetTemplateChild("PART_TextBox") as DatePickerTextBox;
            if (_datePickerTextBox == null)
            {
                _datePickerTextBox = new DatePickerTextBox();
            }

            // The template was just (re)applied, so the watermark must be pushed into the new text
            // box's part.
            OnWatermarkChanged();
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs args)
        {
            // Only focus leaving the inner text box triggers parsing; other focus changes are
            // ignored.
            var textbox = args.OldFocus as DatePickerTextBox;
            if(textbox == null)
            {
                return;
            }

            string inputText = textbox.Text;
            SelectedDate = ConvertInputDate(inputText);

            if (!SelectedDate.HasValue)
            {
                return;
            }

            DateTime value = SelectedDate.Value;
            // MaxValue is the marker ConvertInputDate returns for empty text; comparing short date
            // strings ignores the time part.
            if (value.ToShortDateString().Equals(DateTime.MaxValue.ToShortDateString()))
            {
                SelectedDate = null;
                return;
            }

            value = SelectedDate.Value;
            if (value.ToShortDateString().Equals(DateTime.MinValue.ToShortDateString()))
            {
                SelectedDate = null;
            }
        }

        protected override void OnKeyDown(KeyEventArgs args)
        {
            base.OnKeyDown(args);

            //Block letter keys
            if (args.Key >= Key.A && args.Key <= Key.Z)
            {
                // Marks A–Z key presses handled after base processing, so later handlers of this
                // event skip them.
                args.Handled = true;
            }
        }

        protected virtual void OnWatermarkChanged()
        {
            if (_datePickerTextBox != null)
            {
                // The watermark part lives in the text box's own template, so it is looked up with
                // the text box as templated parent.
                ContentControl watermarkPart = _datePickerTextBox.Template.FindName("PART_Watermark", _datePickerTextBox) as ContentControl;
                if (watermarkPart == null)
                {
                    // If the text box template has not been applied yet the part cannot be found,
                    // so it is forced and the lookup repeated.
                    _datePickerTextBox.ApplyTemplate();
                    watermarkPart = _datePickerTextBox.Template.FindName("PART_Watermark", _datePickerTextBox) as ContentControl;
                }

                if (watermarkPart != null)
                {
                    if (_defaultContent == null)
                    {
                        _defaultContent = watermarkPart.Content;
                    }

                    if (!string.IsNullOrWhiteSpace(Watermark))
                    {
                        watermarkPart.Content = Watermark;
                    }
                    else
                    {
                        watermarkPart.Content = _defaultContent;
                    }
                }
            }
        }

        private static void HandleWatermarkChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            var control = dependencyObject as CustomDatePicker;
            if (control != null)
            {
                control.OnWatermarkChanged();
            }
        }

        private static bool TryParse(string inputText, out DateTime result)
        {
            // Lengths below six or exactly seven cannot be split into day, month and year here, so
            // they fail with MaxValue.
            if(inputText == null || inputText.Length < 6 || inputText.Length == 7)
            {
                result = DateTime.MaxValue;
                return false;
            }

            string seperator = ".";
            string shortDatePattern = "dd.mm.yyyy";

            CultureInfo culture = CultureInfo.CurrentCulture;
            if (culture != null && culture.DateTimeFormat != null)
            {
                DateTimeFormatInfo cultureFormat = culture.DateTimeFormat;
                if (!string.IsNullOrWhiteSpace(cultureFormat.DateSeparator))
                {
                    seperator = cultureFormat.DateSeparator;
                }

                if (!string.IsNullOrWhiteSpace(cultureFormat.ShortDatePattern))
                {
                    // Lowercased so the 'y' search and separator positions do not depend on letter
                    // case.
                    shortDatePattern = cultureFormat.ShortDatePattern.ToLower();
                }
            }

            string input = inputText;
            if (inputText.Length == 6)
            {
                // Six digits become three two-digit parts, e.g. "123456" becomes "12.34.56" with a
                // "." separator.
                input = input.Insert(2, seperator);
                input = input.Insert(5, seperator);
                return DateTime.TryParse(input, out result);
            }

            // The year's place is found relative to the pattern's two separators. With the default
            // "dd.mm.yyyy", 'y' is at 6, after both separators at 2 and 5, so the last branch
            // runs.
            int indexOfFirst = shortDatePattern.IndexOf('y');
            int indexOfSecond = shortDatePattern.IndexOf(seperator);
            int lastIndexOfFirstOfSecond = shortDatePattern.IndexOf(seperator, indexOfSecond + 1);

            if (indexOfFirst < indexOfSecond)
            {
                // Year before the first separator: "12345678" becomes "1234.56.78".
                input = input.Insert(4, seperator);
                input = input.Insert(7, seperator);
                return DateTime.TryParse(input, out result);
            }

            if (indexOfFirst < lastIndexOfFirstOfSecond)
            {
                // Year between the separators: "12345678" becomes "12.3456.78".
                input = input.Insert(2, seperator);
                input = input.Insert(7, seperator);
            }
            else
            {
                // Year last: "12345678" becomes "12.34.5678".
                input = input.Insert(2, seperator);
                input = input.Insert(5, seperator);
            }

            return DateTime.TryParse(input, out result);
        }

        protected virtual DateTime? ConvertInputDate(string inputText)
        {
            if (string.IsNullOrEmpty(inputText))
            {
                // Returned instead of null so OnLostKeyboardFocus can tell empty text from
                // unparsable text; both end as no selection.
                return DateTime.MaxValue;
            }

            // Text the culture already parses, separators included, is used as is; only failures
            // reach the digit-insertion parser.
            if (DateTime.TryParse(inputText, out var result))
            {
                return result;
            }

            if (TryParse(inputText, out result))
            {
                return result;
            }

            return null;
        }

        private void CustomDatePickerCalendarOpened(object sender, RoutedEventArgs args)
        {
            if (string.IsNullOrEmpty(Text))
            {
                // When the picker has no text, the opening calendar moves to a fixed month, parsed
                // with invariant format so the current culture cannot change it.
                DisplayDate = DateTime.Parse("01.01.1970", DateTimeFormatInfo.InvariantInfo);
            }
        }
    }
}
