/*
 * Implements a knob-style range control that shows its numeric Value in two other forms: an
 * editable DisplayValue string, and a VirtualValue on a VirtualMinimum to VirtualMaximum scale
 * used by a popup slider. When ShowPercentage is true, both forms go through
 * PotiButtonCalculationHelper and the virtual range is 0 to 100; otherwise they equal Value, and
 * the range copies Minimum and Maximum. UpdateDisplayValue pushes Value outward, and the
 * DisplayValue and VirtualValue change callbacks push edits back into Value. The _changeIsInternal
 * flag stops that outward push from being read back as a user edit. Hovering opens the popup after
 * a timer delay, the mouse wheel nudges the popup slider, and the reset button returns Value to
 * DefaultValue.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using VelnoLin.Fundamentals.UI.Controls.Extensions;

namespace VelnoLin.Fundamentals.UI.Controls.PotiButton;

[TemplatePart(Name = "PART_ResetButton", Type = typeof(Button))]
[TemplatePart(Name = "PART_PopupSlider", Type = typeof(Popup))]
[TemplatePart(Name = "PART_SliderPopup", Type = typeof(Popup))]
public class PotiSlider : RangeBase
{
    #region DependencyProperties

    public static readonly DependencyProperty IconBrushProperty =
        DependencyProperty.Register("IconBrush",
            typeof(Brush),
            typeof(PotiSlider),
            new PropertyMetadata(null));

    public static readonly DependencyProperty IconHeightProperty =
        DependencyProperty.Register("IconHeight",
            typeof(double),
            typeof(PotiSlider),
            new PropertyMetadata(24.0));

    public static readonly DependencyProperty IconWidthProperty =
        DependencyProperty.Register("IconWidth",
            typeof(double),
            typeof(PotiSlider),
            new PropertyMetadata(24.0));

    /// <summary>
    /// Holds the formatted text of the current value. Every assignment first passes
    /// CoerceDisplayValue, then reaches OnHandleDisplayValueChange, which parses it back into Value
    /// unless the change was raised internally.
    /// </summary>
    public static readonly DependencyProperty DisplayValueProperty =
        DependencyProperty.Register("DisplayValue",
            typeof(string),
            typeof(PotiSlider),
            new PropertyMetadata("0", HandleDisplayValueChanged, CoerceDisplayValue));

    /// <summary>
    /// Switching this flag only moves the virtual range between 0..100 and Minimum..Maximum. The
    /// display text is refreshed on the next Value or DefaultValue change.
    /// </summary>
    public static readonly DependencyProperty ShowPercentageProperty =
        DependencyProperty.Register("ShowPercentage",
            typeof(bool),
            typeof(PotiSlider),
            new PropertyMetadata(true, HandleShowPercentageChanged));

    public static readonly DependencyProperty DisplayStringFormatProperty =
        DependencyProperty.Register("DisplayStringFormat",
            typeof(string),
            typeof(PotiSlider),
            new PropertyMetadata("F0"));

    public static readonly DependencyProperty TextProperty =
        DependencyProperty.Register("Text",
            typeof(string),
            typeof(PotiSlider),
            new PropertyMetadata(string.Empty));

    /// <summary>
    /// A change here refreshes the display because, in percentage mode, the shown number also
    /// depends on DefaultValue.
    /// </summary>
    public static readonly DependencyProperty DefaultValueProperty =
        DependencyProperty.Register("DefaultValue",
            typeof(double),
            typeof(PotiSlider),
            new PropertyMetadata(0.0, HandleDefaultValueChanged));

    /// <summary>
    /// Kept in step with Value by OnValueChanged and UpdateDisplayValue. It is read-only from
    /// outside because its CLR setter is private.
    /// </summary>
    public static readonly DependencyProperty IsDefaultValueProperty =
        DependencyProperty.Register("IsDefaultValue",
            typeof(bool),
            typeof(PotiSlider),
            new PropertyMetadata(true));

    public static readonly DependencyProperty IsSliderPopupOpenProperty =
        DependencyProperty.Register("IsSliderPopupOpen",
            typeof(bool),
            typeof(PotiSlider),
            new PropertyMetadata(false));

    /// <summary>
    /// Each change of this flag starts or cancels the delayed popup open/close timer in
    /// HandleMouseOverChange.
    /// </summary>
    public static readonly DependencyProperty IsMouseOverInternalProperty =
        DependencyProperty.Register("IsMouseOverInternal",
            typeof(bool),
            typeof(PotiSlider),
            new PropertyMetadata(false, OnHandleMouseOverChange));

    public static readonly DependencyProperty VirtualMinimumProperty =
        DependencyProperty.Register("VirtualMinimum",
            typeof(double),
            typeof(PotiSlider),
            new PropertyMetadata(0.0));

    public static readonly DependencyProperty VirtualMaximumProperty =
        DependencyProperty.Register("VirtualMaximum",
            typeof(double),
            typeof(PotiSlider),
            new PropertyMetadata(100.0));

    /// <summary>
    /// Setting this from outside, for example from a slider bound to it, converts the number back
    /// into Value through OnVirtualValueChanged.
    /// </summary>
    public static readonly DependencyProperty VirtualValueProperty = DependencyProperty.Register("VirtualValue",
        typeof(double),
        typeof(PotiSlider),
        new PropertyMetadata(0.0, HandleVirtualValueChanged));

    public static readonly DependencyProperty DelayUpdateProperty =
        DependencyProperty.Register("DelayUpdate",
            typeof(bool),
            typeof(PotiSlider),
            new PropertyMetadata(false));

    public static readonly DependencyProperty ResetButtonTooltipProperty =
        DependencyProperty.Register(
            "ResetButtonTooltip",
            typeof(string),
            typeof(PotiSlider),
            new PropertyMetadata(null));

    #endregion

    /// <summary>
    /// True while the control itself writes DisplayValue or VirtualValue. The change callbacks
    /// return early while it is set, so a refresh does not move Value again.
    /// </summary>
    private bool _changeIsInternal;
    /// <summary>
    /// Never null after OnApplyTemplate, because a detached Popup is used when the template has no
    /// matching part.
    /// </summary>
    private Popup _popup;
    private Button _resetButton;
    /// <summary>
    /// Only set while the popup is open. HandlePopupOpened assigns it, and HandlePopupClosed clears
    /// it; the mouse wheel handler relies on this.
    /// </summary>
    private Slider _slider;
    /// <summary>
    /// Non-null only while a hover delay is pending. Both the timer tick and a second hover change
    /// discard it.
    /// </summary>
    private DispatcherTimer _timer;

    static PotiSlider()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(PotiSlider),
            new FrameworkPropertyMetadata(typeof(PotiSlider)));
        // Class handlers see these events for every instance, including Click events bubbling up
        // from any button inside the template. The handlers therefore filter by sender and by
        // source.
        EventManager.RegisterClassHandler(typeof(PotiSlider), Mouse.PreviewMouseWheelEvent,
            new MouseWheelEventHandler(HandleMouseWheel));
        EventManager.RegisterClassHandler(typeof(PotiSlider), Button.ClickEvent,
            new RoutedEventHandler(HandleResetButtonClicked));
    }


    public event Action DragInteractionStarted;
    public event Action DragInteractionFinished;

    public string ResetButtonTooltip
    {
        get => (string)GetValue(ResetButtonTooltipProperty);
        set => SetValue(ResetButtonTooltipProperty, value);
    }

    public bool DelayUpdate
    {
        get => (bool)GetValue(DelayUpdateProperty);
        set => SetValue(DelayUpdateProperty, value);
    }

    public double VirtualValue
    {
        get => (double)GetValue(VirtualValueProperty);
        set => SetValue(VirtualValueProperty, value);
    }

    public double VirtualMaximum
    {
        get => (double)GetValue(VirtualMaximumProperty);
        set => SetValue(VirtualMaximumProperty, value);
    }

    public double VirtualMinimum
    {
        get => (double)GetValue(VirtualMinimumProperty);
        set => SetValue(VirtualMinimumProperty, value);
    }

    public bool IsMouseOverInternal
    {
        get => (bool)GetValue(IsMouseOverInternalProperty);
        set => SetValue(IsMouseOverInternalProperty, value);
    }

    public bool IsSliderPopupOpen
    {
        get => (bool)GetValue(IsSliderPopupOpenProperty);
        set => SetValue(IsSliderPopupOpenProperty, value);
    }

    public bool IsDefaultValue
    {
        get => (bool)GetValue(IsDefaultValueProperty);
        private set => SetValue(IsDefaultValueProperty, value);
    }

    public string DisplayValue
    {
        get => (string)GetValue(DisplayValueProperty);
        set => SetValue(DisplayValueProperty, value);
    }

    public double IconHeight
    {
        get => (double)GetValue(IconHeightProperty);
        set => SetValue(IconHeightProperty, value);
    }

    public double IconWidth
    {
        get => (double)GetValue(IconWidthProperty);
        set => SetValue(IconWidthProperty, value);
    }

    public string DisplayStringFormat
    {
        get => (string)GetValue(DisplayStringFormatProperty);
        set => SetValue(DisplayStringFormatProperty, value);
    }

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

    public Brush IconBrush
    {
        get => (Brush)GetValue(IconBrushProperty);
        set => SetValue(IconBrushProperty, value);
    }

    public double DefaultValue
    {
        get => (double)GetValue(DefaultValueProperty);
        set => SetValue(DefaultValueProperty, value);
    }

    /// <summary>
    /// Detaches from the previous popup first, so re-applying the template does not leave duplicate
    /// Opened and Closed handlers on an old popup.
    /// </summary>
    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        if (_popup != null)
        {
            _popup.Closed -= HandlePopupClosed;
            _popup.Opened -= HandlePopupOpened;
        }

        _popup = GetTemplateChild("PART_SliderPopup") as Popup ?? new Popup();
        // A fallback Button is never part of the visual tree, so no click can match it, and reset
        // is then effectively disabled.
        _resetButton = GetTemplateChild("PART_ResetButton") as Button ?? new Button();
        _popup.Opened += HandlePopupOpened;
        _popup.Closed += HandlePopupClosed;

        // Sets the initial display text from the template's Value without feeding it back into
        // Value.
        _changeIsInternal = true;
        UpdateDisplayValue();
        _changeIsInternal = false;
    }

    private static void HandleDefaultValueChanged(object d, DependencyPropertyChangedEventArgs e)
    {
        (d as PotiSlider)?.OnDefaultValueChanged();
    }

    private void OnDefaultValueChanged()
    {
        _changeIsInternal = true;
        UpdateDisplayValue();
        _changeIsInternal = false;
    }

    /// <summary>
    /// Runs for every Value change, whether it comes from code, a binding, the reset button or a
    /// text or slider edit. It keeps DisplayValue, VirtualValue and IsDefaultValue in step.
    /// </summary>
    protected override void OnValueChanged(double oldValue, double newValue)
    {
        base.OnValueChanged(oldValue, newValue);

        _changeIsInternal = true;
        UpdateDisplayValue();
        IsDefaultValue = Value.AlmostEqual(DefaultValue);
        _changeIsInternal = false;
    }

    protected override void OnMinimumChanged(double oldMinimum, double newMinimum)
    {
        base.OnMinimumChanged(oldMinimum, newMinimum);
        // With percentage display the virtual range stays 0 to 100 whatever Minimum is, so only
        // the non-percentage case copies the new bound.
        if (!ShowPercentage) VirtualMinimum = newMinimum;
        else
        {
            VirtualMinimum = 0;
            VirtualMaximum = 100;
        }
    }

    protected override void OnMaximumChanged(double oldMaximum, double newMaximum)
    {
        base.OnMaximumChanged(oldMaximum, newMaximum);
        if (!ShowPercentage) VirtualMaximum = newMaximum;
        else
        {
            VirtualMinimum = 0;
            VirtualMaximum = 100;
        }
    }

    /// <summary>
    /// Attached to the popup slider's PreviewMouseDown while the popup is open, so listeners learn
    /// when a drag on that slider begins.
    /// </summary>
    protected virtual void OnDragInteractionStarted(object sender, MouseButtonEventArgs mouseButtonEventArgs)
    {
        var eventHandler = DragInteractionStarted;
        eventHandler?.Invoke();
    }

    /// <summary>
    /// The matching PreviewMouseUp hook, raised when the mouse button is released over the popup
    /// slider.
    /// </summary>
    protected virtual void OnDragInteractionFinished(object sender, MouseButtonEventArgs mouseButtonEventArgs)
    {
        var eventHandler = DragInteractionFinished;
        eventHandler?.Invoke();
    }

    private static void HandleResetButtonClicked(object sender, object args)
    {
        (sender as PotiSlider)?.OnHandleResetButtonClicked((RoutedEventArgs)args);
    }

    private static void HandleShowPercentageChanged(object dependencyObject, DependencyPropertyChangedEventArgs args)
    {
        var potiSlider = dependencyObject as PotiSlider;
        if (potiSlider == null) return;
        if ((bool)args.NewValue)
        {
            potiSlider.VirtualMinimum = 0;
            potiSlider.VirtualMaximum = 100;
        }
        else
        {
            potiSlider.VirtualMinimum = potiSlider.Minimum;
            potiSlider.VirtualMaximum = potiSlider.Maximum;
        }
    }

    private static void HandleVirtualValueChanged(object dependencyObject, DependencyPropertyChangedEventArgs args)
    {
        if (dependencyObject is not PotiSlider s) return;
        s.OnVirtualValueChanged((double)args.OldValue, (double)args.NewValue);
    }

    private static void OnHandleMouseOverChange(object dependencyObject, DependencyPropertyChangedEventArgs args)
    {
        var potiSlider = dependencyObject as PotiSlider;
        if (potiSlider == null) return;
        potiSlider.HandleMouseOverChange();
    }

    private static void HandleMouseWheel(object sender, object args)
    {
        var poti = sender as PotiSlider;
        poti?.OnHandleMouseWheel((MouseWheelEventArgs)args);
    }

    /// <summary>
    /// Normalises entered text before it is stored. Empty text, text that does not parse, and NaN
    /// become an empty string. Infinities become double.MinValue or double.MaxValue rewritten in
    /// the current culture. Any other parseable text is kept exactly as typed, for example "42.50"
    /// stays "42.50" until UpdateDisplayValue reformats it.
    /// </summary>
    private static object CoerceDisplayValue(object dependencyObject, object value)
    {
        if (!(dependencyObject is PotiSlider)) return "0";
        if (string.IsNullOrEmpty(value as string)) return string.Empty;
        double parsedValue;
        if (!double.TryParse(value as string, out parsedValue))
            return string.Empty;
        if (double.IsNegativeInfinity(parsedValue)) parsedValue = double.MinValue;
        else if (double.IsPositiveInfinity(parsedValue)) parsedValue = double.MaxValue;
        else if (double.IsNaN(parsedValue)) return string.Empty;
        else return value;
        return parsedValue.ToString(CultureInfo.CurrentCulture);
    }

    private static void HandleDisplayValueChanged(object dependencyObject, DependencyPropertyChangedEventArgs args)
    {
        var potiSlider = dependencyObject as PotiSlider;
        potiSlider?.OnHandleDisplayValueChange(args);
    }

    /// <summary>
    /// Converts an externally set virtual number back into Value. Value itself is not clamped here;
    /// RangeBase coerces it into Minimum..Maximum.
    /// </summary>
    protected virtual void OnVirtualValueChanged(double oldValue, double newValue)
    {
        if (_changeIsInternal) return;
        if (ShowPercentage)
        {
            Value = PotiButtonCalculationHelper.CalculateFromDisplayValue(Maximum, DefaultValue, Minimum, newValue);
        }
        else
        {
            Value = newValue;
        }
    }

    /// <summary>
    /// The wheel only acts while the popup is open and its slider was found. It is marked handled
    /// so that enclosing scroll viewers do not also scroll. Example: slider at 40 with SmallChange
    /// 1; a wheel step down (negative Delta) sets it to 39.
    /// </summary>
    private void OnHandleMouseWheel(MouseWheelEventArgs args)
    {
        var slider = _slider;
        if (!IsSliderPopupOpen) return;
        if (slider == null) return;
        args.Handled = true;

        if (args.Delta < 0)
        {
            slider.Value = slider.Value - slider.SmallChange;
            return;
        }

        slider.Value = slider.Value + slider.SmallChange;
    }

    /// <summary>
    /// A change that arrives while a delay is still pending cancels it without starting a new one,
    /// so a quick enter and leave opens nothing. Otherwise the popup state is re-evaluated after
    /// 0.7 seconds when the mouse is over the control, and after 0.3 seconds when it is not.
    /// </summary>
    private void HandleMouseOverChange()
    {
        if (_timer != null && _timer.IsEnabled)
        {
            _timer.Tick -= HandleTimerInterval;
            _timer.Stop();
            _timer = null;
            return;
        }

        if (_timer == null) _timer = new DispatcherTimer();
        _timer.Interval = TimeSpan.FromSeconds(IsMouseOver ? 0.7 : 0.3);
        // Removing the handler before adding it keeps a reused timer from gaining a second Tick
        // subscription.
        _timer.Tick -= HandleTimerInterval;
        _timer.Tick += HandleTimerInterval;
        _timer.Start();
    }

    private void HandleTimerInterval(object state, EventArgs eventArgs)
    {
        if (_timer != null)
        {
            _timer.Tick -= HandleTimerInterval;
            _timer.Stop();
            _timer = null;
        }

        // Reads the live IsMouseOver rather than IsMouseOverInternal, so the popup follows where
        // the mouse actually is once the delay ends.
        IsSliderPopupOpen = IsMouseOver;
    }

    private void OnHandleDisplayValueChange(DependencyPropertyChangedEventArgs args)
    {
        if (_changeIsInternal)
            return;

        // If the new text does not parse, the previous text is parsed instead, so a bad entry
        // restores the last value rather than moving the knob. If the previous text also fails,
        // parsedValue stays 0.
        double parsedValue;
        if (!double.TryParse(DisplayValue, out parsedValue))
            double.TryParse(args.OldValue as string, out parsedValue);
        // Example without percentage, Minimum 0, Maximum 100: typing "250" parses to 250, is
        // clamped to 100, and UpdateDisplayValue then rewrites the text to "100". Text like "abc"
        // was already coerced to empty, so the old text is parsed instead.
        var newValue = ShowPercentage
            ? PotiButtonCalculationHelper.CalculateFromDisplayValue(Maximum, DefaultValue, Minimum, parsedValue)
            : parsedValue;
        // Skipping a near-equal assignment leaves Value untouched when the text only differs in
        // formatting, such as "42.0" for 42. The final UpdateDisplayValue still rewrites the text
        // into DisplayStringFormat.
        if (!newValue.AlmostEqual(Value))
            Value = Math.Min(Maximum, Math.Max(Minimum, newValue));

        UpdateDisplayValue();
    }

    /// <summary>
    /// Derives the shown number from Value: the helper's percentage result, or Value itself. It
    /// updates VirtualValue and DisplayValue only where they differ. Example without percentage,
    /// format "F0", Value 42.6: VirtualValue becomes 42.6 and DisplayValue becomes "43".
    /// </summary>
    private void UpdateDisplayValue()
    {
        if (Math.Abs(Maximum - Minimum) < 0.000001)
            DisplayValue = 0d.ToString(DisplayStringFormat);

        double displayNumber;
        if (ShowPercentage)
        {
            displayNumber = PotiButtonCalculationHelper.CalculateDisplayValue(Maximum, DefaultValue, Minimum, Value);
        }
        else
        {
            displayNumber = Value;
        }

        // When the text already matches, only VirtualValue and IsDefaultValue are refreshed. This
        // also ends the chain of change callbacks once the formatted text round-trips.
        if (DisplayValue.Equals(displayNumber.ToString(DisplayStringFormat)))
        {
            if (!VirtualValue.AlmostEqual(displayNumber))
                VirtualValue = displayNumber;
            IsDefaultValue = Value.AlmostEqual(DefaultValue);
            return;
        }

        if (Math.Abs(VirtualValue - displayNumber) > double.Epsilon)
            VirtualValue = displayNumber;
        if (DisplayValue != displayNumber.ToString(DisplayStringFormat))
            DisplayValue = displayNumber.ToString(DisplayStringFormat);
        IsDefaultValue = Value.AlmostEqual(DefaultValue);
    }

    /// <summary>
    /// The popup slider is looked up each time the popup opens, and its drag hooks are moved from
    /// any earlier slider to the new one.
    /// </summary>
    private void HandlePopupOpened(object sender, EventArgs args)
    {
        var slider = _slider;
        if (slider != null)
        {
            slider.PreviewMouseDown -= OnDragInteractionStarted;
            slider.PreviewMouseUp -= OnDragInteractionFinished;
        }

        _slider = GetTemplateChild("PART_PopupSlider") as Slider ?? new Slider();
        _slider.PreviewMouseDown += OnDragInteractionStarted;
        _slider.PreviewMouseUp += OnDragInteractionFinished;
    }

    /// <summary>
    /// Returns keyboard focus to the control, then drops the slider reference and its drag hooks
    /// until the popup opens again.
    /// </summary>
    private void HandlePopupClosed(object sender, EventArgs args)
    {
        Focus();
        var slider = _slider;
        if (slider == null) return;
        _slider.PreviewMouseDown -= OnDragInteractionStarted;
        slider.PreviewMouseUp -= OnDragInteractionFinished;
        _slider = null;
    }

    private void OnHandleResetButtonClicked(RoutedEventArgs args)
    {
        // Ignores clicks that bubble up from any other button in the template.
        if ((args.OriginalSource as Button) != _resetButton) return;
        // A NaN or infinite DefaultValue leaves Value unchanged. A finite one is clamped into
        // range, for example DefaultValue 150 with Maximum 100 resets Value to 100.
        if (double.IsInfinity(DefaultValue)) return;
        if (double.IsNaN(DefaultValue)) return;
        Value = Math.Min(Maximum, Math.Max(Minimum, DefaultValue));
        Focus();
    }
}
