/*
 * Implements a rotary knob on top of WPF's Slider, keeping the numeric Value and a text
 * DisplayValue in step. When ShowPercentage is on, the text shows a 0–100 scale with DefaultValue
 * at 50, converted both ways by PotiButtonCalculationHelper; otherwise it shows Value itself,
 * formatted with DisplayStringFormat. Value changes flow out through OnValueChanged into
 * UpdateDisplayValue, and edits to the text flow back through the DisplayValue callback.
 * _changeIsInternal stops the control's own rewrites from being parsed again. Dragging the thumb
 * offsets Value from the value saved at mouse capture, a press and release on the thumb without
 * movement jumps to the clicked angle, and the reset button returns to DefaultValue.
 */
using Evvovik.Sidexis.UIControls.Common;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Evvovik.Sidexis.UIControls.Extensions;

namespace Evvovik.Sidexis.UIControls.PotiButton
{
    /// <summary>
    /// OnApplyTemplate looks up the reset button and the value box by these names, and also looks
    /// up a Thumb named PART_Thumb.
    /// </summary>
    [TemplatePart(Name = "PART_ResetButton", Type = typeof(Button))]
    [TemplatePart(Name = "PART_ValueDisplay", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_PotiButtonLabel", Type = typeof(TextBox))]
    public class PotiButton : Slider
    {
        public static readonly DependencyProperty IconBrushProperty =
            DependencyProperty.Register("IconBrush", typeof(Brush), typeof(PotiButton));

        public static readonly DependencyProperty IconHeightProperty =
            DependencyProperty.Register("IconHeight", typeof(double), typeof(PotiButton),
                new PropertyMetadata(24.0));

        public static readonly DependencyProperty IconWidthProperty =
            DependencyProperty.Register("IconWidth", typeof(double), typeof(PotiButton),
                new PropertyMetadata(24.0));

        public static readonly DependencyProperty DefaultValueProperty =
            DependencyProperty.Register("DefaultValue", typeof(double), typeof(PotiButton),
                new PropertyMetadata(0.0));

        /// <summary>
        /// DisplayValue starts as "0". On a PotiButton, CoerceDisplayValue normalizes every
        /// assigned string before HandleDisplayValueChanged sees it, so the callback receives
        /// either a parseable number or an empty string.
        /// </summary>
        public static readonly DependencyProperty DisplayValueProperty =
            DependencyProperty.Register("DisplayValue", typeof(string), typeof(PotiButton),
                new PropertyMetadata("0", HandleDisplayValueChanged, CoerceDisplayValue));

        /// <summary>
        /// F0 formats with no decimal places, so 12.6 is shown as "13".
        /// </summary>
        public static readonly DependencyProperty DisplayStringFormatProperty =
            DependencyProperty.Register("DisplayStringFormat", typeof(string), typeof(PotiButton),
                new PropertyMetadata("F0"));

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(PotiButton),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// Defaults to true, so the percentage scale is used unless it is turned off;
        /// DefaultValue's setter also reads this flag.
        /// </summary>
        public static readonly DependencyProperty ShowPercentageProperty =
            DependencyProperty.Register("ShowPercentage", typeof(bool), typeof(PotiButton),
                new PropertyMetadata(true));

        public static readonly DependencyProperty ShowStartPositionOnBottomProperty =
            DependencyProperty.Register("ShowStartPositionOnBottom", typeof(bool), typeof(PotiButton),
                new PropertyMetadata(false));
        private Button _resetButton;
        /// <summary>
        /// Value at the moment mouse capture was reported to the control; every drag delta is
        /// measured from it rather than from the current Value.
        /// </summary>
        private double _savedValue;
        private TextBox _valueDisplay;
        private Thumb _thumb;
        /// <summary>
        /// Position inside the thumb where a press on it started; null when no press is pending,
        /// and cleared on every mouse-up that finds it set.
        /// </summary>
        private Point? _clickPoint;
        /// <summary>
        /// True while the control rewrites DisplayValue itself, so OnHandleDisplayValueChange does not
        /// parse the formatted text back into Value.
        /// </summary>
        private bool _changeIsInternal;

        /// <summary>
        /// Points default style lookup at this type and registers class handlers. Clicks from
        /// template buttons, text typed into the value box and mouse presses inside the template
        /// each reach one static handler per event, which forwards to the instance.
        /// </summary>
        static PotiButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PotiButton),
                new FrameworkPropertyMetadata(typeof(PotiButton)));

            EventManager.RegisterClassHandler(typeof(PotiButton), ButtonBase.ClickEvent,
                new RoutedEventHandler(HandleButtonClicked));
            EventManager.RegisterClassHandler(typeof(PotiButton), PreviewTextInputEvent,
                new RoutedEventHandler(HandlePreviewTextInput));
            EventManager.RegisterClassHandler(typeof(PotiButton), PreviewMouseDownEvent,
                new RoutedEventHandler(HandleMouseDown));
            EventManager.RegisterClassHandler(typeof(PotiButton), PreviewMouseUpEvent,
                new RoutedEventHandler(HandleMouseUp));
        }

