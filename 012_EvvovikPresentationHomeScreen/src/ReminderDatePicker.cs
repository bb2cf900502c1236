namespace Evvovik.Presentation.HomeScreen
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

  /// <summary>
  /// This class is derived from the DatePicker class because
  /// the entered date should be converted using the current culture's format.
  /// In addition the watermark property should be hidden.
  /// </summary>
  /// <seealso cref="System.Windows.Controls.DatePicker" />
  public class ReminderDatePicker : DatePicker
  {
    public ReminderDatePicker()
    {
      if (DesignerProperties.GetIsInDesignMode(this))
      {
        return;
      }

      // The watermark part exists only after the template is applied, so it is cleared on Loaded
      // rather than in the constructor.
      Loaded += (sender, routedEventArgs) =>
      {
        if (!(sender is DatePicker datePicker))
        {
          return;
        }

        if (!(GetChildOfType<DatePickerTextBox>(datePicker) is DatePickerTextBox datePickerTextBox))
        {
          return;
        }

        if (!(datePickerTextBox.Template.FindName("PART_Watermark", datePickerTextBox) is ContentControl
          contentControl))
        {
          return;
        }

        contentControl.Content = string.Empty;
      };

      CalendarOpened += CustomDatePickerCalendarOpened;

      // Allowed only the current date and later.
      DisplayDateStart = DateTime.Now.Date;
    }

    /// <summary>
    /// Depth-first search of the visual tree; returns the first match or null.
    /// </summary>
    public static T GetChildOfType<T>(DependencyObject depObj) where T : DependencyObject
    {
      if (depObj == null)
      {
        return null;
      }

      for (var i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
      {
        var child = VisualTreeHelper.GetChild(depObj, i);
        if (!(child is T typedChild))
        {
          typedChild = GetChildOfType<T>(child);
        }

        if (typedChild is T result)
        {
          return result;
        }
      }

      return null;
    }

    /// <summary>
    /// This method hide the watermark during rendering.
    /// </summary>
    /// <param name="drawingContext"></param>
    protected override void OnRender(DrawingContext drawingContext)
    {
      base.OnRender(drawingContext);
      // The watermark is reached through non-public members of DatePicker; if they are not found,
      // rendering goes on unchanged.
      var fields = typeof(DatePicker).GetField("_textBox", BindingFlags.NonPublic | BindingFlags.Instance);
      if (fields == null)
      {
        return;
      }

      var textBox = (DatePickerTextBox)fields.GetValue(this);
      var property = typeof(DatePickerTextBox).GetProperty("Watermark", BindingFlags.Instance | BindingFlags.NonPublic);
      if (property != null)
      {
        property.SetValue(textBox, string.Empty, null);
      }
    }

    /// <summary>
    /// This method free the focus of the date picker.
    /// When the date is in the wrong format, then this method convert
    /// it into the right format. On other cases the date will set to null.</summary>
    /// <param name="eventArgs">The event data.</param>
    protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs eventArgs)
    {
      // Only reacts when focus leaves the inner text box; other focus changes are ignored.
      if (!(eventArgs.OldFocus is DatePickerTextBox datePickerTextBox))
      {
        return;
      }

      var inputDate = datePickerTextBox.Text;
      // Empty text becomes DateTime.MaxValue here and is then turned into null below.
      SelectedDate = ConvertInputDate(inputDate);
      if (SelectedDate == null)
      {
        return;
      }

      // A MaxValue or MinValue date is treated as no date, and the selection is cleared.
      if (!SelectedDate.Value.ToShortDateString().Equals(DateTime.MaxValue.ToShortDateString()) && !SelectedDate.Value.ToShortDateString().Equals(DateTime.MinValue.ToShortDateString()))
      {
        return;
      }

      SelectedDate = null;
    }

    /// <summary>
    /// Prevents the Input string into the text field of the date picker.
    /// </summary>
    /// <param name="eventArgs">The event data.</param>
    protected override void OnKeyDown(KeyEventArgs eventArgs)
    {
      base.OnKeyDown(eventArgs);
      // Letters are swallowed so only digits and separators can be typed.
      if (eventArgs.Key >= Key.A && eventArgs.Key <= Key.Z)
      {
        eventArgs.Handled = true;
      }
    }

    /// <summary>
    /// Calculates the date time.
    /// </summary>
    /// <param name="inputText">The text.</param>
    /// <param name="result">The result.</param>
    /// <returns>A value indicating whether the conversion succeeded.</returns>
    private static bool TryParse(string inputText, out DateTime result)
    {
      // Accepts only 6 digits (two-digit year) or 8 or more digits; other lengths fail with
      // MaxValue.
      if (inputText == null || inputText.Length < 6 || inputText.Length == 7)
      {
        result = DateTime.MaxValue;
        return false;
      }

      var sep = ".";
      var formatString = "dd.mm.yyyy";
      var Culture = CultureInfo.CurrentCulture;
      if (Culture.DateTimeFormat != null)
      {
        if (!string.IsNullOrWhiteSpace(Culture.DateTimeFormat.DateSeparator))
        {
          sep = Culture.DateTimeFormat.DateSeparator;
        }

        if (!string.IsNullOrWhiteSpace(Culture.DateTimeFormat.ShortDatePattern))
        {
          formatString = Culture.DateTimeFormat.ShortDatePattern.ToLower();
        }
      }

      var yindex = formatString.IndexOf('y');
      var sep1 = formatString.IndexOf(sep, StringComparison.Ordinal);
      var sep2 = formatString.IndexOf(sep, sep1 + 1, StringComparison.Ordinal);
      var s = inputText;
      if (yindex < sep1)
      {
        if (s.Length < 8)
        {
          // Year-first pattern, e.g. "250131" becomes "20250131", then "2025.01.31" with a dot
          // separator.
          s = s.Insert(0, @"20");
        }

        s = s.Insert(4, sep);
        s = s.Insert(6 + sep.Length, sep);
      }
      else if (yindex < sep2)
      {
        if (s.Length < 8)
        {
          // Month or day first with the year in the middle: the century is put in front of the
          // year digits.
          s = s.Insert(2, @"20");
        }

        s = s.Insert(2, sep);
        s = s.Insert(7, sep);
      }
      else
      {
        // Year-last pattern, e.g. "310125" becomes "31012025", then "31.01.2025".
        if (s.Length < 8)
        {
          s = s.Insert(4, @"20");
        }

        s = s.Insert(2, sep);
        s = s.Insert(5, sep);
      }

      return DateTime.TryParse(s, out result);
    }

    /// <summary>
    /// This method convert the text into a format "xx.xx.xxxx"
    /// </summary>
    /// <param name="inputText">The input text.</param>
    /// <returns>System.Nullable&lt;DateTime&gt;.</returns>
    private DateTime? ConvertInputDate(string inputText)
    {
      // Empty input is signalled as MaxValue, not null, so OnLostKeyboardFocus can tell it apart
      // from a failed parse.
      if (string.IsNullOrEmpty(inputText))
      {
        return DateTime.MaxValue;
      }

      if (DateTime.TryParse(inputText, out var convertedDateTime))
      {
        return convertedDateTime;
      }

      return TryParse(inputText, out convertedDateTime) ? convertedDateTime : (DateTime?)null;
    }

    /// <summary>
    /// Event triggered by opening the calendar box
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="eventArgs">The event information.</param>
    private void CustomDatePickerCalendarOpened(object sender, RoutedEventArgs eventArgs)
    {
      // If nothing has been previously selected, the CalendarDate value will be empty.
      // In this case substitute it with the current date and clear the selection highlight
      if (string.IsNullOrEmpty(Text))
      {
        if (DateTime.TryParse(DateTime.Now.ToShortDateString(),
          DateTimeFormatInfo.InvariantInfo,
          DateTimeStyles.AssumeLocal,
          out var date))
        {
          DisplayDate = date;
        }

        // Always overrides the value set above, so the calendar opens on today.
        DisplayDate = DateTime.Today;
      }
    }
  }
}
