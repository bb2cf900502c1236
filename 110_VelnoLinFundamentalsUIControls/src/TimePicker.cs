/*
 * A WPF time-entry control that keeps three forms of one value in step: a nullable TimeSpan, an
 * hour and minute pair with AM/PM flags, and display text. Each dependency property's change
 * callback passes through a static handler into an instance method, and that method sets
 * _isInternalChange while it writes the other forms, so those writes do not start their own
 * updates. Hour, minute and AM/PM changes rebuild Time and then the text. Time changes split back
 * into hour and minute. Typed text is parsed with DateTime.TryParse. Keystrokes are screened by a
 * class-level preview handler against characters taken from the current culture, and losing focus
 * rewrites the parts and text from Time.
 */
using VelnoLin.Fundamentals.UI.Controls.AutomationPeer;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace VelnoLin.Fundamentals.UI.Controls
{
    /// <summary>
    /// The text box found under this name is the one whose text and caret position are used to
    /// screen typed characters.
    /// </summary>
    [TemplatePart(Name = "PART_TextBox", Type = typeof(TextBox))]
    public class TimePicker : Control
    {
        /// <summary>
        /// These are assigned in the static constructor, which also reads the current culture's
        /// designators as the defaults for AMDesignator and PMDesignator.
        /// </summary>
        public static readonly DependencyProperty TimeProperty;
        public static readonly DependencyProperty DisplayTimeProperty;
        public static readonly DependencyProperty HourProperty;
        public static readonly DependencyProperty MinuteProperty;
        public static readonly DependencyProperty MaxHoursProperty;
        public static readonly DependencyProperty IsTwentyFourHoursProperty;
        public static readonly DependencyProperty AMDesignatorProperty;
        public static readonly DependencyProperty PMDesignatorProperty;
        public static readonly DependencyProperty IsAmDesignatorProperty;
        public static readonly DependencyProperty IsPmDesignatorProperty;

        public static readonly DependencyProperty IsReadOnlyProperty =
            System.Windows.DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(TimePicker), new PropertyMetadata(new PropertyChangedCallback(UIHelper.AutoAdvance)));

        /// <summary>
        /// Characters that typed text may be made of; OnTextBoxPreviewTextInput compares them
        /// case-insensitively, and duplicates do no harm because it only asks whether any entry
        /// matches.
        /// </summary>
        private readonly List<char> _allowedChars = new();

        public static readonly DependencyProperty CanLoopTimeProperty =
            DependencyProperty.Register("CanLoopTime", typeof(bool), typeof(TimePicker), new PropertyMetadata(false));

        /// <summary>
        /// Guards against re-entry: each On...Changed method returns at once while it is set. The
        /// writes one method makes to the other properties therefore do not start updates of their
        /// own, and one edit leads to a single pass. The try/finally blocks reset it even when an
        /// exception is thrown.
        /// </summary>
        private bool _isInternalChange;

        /// <summary>
        /// Null until the template is applied; after that it holds the template part or a detached
        /// TextBox if the part is missing.
        /// </summary>
        private TextBox _textBox;

        public TimePicker()
        {
            if (DateTimeFormatInfo.CurrentInfo != null)
            {
                // The culture is read as 24-hour when its short time pattern has no lowercase 'h';
                // for example "HH:mm" gives true and "h:mm tt" gives false.
                IsTwentyFourHours = !DateTimeFormatInfo.CurrentInfo.ShortTimePattern.Contains("h");
                // Called directly because setting false over the default false raises no change
                // callback, and MaxHours would otherwise stay unset for 12-hour cultures.
                OnIsTwentyFourHoursChanged();

                // Falls back to "AM"/"PM" when the culture gives a blank designator, so the
                // designator loops below always add letters.
                AMDesignator = string.IsNullOrWhiteSpace(DateTimeFormatInfo.CurrentInfo.AMDesignator) ? "AM" : DateTimeFormatInfo.CurrentInfo.AMDesignator;
                PMDesignator = string.IsNullOrWhiteSpace(DateTimeFormatInfo.CurrentInfo.PMDesignator) ? "PM" : DateTimeFormatInfo.CurrentInfo.PMDesignator;
            }

            _allowedChars.Add('0');
            _allowedChars.Add('1');
            _allowedChars.Add('2');
            _allowedChars.Add('3');
            _allowedChars.Add('4');
            _allowedChars.Add('5');
            _allowedChars.Add('6');
            _allowedChars.Add('7');
            _allowedChars.Add('8');
            _allowedChars.Add('9');

            // Adds the designator letters so that typing them passes the filter; this reads the
            // property after the fallback above, so "AM" counts when the culture gave a blank
            // designator.
            var designator = AMDesignator;

            for (var i = 0; i < designator.Length; i++)
            {
                var x = designator[i];
                _allowedChars.Add(x);
            }

            designator = PMDesignator;

            for (var i = 0; i < designator.Length; i++)
            {
                var x = designator[i];
                _allowedChars.Add(x);
            }

            // The culture's time separator is allowed; without culture info only ':' is added.
            if (DateTimeFormatInfo.CurrentInfo != null)
            {
                var timeSeparator = DateTimeFormatInfo.CurrentInfo.TimeSeparator;

                for (var i = 0; i < timeSeparator.Length; i++)
                {
                    var x = timeSeparator[i];
                    _allowedChars.Add(x);
                }
            }
            else
            {
                _allowedChars.Add(':');
            }
        }

        public bool IsPmDesignator
        {
            get { return (bool)GetValue(IsPmDesignatorProperty); }
            set { SetValue(IsPmDesignatorProperty, value); }
        }

        public string DisplayTime
        {
            get { return (string)GetValue(DisplayTimeProperty); }
            set { SetValue(DisplayTimeProperty, value); }
        }

        public bool IsAmDesignator
        {
            get { return (bool)GetValue(IsAmDesignatorProperty); }
            set { SetValue(IsAmDesignatorProperty, value); }
        }

        public string PMDesignator
        {
            get { return (string)GetValue(PMDesignatorProperty); }
            set { SetValue(PMDesignatorProperty, value); }
        }

        public string AMDesignator
        {
            get { return (string)GetValue(AMDesignatorProperty); }
            set { SetValue(AMDesignatorProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public bool IsTwentyFourHours
        {
            get { return (bool)GetValue(IsTwentyFourHoursProperty); }
            set { SetValue(IsTwentyFourHoursProperty, value); }
        }

        public int MaxHours
        {
            get { return (int)GetValue(MaxHoursProperty); }
            set { SetValue(MaxHoursProperty, value); }
        }

        public int? Minute
        {
            get { return (int?)GetValue(MinuteProperty); }
            set { SetValue(MinuteProperty, value); }
        }

        public int? Hour
        {
            get { return (int?)GetValue(HourProperty); }
            set { SetValue(HourProperty, value); }
        }

        public TimeSpan? Time
        {
            get { return (TimeSpan?)GetValue(TimeProperty); }
            set { SetValue(TimeProperty, value); }
        }

        public bool CanLoopTime
        {
            get { return (bool)GetValue(CanLoopTimeProperty); }
            set { SetValue(CanLoopTimeProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // A missing template part is replaced with a detached text box, so the preview handler
            // still has a non-null box to read.
            _textBox = GetTemplateChild("PART_TextBox") as TextBox ?? new TextBox();
        }

        /// <summary>
        /// Splits Time into parts. In 12-hour mode, 00:45 gives IsAmDesignator true, Hour 12 (0 %
        /// 12 is 0) and Minute 45, and 13:05 gives PM with Hour 1. In 24-hour mode the AM/PM flags
        /// are left as they are.
        /// </summary>
        protected virtual void OnTimePropertyChanged()
        {
            if (_isInternalChange) return;

            _isInternalChange = true;

            try
            {
                if (Time.HasValue)
                {
                    if (IsTwentyFourHours)
                    {
                        Hour = Time.Value.Hours;
                    }
                    else
                    {
                        IsAmDesignator = Time.Value.Hours < 12;
                        IsPmDesignator = !IsAmDesignator;
                        Hour = Time.Value.Hours % 12 == 0 ? 12 : Time.Value.Hours % 12;
                    }
                    Minute = Time.Value.Minutes;
                    // Runs while the guard is set, so the DisplayTime callback does not parse the
                    // text it just received.
                    BuildDisplayTime();
                }
                else
                {
                    // DisplayTime is cleared together with Time, Hour and Minute.
                    Hour = null;
                    Minute = null;
                    DisplayTime = null;
                }
            }
            finally
            {
                _isInternalChange = false;
            }
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);

            // If the last text failed to parse, Time kept its previous value, so this rewrites the
            // parts and DisplayTime from that value; when Time is null they are all cleared.
            OnTimePropertyChanged();
        }


        static TimePicker()
        {
            // Time gets a coercion step that clamps it, in addition to its change callback.
            TimeProperty = DependencyProperty.Register("Time", typeof(TimeSpan?), typeof(TimePicker), new PropertyMetadata(default(TimeSpan?), HandleTimePropertyChanged, CoerceTimeProperty));
            DisplayTimeProperty =
                DependencyProperty.Register("DisplayTime", typeof(string), typeof(TimePicker), new PropertyMetadata(default(string), HandleDisplayTimeChanged));
            HourProperty = DependencyProperty.Register("Hour", typeof(int?), typeof(TimePicker), new PropertyMetadata(default(int?), HandleHourChanged));
            MinuteProperty = DependencyProperty.Register("Minute", typeof(int?), typeof(TimePicker), new PropertyMetadata(default(int?), HandleMinuteChanged));
            MaxHoursProperty = DependencyProperty.Register("MaxHours", typeof(int), typeof(TimePicker), new PropertyMetadata(12));
            IsTwentyFourHoursProperty = DependencyProperty.Register("IsTwentyFourHours", typeof(bool), typeof(TimePicker), new PropertyMetadata(default(bool), HandleIsTwentyFourHoursChanged));
            // Defaults to true, so a 12-hour picker starts in AM.
            IsAmDesignatorProperty = DependencyProperty.Register("IsAmDesignator", typeof(bool), typeof(TimePicker), new PropertyMetadata(true, HandleIsAmDesignatorChanged));
            IsPmDesignatorProperty = DependencyProperty.Register("IsPmDesignator", typeof(bool), typeof(TimePicker), new PropertyMetadata(false));
            AMDesignatorProperty = DependencyProperty.Register("AMDesignator", typeof(string), typeof(TimePicker), new PropertyMetadata(DateTimeFormatInfo.CurrentInfo.AMDesignator));
            PMDesignatorProperty = DependencyProperty.Register("PMDesignator", typeof(string), typeof(TimePicker), new PropertyMetadata(DateTimeFormatInfo.CurrentInfo.PMDesignator));


            // A class handler lets the control see PreviewTextInput as it tunnels down to its
            // inner text box, before any text is inserted, and reject characters there.
            EventManager.RegisterClassHandler(typeof(TimePicker), TextBoxBase.PreviewTextInputEvent, new TextCompositionEventHandler(HandleTextBoxPreviewTextInput));
        }

        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            return new TimePickerAutomationPeer(this);
        }

        /// <summary>
        /// Ignored in 24-hour mode. Otherwise the same Hour and Minute are read again under the new
        /// designator; for example, Hour 3 and Minute 15 switched to PM give 15:15.
        /// </summary>
        private void OnIsAmDesignatorChanged()
        {
            if (IsTwentyFourHours)
                return;

            if (_isInternalChange) return;
            try
            {
                _isInternalChange = true;

                MaxHours = 12;

                BuildTimeSpanFromHourMinute();
            }
            finally
            {
                _isInternalChange = false;
            }
        }

        /// <summary>
        /// SetCurrentValue changes MaxHours without removing a binding on it. The rebuild after it
        /// reads Hour as it stands in the new mode, so 3 PM becomes 03:00 when switching to
        /// 24-hour.
        /// </summary>
        private void OnIsTwentyFourHoursChanged()
        {
            if (_isInternalChange) return;

            try
            {
                _isInternalChange = true;

                if (IsTwentyFourHours == true)
                {
                    SetCurrentValue(MaxHoursProperty, 24);
                }
                else
                {
                    SetCurrentValue(MaxHoursProperty, 12);
                }

                BuildTimeSpanFromHourMinute();
            }
            finally
            {
                _isInternalChange = false;
            }
        }

        private void OnHourChanged()
        {
            if (_isInternalChange) return;
            try
            {
                _isInternalChange = true;

                // A lone hour gets minute 0 so that a Time can be built; this write does not run
                // OnMinuteChanged because the guard is set.
                if (Hour.HasValue && !Minute.HasValue)
                {
                    Minute = 0;
                }

                BuildTimeSpanFromHourMinute();
            }
            finally
            {
                _isInternalChange = false;
            }
        }

        private void OnMinuteChanged()
        {
            if (_isInternalChange) return;

            try
            {
                _isInternalChange = true;

                // A lone minute gets hour 0. In 12-hour mode that gives 00:MM under AM (0 is not
                // 12) and 12:MM under PM (0 + 12).
                if (!Hour.HasValue && Minute.HasValue)
                {
                    Hour = 0;
                }

                BuildTimeSpanFromHourMinute();
            }
            finally
            {
                _isInternalChange = false;
            }
        }

        /// <summary>
        /// Reads typed text back into Time and its parts. Blank text clears them, and text that
        /// fails to parse leaves everything as it was. DisplayTime itself is not reformatted here;
        /// the normal form comes later from OnTimePropertyChanged, for example on focus loss.
        /// </summary>
        private void OnDisplayTimeChanged()
        {
            if (_isInternalChange) return;

            try
            {
                _isInternalChange = true;

                if (string.IsNullOrWhiteSpace(DisplayTime))
                {
                    Time = null;
                    Hour = null;
                    Minute = null;
                    return;
                }

                // TryParse uses the current culture and may accept a date; only the time of day is
                // kept.
                var result = DateTime.TryParse(DisplayTime, out var parsedResult);

                if (!result)
                {
                    return;
                }

                // Set first; because the guard is set, the Hour and Minute writes that follow do
                // not rebuild it.
                Time = parsedResult.TimeOfDay;

                if (IsTwentyFourHours)
                {
                    Hour = parsedResult.Hour;
                    Minute = parsedResult.Minute;

                    // Hour 12 counts as PM here, as in the 12-hour branch below (Hour < 12).
                    IsAmDesignator = parsedResult.Hour < 12;
                    IsPmDesignator = !IsAmDesignator;
                }
                else
                {
                    IsAmDesignator = parsedResult.Hour < 12;
                    IsPmDesignator = !IsAmDesignator;

                    // 00:20 maps to Hour 12 AM. 12:20 fails the >= 13 test and stays Hour 12 with
                    // PM. 19:05 maps to Hour 7 PM.
                    if (IsAmDesignator && parsedResult.Hour == 0)
                    {
                        Hour = 12;
                    }
                    else
                    {
                        Hour = parsedResult.Hour >= 13 ? parsedResult.Hour - 12 : parsedResult.Hour;
                    }

                    Minute = parsedResult.Minute;
                }
            }
            finally
            {
                _isInternalChange = false;
            }
        }

        private void OnTextBoxPreviewTextInput(TextCompositionEventArgs args)
        {
            // Before a template is applied, no input is screened.
            if (_textBox == null) return;

            // Builds the text as it would read with the typed characters inserted at the caret.
            var text = _textBox.Text.Insert(_textBox.SelectionStart, args.Text);

            if (DateTime.TryParse(text, out var result)) return;

            if (string.IsNullOrWhiteSpace(text)) return;

            // Text that neither parses nor is blank is rejected when any character falls outside
            // the allowed set; for example, "10:3" plus "x" fails on 'x'.
            args.Handled = !text.ToLower().All(x => _allowedChars.Any(y => Char.ToLower(y) == x));
        }

        /// <summary>
        /// Converts Hour and Minute into Time using the current mode. A missing part nulls Time and
        /// returns before BuildDisplayTime, so DisplayTime keeps its old text.
        /// </summary>
        private void BuildTimeSpanFromHourMinute()
        {
            if (Hour == null || Minute == null)
            {
                Time = null;
                return;
            }

            if (IsTwentyFourHours)
            {
                var hour = Hour.Value;
                var minute = Minute.Value;

                // TimeSpan does not reject out-of-range parts: Hour 25 becomes one day and one
                // hour, which coercion then clamps to 24:00.
                Time = new TimeSpan(hour, minute, 0);
            }
            else if (IsAmDesignator)
            {
                // 12 AM is midnight, so Hour 12 becomes 0; Hours 1 to 11 are used as they are.
                var hour = Hour.Value == 12 ? 0 : Hour.Value;

                Time = new TimeSpan(hour, Minute.Value, 0);
            }
            else
            {
                // 12 PM is noon and stays 12; Hour 7 becomes 19.
                var hour = Hour.Value == 12 ? Hour.Value : Hour.Value + 12;

                Time = new TimeSpan(hour, Minute.Value, 0);
            }

            BuildDisplayTime();
        }

        private void BuildDisplayTime()
        {
            if (Time == null)
            {
                return;
            }

            var format = IsTwentyFourHours ? "HH:mm" : "hh:mm tt";

            // Adds Time to today's date so that DateTime format strings with hh and tt can be
            // used. The designator comes from the current culture, not from AMDesignator or
            // PMDesignator; for example, 15:07 prints as "03:07 PM" where the culture's PM
            // designator is "PM".
            DisplayTime = (DateTime.Today.Add(Time.Value)).ToString(format);
        }

        /// <summary>
        /// Clamps a non-null Time to the range 0 to 24 hours and lets null through; -5 minutes
        /// becomes 00:00 and 25 hours becomes 24:00.
        /// </summary>
        private static object CoerceTimeProperty(DependencyObject d, object baseValue)
        {
            var newTime = baseValue as TimeSpan?;

            var timeLimit = TimeSpan.FromHours(24);

            if (!newTime.HasValue)
                return baseValue;

            if (newTime.Value < TimeSpan.Zero)
                return TimeSpan.Zero;

            if (newTime.Value > timeLimit)
                return timeLimit;

            return baseValue;
        }

        private static void HandleTimePropertyChanged(
                    object dependencyObject,
                    DependencyPropertyChangedEventArgs e)
        {
            // This and the static handlers below cast the owner and forward to its instance
            // method.
            if (dependencyObject is not TimePicker timePicker) return;

            timePicker.OnTimePropertyChanged();
        }

        private static void HandleIsAmDesignatorChanged(
            object d,
            DependencyPropertyChangedEventArgs e)
        {
            if (d is not TimePicker control) return;

            control.OnIsAmDesignatorChanged();
        }

        private static void HandleIsTwentyFourHoursChanged(
            object d,
            DependencyPropertyChangedEventArgs e)
        {
            if (d is not TimePicker control) return;

            control.OnIsTwentyFourHoursChanged();
        }

        private static void HandleHourChanged(
            object d,
            DependencyPropertyChangedEventArgs e)
        {
            if (d is not TimePicker control) return;

            control.OnHourChanged();
        }

        private static void HandleMinuteChanged(
            object d,
            DependencyPropertyChangedEventArgs e)
        {
            if (d is not TimePicker control) return;

            control.OnMinuteChanged();
        }

        private static void HandleDisplayTimeChanged(
            object d,
            DependencyPropertyChangedEventArgs e)
        {
            if (d is not TimePicker control) return;

            control.OnDisplayTimeChanged();
        }

        /// <summary>
        /// Input is ignored when the event arguments are not text-composition arguments or the
        /// sender is not a TimePicker.
        /// </summary>
        private static void HandleTextBoxPreviewTextInput(object sender, object args)
        {
            TimePicker timePicker = null;
            var ea = args as TextCompositionEventArgs;

            if (ea == null) return;

            timePicker = sender as TimePicker;

            if (timePicker == null) return;

            timePicker.OnTextBoxPreviewTextInput(ea);
        }
    }
}