        public event Action DragInteractionStarted;
        public event Action DragInteractionFinished;

        /// <summary>
        ///     String value, that is displayed in PotiButton
        /// </summary>
        public string DisplayValue
        {
            get => (string)GetValue(DisplayValueProperty);
            set => SetValue(DisplayValueProperty, value);
        }

        /// <summary>
        ///     Default value of PotiButton
        /// </summary>
        public double DefaultValue
        {
            get => (double)GetValue(DefaultValueProperty);
            // Only this CLR setter applies the rule: with ShowPercentage off, any value is
            // replaced by 0.0, so ShowPercentage must be true before a nonzero default is assigned
            // here. Bindings and XAML attributes set DefaultValueProperty directly and skip this
            // check.
            set
            {
                if (ShowPercentage)
                {
                    SetValue(DefaultValueProperty, value);
                }
                else
                {
                    SetValue(DefaultValueProperty, 0.0);
                }
            }
        }

        /// <summary>
        ///     Determine if true and DefaultValue=0, then value 0 is on the bottom and maximum on the top
        ///     If false value 0 is at left side
        /// </summary>
        public bool ShowStartPositionOnBottom
        {
            get => (bool)GetValue(ShowStartPositionOnBottomProperty);
            set => SetValue(ShowStartPositionOnBottomProperty, value);
        }

        /// <summary>
        ///     Hight of Icon
        /// </summary>
        public double IconHeight
        {
            get => (double)GetValue(IconHeightProperty);
            set => SetValue(IconHeightProperty, value);
        }

        /// <summary>
        ///     Width of Icon
        /// </summary>
        public double IconWidth
        {
            get => (double)GetValue(IconWidthProperty);
            set => SetValue(IconWidthProperty, value);
        }

        /// <summary>
        ///     Format of displayed value
        /// </summary>
        public string DisplayStringFormat
        {
            get => (string)GetValue(DisplayStringFormatProperty);
            set => SetValue(DisplayStringFormatProperty, value);
        }

