/*
 * Turns a WPF Slider into a rotary knob whose value can be dragged, set by clicking a point on the
 * thumb, reset to a default, or typed into a text box. Value and the string property DisplayValue
 * mirror each other: value changes reformat the text, and edited text is parsed back into Value.
 * When ShowPercentage is true, both directions convert through PotiButtonCalculationHelper using
 * Maximum, DefaultValue and Minimum. Class-level handlers for mouse, click and text-input events
 * forward to instance methods that filter by the template parts found in OnApplyTemplate. The
 * _changeIsInternal flag marks text updates made by the control itself, so they are not parsed
 * back into Value.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using VelnoLin.Fundamentals.UI.Controls.Common;
using VelnoLin.Fundamentals.UI.Controls.Extensions;
using Point = System.Windows.Point;

namespace VelnoLin.Fundamentals.UI.Controls.PotiButton
{
    /// <summary>
    /// Lets select out of a given value range via a poti like approach.
    /// </summary>
    [TemplatePart(Name = "PART_PotiButtonLabel", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_ValueDisplay", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_ResetButton", Type = typeof(Button))]
    public class PotiButton : Slider
    {
        public static readonly DependencyProperty IconBrushProperty = DependencyProperty.Register("IconBrush",
            typeof(Brush), typeof(PotiButton), new PropertyMetadata(default(Brush)));

        public static readonly DependencyProperty IconHeightProperty = DependencyProperty.Register("IconHeight",
            typeof(double), typeof(PotiButton), new PropertyMetadata(24D));

        public static readonly DependencyProperty IconWidthProperty = DependencyProperty.Register("IconWidth",
            typeof(double), typeof(PotiButton), new PropertyMetadata(24D));

        public static readonly DependencyProperty DefaultValueProperty = DependencyProperty.Register("DefaultValue",
            typeof(double), typeof(PotiButton), new PropertyMetadata(0.0, HandleDefaultValueChanged));

        public static readonly DependencyProperty DisplayValueProperty = DependencyProperty.Register("DisplayValue",
            typeof(string), typeof(PotiButton),
            new PropertyMetadata("0", HandleDisplayValueChanged, CoerceDisplayValue));

        public static readonly DependencyProperty DisplayStringFormatProperty = DependencyProperty.Register(
            "DisplayStringFormat", typeof(string), typeof(PotiButton), new PropertyMetadata("F0"));

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string),
            typeof(PotiButton), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty ShowPercentageProperty = DependencyProperty.Register(
            "ShowPercentage", typeof(bool), typeof(PotiButton), new PropertyMetadata(true));

        public static readonly DependencyProperty ShowStartPositionOnBottomProperty =
            DependencyProperty.Register("ShowStartPositionOnBottom", typeof(bool), typeof(PotiButton),
                new PropertyMetadata(false));

        private Button _resetButton;
        /// <summary>
        /// Value at the moment mouse capture began; every drag delta is applied to this base and
        /// not to the current Value.
        /// </summary>
        private double _savedValue;
        private TextBox _valueDisplay;
        private Thumb _thumb;

        /// <summary>
        /// Thumb-relative position of a mouse press on the thumb; it is cleared on mouse up and is
        /// what tells a click apart from a drag.
        /// </summary>
        private Point? _clickPoint;
        /// <summary>
        /// True while the control writes DisplayValue itself, so OnHandleDisplayValueChange does
        /// not parse that text back into Value.
        /// </summary>
        private bool _changeIsInternal;

        static PotiButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PotiButton),
                new FrameworkPropertyMetadata(typeof(PotiButton)));

            // Preview events are used so the control sees presses on its thumb and text box before
            // those children handle them.
            EventManager.RegisterClassHandler(typeof(PotiButton), UIElement.PreviewMouseDownEvent,
                new RoutedEventHandler(HandleMouseDown));
            EventManager.RegisterClassHandler(typeof(PotiButton), UIElement.PreviewMouseUpEvent,
                new RoutedEventHandler(HandleMouseUp));
            // Click bubbles up from any button in the template; OnHandleButtonClicked reacts only
            // to the reset button.
            EventManager.RegisterClassHandler(typeof(PotiButton), ButtonBase.ClickEvent,
                new RoutedEventHandler(HandleButtonClicked));
            EventManager.RegisterClassHandler(typeof(PotiButton), UIElement.PreviewTextInputEvent,
                new RoutedEventHandler(HandlePreviewTextInput));
        }

        public event Action DragInteractionStarted;

        public event Action DragInteractionFinished;

        public string DisplayValue
        {
            get => (string) GetValue(DisplayValueProperty);
            set => SetValue(DisplayValueProperty, value);
        }

        public double DefaultValue
        {
            get => (double) GetValue(DefaultValueProperty);
            // Only the property wrapper applies this rule: with ShowPercentage off, any value
            // assigned here is stored as 0.
            set
            {
                if (ShowPercentage)
                {
                    SetValue(DefaultValueProperty, value);
                    return;
                }

                SetValue(DefaultValueProperty, 0.0);
            }
        }

        public bool ShowStartPositionOnBottom
        {
            get => (bool) GetValue(ShowStartPositionOnBottomProperty);
            set => SetValue(ShowStartPositionOnBottomProperty, value);
        }

        public double IconHeight
        {
            get { return (double) GetValue(IconHeightProperty); }
            set { SetValue(IconHeightProperty, value); }
        }

        public double IconWidth
        {
            get => (double) GetValue(IconWidthProperty);
            set => SetValue(IconWidthProperty, value);
        }

        public string DisplayStringFormat
        {
            get { return (string) GetValue(DisplayStringFormatProperty); }
            set { SetValue(DisplayStringFormatProperty, value); }
        }

        public string Text
        {
            get => (string) GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public bool ShowPercentage
        {
            get => (bool) GetValue(ShowPercentageProperty);
            set => SetValue(ShowPercentageProperty, value);
        }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Each part falls back to a detached new control, so the fields are not null after the
            // template is applied, even when a part is missing.
            _resetButton = GetTemplateChild("PART_ResetButton") as Button ?? new Button();
            _valueDisplay = GetTemplateChild("PART_ValueDisplay") as TextBox ?? new TextBox();
            _thumb = GetTemplateChild("PART_Thumb") as Thumb ?? new Thumb();

            _valueDisplay.AcceptsReturn = false;

            // The flag is set around the update so the initial text does not feed back into Value
            // through the change callback.
            _changeIsInternal = true;
            UpdateDisplayValue();
            _changeIsInternal = false;
        }

        public Brush IconBrush
        {
            get => (Brush) GetValue(IconBrushProperty);
            set => SetValue(IconBrushProperty, value);
        }

        protected virtual void OnDragInteractionStarted()
        {
            DragInteractionStarted?.Invoke();
        }

        protected virtual void OnDragInteractionFinished()
        {
            DragInteractionFinished?.Invoke();
        }

        /// <summary>
        /// The finished event is raised after the base Slider has processed the drag, while the
        /// started event below is raised before it.
        /// </summary>
        protected override void OnThumbDragCompleted(DragCompletedEventArgs args)
        {
            base.OnThumbDragCompleted(args);

            OnDragInteractionFinished();
        }

        protected override void OnThumbDragStarted(DragStartedEventArgs args)
        {
            OnDragInteractionStarted();

            base.OnThumbDragStarted(args);
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);

            // Every value change, including those from dragging, clicks and resets, reformats
            // DisplayValue under the internal flag.
            _changeIsInternal = true;

            UpdateDisplayValue();

            _changeIsInternal = false;
        }

        protected override void OnGotMouseCapture(MouseEventArgs args)
        {
            base.OnGotMouseCapture(args);

            // Capture taken inside the control when a drag begins records the base value that
            // OnThumbDragDelta offsets.
            _savedValue = Value;
        }

        protected override void OnThumbDragDelta(DragDeltaEventArgs args)
        {
            double value;

            // In raw mode the offset is distance times SmallChange: saved 50, vertical change 20,
            // SmallChange 0.1 gives 50 - 2 = 48, so dragging down or right lowers the value.
            if (!ShowPercentage)
            {
                value = _savedValue - ValueFromDistance(args.HorizontalChange, args.VerticalChange) * SmallChange;
            }
            else
            {
                // In percentage mode the saved value is first converted to display units, the
                // offset is scaled by an extra 100, and the result is converted back.
                var savedDisplayValue =
                    PotiButtonCalculationHelper.CalculateDisplayValue(Maximum, DefaultValue, Minimum, _savedValue);

                value = PotiButtonCalculationHelper.CalculateFromDisplayValue(Maximum, DefaultValue, Minimum,
                    savedDisplayValue - ValueFromDistance(args.HorizontalChange, args.VerticalChange) * SmallChange * 100);
            }

            // An infinite result is ignored so the value keeps its last setting; any other result
            // is clamped into Minimum to Maximum.
            if (double.IsInfinity(value))
                return;

            Value = Math.Min(Maximum, Math.Max(Minimum, value));
        }

        protected override void OnPreviewKeyDown(KeyEventArgs args)
        {
            base.OnPreviewKeyDown(args);

            // Space is marked handled during preview, so it takes no effect inside the control.
            if (args.Key == Key.Space)
                args.Handled = true;
        }

        private static void HandlePreviewTextInput(object sender, object args)
        {
            if (sender is PotiButton potiControl)
            {
                potiControl.OnHandlePreviewTextInput((RoutedEventArgs) args);
            }
        }

        private static object CoerceDisplayValue(object dependencyObject, object value)
        {
            if (dependencyObject is PotiButton _)
            {
                // Empty, unparsable and NaN text all coerce to an empty string, and infinities
                // become the string of double.MaxValue or double.MinValue.
                if (string.IsNullOrEmpty(value as string))
                {
                    return string.Empty;
                }

                if (!double.TryParse(value as string, out var okValue))
                    return string.Empty;

                if (double.IsPositiveInfinity(okValue))
                {
                    okValue = double.MaxValue;
                    return okValue.ToString(CultureInfo.CurrentCulture);
                }

                if (double.IsNegativeInfinity(okValue))
                {
                    okValue = double.MinValue;
                    return okValue.ToString(CultureInfo.CurrentCulture);
                }

                if (double.IsNaN(okValue))
                {
                    return string.Empty;
                }

                return value;
            }

            return "0";
        }

        private static void HandleDefaultValueChanged(object d, DependencyPropertyChangedEventArgs e)
        {
            var me = d as PotiButton;
            me?.OnDefaultValueChanged();
        }

        private void OnDefaultValueChanged()
        {
            _changeIsInternal = true;

            UpdateDisplayValue();

            _changeIsInternal = false;
        }

        private static void HandleDisplayValueChanged(object dependencyObject,
            DependencyPropertyChangedEventArgs args)
        {
            if (dependencyObject is PotiButton me)
            {
                me.OnHandleDisplayValueChange(args);
            }
        }

        private static void HandleMouseDown(object sender, object args)
        {
            if (sender is PotiButton potiControl)
            {
                potiControl.OnHandleMouseDown((RoutedEventArgs) args);
            }
        }

        private static void HandleMouseUp(object sender, object args)
        {
            if (sender is PotiButton potiControl)
            {
                potiControl.OnHandleMouseUp((RoutedEventArgs) args);
            }
        }

        private static void HandleButtonClicked(object sender, object args)
        {
            if (sender is PotiButton me)
            {
                me.OnHandleButtonClicked((RoutedEventArgs) args);
            }
        }

        private double ValueFromDistance(double horizontalChange, double verticalChange)
        {
            if (Orientation == Orientation.Vertical)
                return verticalChange;

            return horizontalChange;
        }

        protected virtual void OnHandlePreviewTextInput(RoutedEventArgs routedEventArgs)
        {
            // Only typing into the value text box is filtered; text input from any other source
            // passes through untouched.
            if (!(_valueDisplay == routedEventArgs.OriginalSource as TextBox))
                return;

            if (_valueDisplay == null)
                return;

            var textArgs = routedEventArgs as TextCompositionEventArgs;

            if (textArgs == null)
                return;

            var inputText = textArgs.Text;

            // Return moves focus to the control itself, out of the text box; the character is
            // still checked below like any other input.
            if (inputText == "\r")
                Focus();

            // The text that would result from the keystroke is rebuilt by replacing the current
            // selection: text "12" with the caret at 1 and input "5" gives "152".
            var textToParse = _valueDisplay.Text;

            // Modify the value being parsed to add the specified text
            textToParse =
                textToParse.Remove(_valueDisplay.SelectionStart, _valueDisplay.SelectionLength);

            textToParse = textToParse.Insert(_valueDisplay.SelectionStart, inputText);

            // A lone minus is let through so a negative number can be started.
            if (textToParse.Equals("-"))
                return;

            // Parse the text now, assuming it is a Double
            if (double.TryParse(textToParse, NumberStyles.Number, CultureInfo.CurrentCulture, out _))
            {
                // Text that parses but still has a space inside after trimming is blocked; text
                // that does not parse is blocked further down.
                if (!textToParse.Trim().Contains(" "))
                    return;

                routedEventArgs.Handled = true;
                return;
            }

            routedEventArgs.Handled = true;
        }

        protected virtual void OnHandleButtonClicked(RoutedEventArgs args)
        {
            // The reset sets Value to DefaultValue clamped into range, but only when DefaultValue
            // is finite; focus then returns to the control.
            if (!(args.OriginalSource as Button == _resetButton))
                return;

            if (double.IsInfinity(DefaultValue))
            {
                return;
            }

            if (double.IsNaN(DefaultValue))
            {
                return;
            }

            Value = Math.Min(Maximum, Math.Max(Minimum, DefaultValue));

            Focus();
        }

        protected virtual void OnHandleMouseDown(RoutedEventArgs args)
        {
            var origin = args.OriginalSource as FrameworkElement;

            if (origin == null)
                return;

            // A press counts only if it lands inside the template thumb; the position is stored
            // relative to that thumb.
            var thumb = VisualTreeTools.FindParent<Thumb>(origin);

            if (thumb == null)
                return;

            if (thumb != _thumb)
                return;

            _clickPoint = Mouse.GetPosition(_thumb);
        }

        protected virtual void OnHandleMouseUp(RoutedEventArgs args)
        {
            if (!_clickPoint.HasValue)
                return;

            var myClickPoint = _clickPoint.Value;

            if (args.OriginalSource == _thumb)
            {
                var myUpPoint = Mouse.GetPosition(_thumb);

                // Press and release less than one unit apart on both axes count as a click, which
                // sets the value from the click angle; anything larger is left to the drag logic.
                if (Math.Abs(myUpPoint.X - myClickPoint.X) < 1)
                {
                    if (Math.Abs(myUpPoint.Y - myClickPoint.Y) < 1)
                    {
                        SetPotiValue(_clickPoint.Value, _thumb);
                    }
                }
            }

            _clickPoint = null;
        }

        protected virtual void OnHandleDisplayValueChange(DependencyPropertyChangedEventArgs args)
        {
            if (_changeIsInternal)
                return;

            // Unparsable text falls back to the previous text, and then to 0. In percentage mode
            // the number is converted back to a value before clamping.
            if (!double.TryParse(DisplayValue, out var intValue))
            {
                if (!double.TryParse(args.OldValue as string, out intValue))
                {
                    intValue = 0.0;
                }
            }

            double newValue;

            if (ShowPercentage)
            {
                newValue = PotiButtonCalculationHelper.CalculateFromDisplayValue(Maximum, DefaultValue, Minimum,
                    intValue);
            }
            else
            {
                newValue = intValue;
            }

            // Value is written only when the parsed number really differs, which avoids a
            // reassignment that changes nothing.
            if (!FloatingPointExtensions.AlmostEqual(newValue, Value))
            {
                Value = Math.Min(Maximum, Math.Max(Minimum, newValue));
            }

            // Rewrites the text in the configured format; this runs outside the internal flag, so
            // a changed string passes through this handler again.
            UpdateDisplayValue();
        }

        private void SetPotiValue(Point myClickPoint, FrameworkElement element)
        {
            if (element == null)
                return;

            double angleToSet;

            // The click is turned into a unit vector from the element's centre. The angle is
            // measured clockwise from the top in degrees: on a 100 by 100 thumb, a click at (50,0)
            // gives 0, (100,50) gives 90, (50,100) gives 180 and (0,0) gives 315.
            var vectorMyClickPointPoint =
                new Vector(myClickPoint.X - element.ActualWidth / 2,
                    myClickPoint.Y - element.ActualHeight / 2);

            vectorMyClickPointPoint.Normalize();

            angleToSet = 0.0;

            if (myClickPoint.X >= element.ActualWidth / 2 && myClickPoint.Y <= element.ActualHeight / 2)
            {
                angleToSet = Math.Acos(vectorMyClickPointPoint.X) - Math.PI / 2.0;
                angleToSet = -1.0 * angleToSet * 180.0 / Math.PI;
            }
            else if (myClickPoint.X >= element.ActualWidth / 2 && myClickPoint.Y > element.ActualHeight / 2)
            {
                angleToSet = Math.Acos(vectorMyClickPointPoint.X);
                angleToSet = 90.0 + angleToSet * 180.0 / Math.PI;
            }
            else if (myClickPoint.X < element.ActualWidth / 2 && myClickPoint.Y > element.ActualHeight / 2)
            {
                angleToSet = Math.Acos(vectorMyClickPointPoint.X);
                angleToSet = 90.0 + angleToSet * 180.0 / Math.PI;
            }
            else if (myClickPoint.X < element.ActualWidth / 2 && myClickPoint.Y < element.ActualHeight / 2)
            {
                angleToSet = Math.Acos(vectorMyClickPointPoint.X) - Math.PI / 2.0;
                angleToSet = 360.0 - angleToSet * 180.0 / Math.PI;
            }

            // rest equals Maximum only when DefaultValue is about equal to Maximum (e.g. 100 and
            // 100); in that case the click leaves the value unchanged.
            var rest = DefaultValue - (Maximum - DefaultValue);

            if (Math.Abs(Maximum - rest) < 0.001)
            {
                return;
            }

            // With the start position at the bottom, the angle is turned by half a turn, so a
            // click at 90 degrees becomes 270.
            if (ShowStartPositionOnBottom)
            {
                if (angleToSet > 180)
                {
                    angleToSet -= 180;
                }
                else
                {
                    angleToSet += 180;
                }
            }

            Value = PotiButtonCalculationHelper.CalculateValue(Maximum, DefaultValue, Minimum, angleToSet);
        }

        private void UpdateDisplayValue()
        {
            // When Maximum and Minimum are nearly equal, zero is written in the configured format
            // first; the code below still runs and can replace it.
            if (Math.Abs(Maximum - Minimum) < 0.000001)
            {
                const double setToZero = 0.0;
                DisplayValue = setToZero.ToString(DisplayStringFormat);
            }

            double value;

            // Raw mode shows Value itself; percentage mode shows the helper's display value for
            // the current range and default.
            if (!ShowPercentage)
            {
                value = this.Value;
            }
            else
            {
                value = PotiButtonCalculationHelper.CalculateDisplayValue(Maximum, DefaultValue, Minimum, Value);
            }

            // With the default format "F0", a value of 42.6 is shown as "43"; the property is
            // assigned only when the formatted string differs from the current one.
            if (!Equals(DisplayValue, value.ToString(DisplayStringFormat)))
            {
                DisplayValue = value.ToString(DisplayStringFormat);
            }
        }
    }
}