        /// <summary>
        ///     Text displayed on PotiButton
        /// </summary>
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }


        public bool ShowPercentage
        {
            get => (bool)GetValue(ShowPercentageProperty);
            set => SetValue(ShowPercentageProperty, value);
        }

        /// <summary>
        ///     Color of icon on PotiButton
        /// </summary>
        public Brush IconBrush
        {
            get => (Brush)GetValue(IconBrushProperty);
            set => SetValue(IconBrushProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // A missing template part is replaced by a detached new element. Later comparisons and
            // property sets then work on a non-null object that never receives input.
            _resetButton = GetTemplateChild("PART_ResetButton") as Button ?? new Button();
            _valueDisplay = GetTemplateChild("PART_ValueDisplay") as TextBox ?? new TextBox();
            _thumb = GetTemplateChild("PART_Thumb") as Thumb ?? new Thumb();

            _valueDisplay.AcceptsReturn = false;
            // The flag keeps the initial formatting from being parsed back into Value by the
            // DisplayValue callback.
            _changeIsInternal = true;
            UpdateDisplayValue();
            _changeIsInternal = false;
        }

        protected virtual void OnDragInteractionStarted()
        {
            // Hook for subclasses; raises DragInteractionStarted only when something is
            // subscribed.
            DragInteractionStarted?.Invoke();
        }

        protected virtual void OnDragInteractionFinished()
        {
            DragInteractionFinished?.Invoke();
        }

        protected override void OnThumbDragCompleted(DragCompletedEventArgs e)
        {
            base.OnThumbDragCompleted(e);
            // Raised after the base slider finishes its drag handling.
            OnDragInteractionFinished();
        }

        protected override void OnThumbDragStarted(DragStartedEventArgs e)
        {
            // Raised before the base handling runs, so listeners hear of the drag first.
            OnDragInteractionStarted();
            base.OnThumbDragStarted(e);
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            // Every Value change, whether from a drag, a click, a reset or typed text, refreshes
            // the text; the flag marks the resulting DisplayValue write as internal.
            _changeIsInternal = true;
            UpdateDisplayValue();
            _changeIsInternal = false;
        }

        protected override void OnGotMouseCapture(System.Windows.Input.MouseEventArgs e)
        {
            base.OnGotMouseCapture(e);
            // This snapshot is the baseline that OnThumbDragDelta offsets from, so a drag is
            // measured against the value at capture.
            _savedValue = Value;
        }

        protected override void OnThumbDragDelta(DragDeltaEventArgs e)
        {
            // A positive change lowers the value. Example without percentage: _savedValue 40,
            // HorizontalChange 10, SmallChange 0.5 gives 40 − 5 = 35. With percentage, Minimum 0,
            // DefaultValue 50, Maximum 100, _savedValue 75, change 10 and SmallChange 0.01: 75 −
            // 10 gives 65 percent, which maps back to Value 65.
            double newVal;
            if (ShowPercentage)
            {
                var currentDisplayedValue = PotiButtonCalculationHelper.CalculateDisplayValue(
                    Maximum,
                    DefaultValue, Minimum, _savedValue);

                newVal = PotiButtonCalculationHelper.CalculateFromDisplayValue(
                    Maximum,
                    DefaultValue, Minimum, currentDisplayedValue - ValueFromDistance(e.HorizontalChange, e.VerticalChange) * SmallChange * 100);
            }
            else
            {
                newVal = _savedValue - ValueFromDistance(e.HorizontalChange, e.VerticalChange) * SmallChange;
            }

            // An infinite result leaves Value unchanged; any other result is clamped into
            // Minimum..Maximum.
            if (!double.IsInfinity(newVal))
            {
                Value = Math.Min(Maximum, Math.Max(Minimum, newVal));
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Space)
            {
                // Marks Space as handled during tunnelling, so the slider and the template's
                // elements do not receive it as a key press.
                e.Handled = true;
            }
        }

        private static void HandlePreviewTextInput(object sender, RoutedEventArgs args)
        {
            if (sender is PotiButton potiButton)
            {
                potiButton.OnHandlePreviewTextInput(args);
            }
        }

        /// <summary>
        /// Infinities become the text of double.MinValue or double.MaxValue. Empty, unparseable and
        /// NaN text becomes an empty string. Anything else is kept as typed.
        /// </summary>
        private static object CoerceDisplayValue(DependencyObject d, object value)
        {
            if (!(d is PotiButton))
            {
                // Only reached when the owner is not a PotiButton.
                return "0";
            }

            if (string.IsNullOrEmpty(value as string) || !double.TryParse(value as string, out double parsedValue))
            {
                return string.Empty;
            }

            if (double.IsNegativeInfinity(parsedValue))
            {
                return double.MinValue.ToString();
            }

            if (double.IsPositiveInfinity(parsedValue))
            {
                return double.MaxValue.ToString();
            }

            return double.IsNaN(parsedValue) ? string.Empty : value;
        }

        private static void HandleDisplayValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is PotiButton button)
            {
                button.OnHandleDisplayValueChange(e);
            }
        }

        private static void HandleMouseDown(object sender, RoutedEventArgs e)
        {
            if (sender is PotiButton button)
            {
                button.OnHandleMouseDown(e);
            }
        }

        private static void HandleMouseUp(object sender, RoutedEventArgs e)
        {
            if (sender is PotiButton button)
            {
                button.OnHandleMouseUp(e);
            }
        }

        private static void HandleButtonClicked(object sender, RoutedEventArgs args)
        {
            if (sender is PotiButton potiButton)
            {
                potiButton.OnHandleButtonClicked(args);
            }
        }

        private double ValueFromDistance(double horizontalChange, double verticalChange)
        {
            // A vertical knob follows vertical mouse movement; any other orientation follows
            // horizontal movement.
            if (Orientation != Orientation.Vertical)
            {
                return horizontalChange;
            }

            return verticalChange;
        }

        private void OnHandlePreviewTextInput(RoutedEventArgs routedEventArgs)
        {
            // Only text typed into the template's value box is filtered; text input from any other
            // element passes untouched.
            if (!(_valueDisplay == routedEventArgs.OriginalSource as TextBox) || _valueDisplay == null)
            {
                return;
            }

            var eventArgs = routedEventArgs as TextCompositionEventArgs;
            if (eventArgs == null)
            {
                return;
            }

            var text = eventArgs.Text;
            // Enter moves keyboard focus to the control itself; the keystroke is still checked
            // below like any other.
            if (text == "\r")
            {
                Focus();
            }


            // Rebuilds the text as it would read after this keystroke, with the selection replaced
            // by the typed characters. Example: "125" with "2" selected and "4" typed gives "145".
            var totalText = _valueDisplay.Text;
            totalText = totalText.Remove(_valueDisplay.SelectionStart, _valueDisplay.SelectionLength);
            totalText = totalText.Insert(_valueDisplay.SelectionStart, text);

            // A lone minus is let through so a negative number can be started, even though it does
            // not parse yet.
            if (totalText.Equals("-"))
            {
                return;
            }

            // NumberStyles.Number accepts a sign, a decimal point and group separators of the
            // current culture. An inner space is rejected separately. Marking the event handled
            // drops the keystroke, so "12a" never reaches the box.
            if (!double.TryParse(totalText, NumberStyles.Number, CultureInfo.CurrentCulture, out _) ||
                totalText.Trim().Contains(" "))
            {
                routedEventArgs.Handled = true;
            }
        }

        private void OnHandleButtonClicked(RoutedEventArgs args)
        {
            // Other buttons in the template raise the same bubbling Click and are ignored here.
            if (!(args.OriginalSource as Button == _resetButton))
            {
                return;
            }

            // A non-finite DefaultValue leaves Value unchanged; otherwise Value is set to
            // DefaultValue clamped into range, and focus returns to the control.
            if (double.IsInfinity(DefaultValue) || double.IsNaN(DefaultValue))
            {
                return;
            }

            Value = Math.Min(Maximum, Math.Max(Minimum, DefaultValue));
            Focus();
        }

        private void OnHandleMouseDown(RoutedEventArgs args)
        {
            if (!(args.OriginalSource is FrameworkElement original))
            {
                return;
            }

            // Presses are recorded only when the Thumb found by FindParent for the pressed element
            // is this control's own thumb; presses on any other thumb or outside one are ignored.
            var parentThumb = original.FindParent<Thumb>();

            if (parentThumb == null)
            {
                return;
            }

            if (parentThumb != _thumb)
            {
                return;
            }

            // Stored in the thumb's coordinates so SetPotiValue can measure it against the thumb's
            // centre.
            _clickPoint = Mouse.GetPosition(_thumb);
        }

        private void OnHandleMouseUp(RoutedEventArgs args)
        {
            if (_clickPoint == null)
            {
                return;
            }

            // A release on any element other than the thumb itself cancels the pending click.
            if (args.OriginalSource != _thumb)
            {
                _clickPoint = null;
                return;
            }

            var tempClickPoint = Mouse.GetPosition(_thumb);
            // Moving 1 unit or more on either axis between press and release counts as a drag and
            // is left to the drag handlers. Example: a press at (10, 10) and a release at (10.5,
            // 10.9) still counts as a click.
            if (Math.Abs(_clickPoint.Value.X - tempClickPoint.X) >= 1d ||
                Math.Abs(_clickPoint.Value.Y - tempClickPoint.Y) >= 1d)
            {
                _clickPoint = null;
                return;
            }

            // Uses the press position, not the release position, to choose the new value.
            SetPotiValue(_clickPoint.Value, _thumb);
            _clickPoint = null;
        }

        private void OnHandleDisplayValueChange(DependencyPropertyChangedEventArgs args)
        {
            if (_changeIsInternal)
            {
                return;
            }

            double newValue;
            double currentValue;
            // Empty or unparseable text, which coercion has already turned into an empty string,
            // falls back to the previous text, and to 0 if that does not parse either.
            if (string.IsNullOrEmpty(DisplayValue) || !double.TryParse(DisplayValue, out var dv1))
            {
                if (!double.TryParse(args.OldValue as string, out var dv2))
                {
                    currentValue = 0.0d;
                }
                else
                {
                    currentValue = dv2;
                }
            }
            else
            {
                currentValue = dv1;
            }

            // In percentage mode the typed number is a position on the 0–100 scale, so it is
            // mapped back to a Value first.
            if (ShowPercentage)
            {
                newValue = PotiButtonCalculationHelper.CalculateFromDisplayValue(
                    Maximum,
                    DefaultValue,
                    Minimum,
                    currentValue);
            }
            else
            {
                newValue = currentValue;
            }

            // If the text already maps to the current Value, only the text is reformatted, e.g.
            // "50.0" with format F0 becomes "50". That write re-enters this method, parses to the
            // same Value and stops once the text stops changing.
            if (newValue.AlmostEqual(Value))
            {
                UpdateDisplayValue();
                return;
            }

            // Setting Value triggers OnValueChanged, which rewrites the text. The call after it
            // covers clamping that leaves Value unchanged: with Value already at Maximum 100,
            // typing 150 raises no change, and "100" is restored.
            Value = Math.Min(Maximum, Math.Max(Minimum, newValue));
            UpdateDisplayValue();
        }

        /// <summary>
        /// Turns the click position into a clockwise angle in degrees, measured from the top of the
        /// element: top 0, right 90, bottom 180, left 270, approaching 360 just left of the top.
        /// </summary>
        private void SetPotiValue(Point myClickPoint, FrameworkElement element)
        {
            if (element == null)
            {
                return;
            }

            var newDirectionVector =
                new Vector(myClickPoint.X - element.ActualWidth / 2, myClickPoint.Y - element.ActualHeight / 2);

            newDirectionVector.Normalize();

            // A point exactly level with the centre on the left side matches no branch and keeps
            // angle 0.
            var angle = 0.0;

            if (myClickPoint.X >= element.ActualWidth / 2 && myClickPoint.Y <= element.ActualHeight / 2)
            {
                // Quadrant 4
                angle = Math.Acos(newDirectionVector.X) - Math.PI / 2.0;
                // Example: a click straight right of centre gives the unit vector (1, 0), so Acos
                // gives 0 and the angle becomes 90; straight up gives 0.
                angle = -1 * angle * 180 / Math.PI;
            }
            else if (myClickPoint.X >= element.ActualWidth / 2 && myClickPoint.Y > element.ActualHeight / 2)
            {
                // Quadrant 1
                angle = Math.Acos(newDirectionVector.X);
                // Straight down, vector (0, 1), gives 90 + 90 = 180.
                angle = 90 + angle * 180 / Math.PI;
            }
            else if (myClickPoint.X < element.ActualWidth / 2 && myClickPoint.Y > element.ActualHeight / 2)
            {
                //Quadrant 2 (negativ x)
                angle = Math.Acos(newDirectionVector.X);
                // Straight left, vector (−1, 0), gives 90 + 180 = 270.
                angle = 90 + angle * 180 / Math.PI;
            }
            else if (myClickPoint.X < element.ActualWidth / 2 && myClickPoint.Y < element.ActualHeight / 2)
            {
                //Quadrant 3 (negativ x und y)
                angle = Math.Acos(newDirectionVector.X) - Math.PI / 2.0;
                // Straight left gives 360 − 90 = 270; points just left of the top approach 360.
                angle = 360 - angle * 180 / Math.PI;
            }

            // diff equals 2 × DefaultValue − Maximum, so the test holds when DefaultValue is
            // within 0.0005 of Maximum, and the click then changes nothing. Example: Maximum 100
            // and DefaultValue 100 give diff 100, and the method returns.
            var diff = DefaultValue - (Maximum - DefaultValue);
            if (Math.Abs(Maximum - diff) < 0.001)
            {
                return;
            }

            // Turns the dial by half a turn, so the bottom maps to 360 and the top to 180. Example
            // with Minimum 0, DefaultValue 50, Maximum 100: a click to the right gives 90, which
            // CalculateValue turns into 25; with this flag it becomes 270, which gives 75.
            if (ShowStartPositionOnBottom)
            {
                if (angle > 180)
                {
                    angle -= 180;
                }
                else
                {
                    angle += 180;
                }
            }

            Value = PotiButtonCalculationHelper.CalculateValue(Maximum, DefaultValue, Minimum, angle);
        }

        private void UpdateDisplayValue()
        {
            // With an empty range the text is first set to zero in the current format; processing
            // then continues, and the formatted value below replaces it if it differs.
            if (Math.Abs(Maximum - Minimum) < 1e-06)
            {
                DisplayValue = 0.0.ToString(DisplayStringFormat);
            }

            double potiValue;

            // Example: Minimum 0, DefaultValue 50, Maximum 100 and Value 25 give 25 percent, shown
            // as "25" with F0.
            if (ShowPercentage)
            {
                potiValue = PotiButtonCalculationHelper.CalculateDisplayValue(
                    Maximum,
                    DefaultValue, Minimum, Value);
            }
            else
            {
                potiValue = Value;
            }

            // ToString uses the current culture. An unchanged text is not written again, so no
            // DisplayValue change notification is raised.
            if (DisplayValue.Equals(potiValue.ToString(DisplayStringFormat)))
            {
                return;
            }

            DisplayValue = potiValue.ToString(DisplayStringFormat);
        }
    }
}
