/*
 * Implements a knob-style range control whose numeric Value is mirrored into two other forms: a
 * formatted text DisplayValue and a double VirtualValue on its own scale. In percentage mode the
 * virtual scale is pinned to 0..100, and a calculation helper converts between that scale and
 * Value using Minimum, Maximum and DefaultValue; otherwise the virtual values equal the real ones.
 * UpdateDisplayValue pushes Value outward, while the DisplayValue and VirtualValue change handlers
 * push user edits back into Value. The _changeIsInternal flag keeps these two paths from feeding
 * each other. A hover timer opens and closes the popup, and the popup's slider is hooked each time
 * the popup opens so that drag start and end can be reported.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Evvovik.Sidexis.UIControls.Extensions;

namespace Evvovik.Sidexis.UIControls.PotiButton
{
  using System.Windows.Threading;

  /// <summary>
  /// Template parts are looked up by these names; a missing popup or reset button is replaced by a
  /// new detached control, so those fields are not null once a template has been applied.
  /// </summary>
  [TemplatePart(Name = "PART_ResetButton", Type = typeof(Button))]
  [TemplatePart(Name = "PART_SliderPopup", Type = typeof(Popup))]
  [TemplatePart(Name = "PART_PopupSlider", Type = typeof(Popup))]
  public class PotiSlider : RangeBase
  {
    public static readonly DependencyProperty IconBrushProperty;
    public static readonly DependencyProperty IconHeightProperty;
    public static readonly DependencyProperty IconWidthProperty;
    public static readonly DependencyProperty DisplayValueProperty;
    public static readonly DependencyProperty ShowPercentageProperty;
    public static readonly DependencyProperty DisplayStringFormatProperty;
    public static readonly DependencyProperty TextProperty;
    public static readonly DependencyProperty DefaultValueProperty;
    public static readonly DependencyProperty IsDefaultValueProperty;
    public static readonly DependencyProperty IsSliderPopupOpenProperty;
    public static readonly DependencyProperty IsMouseOverInternalProperty;
    public static readonly DependencyProperty VirtualMinimumProperty;
    public static readonly DependencyProperty VirtualMaximumProperty;
    public static readonly DependencyProperty VirtualValueProperty;
    public static readonly DependencyProperty DelayUpdateProperty;

    /// <summary>
    /// Delays in seconds: how long the pointer must stay before the popup opens, and how long after
    /// it leaves before the popup closes.
    /// </summary>
    private const double _openTimeSpan = 0.7;
    private const double _closingTimeSpan = 0.3;

    /// <summary>
    /// Set while the control writes DisplayValue or VirtualValue from Value, so that their change
    /// handlers skip converting them back into Value.
    /// </summary>
    private bool _changeIsInternal;
    private Popup _popup;
    private Button _resetButton;
    private Slider _slider;
    /// <summary>
    /// Non-null only while a hover delay is counting down; both a finished tick and a cancelled
    /// hover drop the instance.
    /// </summary>
    private DispatcherTimer _timer;

    static PotiSlider()
    {
      IconBrushProperty = DependencyProperty.Register(
        "IconBrush",
        typeof(Brush),
        typeof(PotiSlider),
        new PropertyMetadata(null));

      IconHeightProperty = DependencyProperty.Register(
          "IconHeight",
          typeof(double),
          typeof(PotiSlider),
          new PropertyMetadata(24.0));

      IconWidthProperty = DependencyProperty.Register(
          "IconWidth",
          typeof(double),
          typeof(PotiSlider),
          new PropertyMetadata(24.0));

      // Starts as "0"; the coercion callback turns unparseable or NaN text into an empty string
      // and infinities into the double limits before the change handler sees the value.
      DisplayValueProperty = DependencyProperty.Register(
          "DisplayValue",
          typeof(string),
          typeof(PotiSlider),
          new PropertyMetadata("0", HandleDisplayValueChanged, CoerceDisplayValue));

      ShowPercentageProperty = DependencyProperty.Register(
          "ShowPercentage",
          typeof(bool),
          typeof(PotiSlider),
          new PropertyMetadata(true, HandleShowPercentageChanged));

      DisplayStringFormatProperty = DependencyProperty.Register(
          "DisplayStringFormat",
          typeof(string),
          typeof(PotiSlider),
          new PropertyMetadata("F0"));

      TextProperty = DependencyProperty.Register(
          "Text",
          typeof(string),
          typeof(PotiSlider),
          new PropertyMetadata(string.Empty));

      DefaultValueProperty = DependencyProperty.Register(
          "DefaultValue",
          typeof(double),
          typeof(PotiSlider),
          new PropertyMetadata(0.0));

      IsDefaultValueProperty = DependencyProperty.Register(
          "IsDefaultValue",
          typeof(bool),
          typeof(PotiSlider),
          new PropertyMetadata(true));

      IsSliderPopupOpenProperty = DependencyProperty.Register(
          "IsSliderPopupOpen",
          typeof(bool),
          typeof(PotiSlider),
          new PropertyMetadata(false));

      IsMouseOverInternalProperty = DependencyProperty.Register(
          "IsMouseOverInternal",
          typeof(bool),
          typeof(PotiSlider),
          new PropertyMetadata(false, OnHandleMouseOverChange));

      VirtualMinimumProperty = DependencyProperty.Register(
          "VirtualMinimum",
          typeof(double),
          typeof(PotiSlider),
          new PropertyMetadata(0.0));

      VirtualMaximumProperty = DependencyProperty.Register(
          "VirtualMaximum",
          typeof(double),
          typeof(PotiSlider),
          new PropertyMetadata(100.0));

      // Changes to VirtualValue are converted back into Value unless the control made them itself.
      VirtualValueProperty = DependencyProperty.Register(
          "VirtualValue",
          typeof(double),
          typeof(PotiSlider),
          new PropertyMetadata(0.0, HandleVirtualValueChanged));

      DelayUpdateProperty = DependencyProperty.Register(
          "DelayUpdate",
          typeof(bool),
          typeof(PotiSlider),
          new PropertyMetadata(false));

      // Set style
      DefaultStyleKeyProperty.OverrideMetadata(
        typeof(PotiSlider), new FrameworkPropertyMetadata(typeof(PotiSlider)));

      // Prevent the value to be changed by the mouse wheel all the time
      EventManager.RegisterClassHandler(typeof(PotiSlider), Mouse.PreviewMouseWheelEvent, new MouseWheelEventHandler(HandleMouseWheel));

      // Clicks bubble up from any button inside the template, so the handler filters for the reset
      // button.
      EventManager.RegisterClassHandler(typeof(PotiSlider), ButtonBase.ClickEvent, new RoutedEventHandler(HandleResetButtonClicked));
    }

    /// <summary>
    /// Raised on mouse down and mouse up over the popup slider, only while the popup is open and
    /// its slider is hooked.
    /// </summary>
    public event Action DragInteractionStarted;
    
    public event Action DragInteractionFinished;

    public bool DelayUpdate 
    {
      get 
      {
        return (bool)this.GetValue(DelayUpdateProperty);
      }
      set
      {
        this.SetValue(DelayUpdateProperty, value);
      }
    }

    public double VirtualValue
    {
      get
      {
          return (double)this.GetValue(VirtualValueProperty);
      }
      set
      {
          this.SetValue(VirtualValueProperty, value);
      }
    }

    public double VirtualMaximum
    {
        get
        {
            return (double)this.GetValue(VirtualMaximumProperty);
        }
        set
        {
            this.SetValue(VirtualMaximumProperty, value);
        }
    }

    public double VirtualMinimum
    {
        get
        {
            return (double)this.GetValue(VirtualMinimumProperty);
        }
        set
        {
            this.SetValue(VirtualMinimumProperty, value);
        }
    }

    public bool IsMouseOverInternal
    {
        get
        {
            return (bool)this.GetValue(IsMouseOverInternalProperty);
        }
        set
        {
            this.SetValue(IsMouseOverInternalProperty, value);
        }
    }

    public bool IsSliderPopupOpen
    {
        get
        {
            return (bool)this.GetValue(IsSliderPopupOpenProperty);
        }
        set
        {
            this.SetValue(IsSliderPopupOpenProperty, value);
        }
    }

    public bool IsDefaultValue
    {
      get
      {
        return (bool)this.GetValue(IsDefaultValueProperty);
      }
      // Only this class writes it, comparing Value with DefaultValue after Value or the display
      // changes.
      private set
      {
          this.SetValue(IsDefaultValueProperty, value);
      }
    }

    public string DisplayValue
    {
      get
      {
        return (string)this.GetValue(DisplayValueProperty);
      }
      set
      {
        this.SetValue(DisplayValueProperty, value);
      }
    }

    public double IconHeight
    {
      get
      {
        return (double)this.GetValue(IconHeightProperty);
      }
      set
      {
        this.SetValue(IconHeightProperty, value);
      }
    }

    public double IconWidth
    {
      get
      {
        return (double)this.GetValue(IconWidthProperty);
      }
      set
      {
        this.SetValue(IconWidthProperty, value);
      }
    }

    public string DisplayStringFormat
    {
      get
      {
        return (string)this.GetValue(DisplayStringFormatProperty);
      }
      set
      {
        this.SetValue(DisplayStringFormatProperty, value);
      }
    }

    public string Text
    {
      get
      {
        return (string)this.GetValue(TextProperty);
      }
      set 
      {
        this.SetValue(TextProperty, value);
      }
    }

    public bool ShowPercentage
    {
      get 
      {
        return (bool)this.GetValue(ShowPercentageProperty);
      }
      set
      {
        this.SetValue(ShowPercentageProperty, value);
      }
    }

    public Brush IconBrush
    {
      get
      {
        return (Brush)this.GetValue(IconBrushProperty);
      }
      set
      {
        this.SetValue(IconBrushProperty, value);
      }
    }

    public double DefaultValue
    {
      get
      {
        return (double)this.GetValue(DefaultValueProperty);
      }
      set 
      {
        this.SetValue(DefaultValueProperty, value);
      }
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      // The old popup's handlers are removed so that a re-templated control no longer reacts to
      // its previous popup.
      if (this._popup != null)
      {
        this._popup.Opened -= this.HandlePopupOpened;
        this._popup.Closed -= this.HandlePopupClosed;
      }

      this._popup = this.GetTemplateChild("PART_SliderPopup") as Popup ?? new Popup();
      this._popup.Opened += this.HandlePopupOpened;
      this._popup.Closed += this.HandlePopupClosed;
      // A new detached Button is never the source of a real click, so without a reset button in
      // the template, reset clicks have no effect.
      this._resetButton = this.GetTemplateChild("PART_ResetButton") as Button ?? new Button();

      // The first sync runs under the internal flag, so writing VirtualValue and DisplayValue here
      // does not write back into Value.
      this._changeIsInternal = true;
      this.UpdateDisplayValue();
      this._changeIsInternal = false;
    }

    protected override void OnValueChanged(double oldValue, double newValue)
    {
      base.OnValueChanged(oldValue, newValue);

      // the changes are only triggered internally
      this._changeIsInternal = true;

      // Without the guard, the reformatted text would be parsed back into Value and round it: for
      // example, Value 42.4 with format F0 would come back from "42" as 42.
      this.UpdateDisplayValue();

      this.IsDefaultValue = Value.AlmostEqual(DefaultValue);
      this._changeIsInternal = false;
    }

    protected override void OnMinimumChanged(double oldMinimum, double newMinimum)
    {
      base.OnMinimumChanged(oldMinimum, newMinimum);

      // In percentage mode the virtual scale stays 0..100 whatever the real range; otherwise it
      // follows the new Minimum.
      if (this.ShowPercentage)
      {
        this.VirtualMaximum = 100;
        this.VirtualMinimum = 0;
        return;
      }

      this.VirtualMinimum = newMinimum;
    }

    protected override void OnMaximumChanged(double oldMaximum, double newMaximum)
    {
      base.OnMaximumChanged(oldMaximum, newMaximum);

      // Same rule as for Minimum: a fixed 0..100 scale in percentage mode, otherwise the new
      // Maximum.
      if (this.ShowPercentage)
      {
        this.VirtualMaximum = 100;
        this.VirtualMinimum = 0;
        return;
      }

      this.VirtualMaximum = newMaximum;
    }

    protected virtual void OnDragInteractionStarted(object sender, MouseButtonEventArgs mouseButtonEventArgs)
    {
      // The mouse arguments are ignored; the local copy keeps the null check and the call on the
      // same delegate instance.
      Action handler = this.DragInteractionStarted;
      if (handler != null)
      {
        handler();
      }
    }

    protected virtual void OnDragInteractionFinished(object sender, MouseButtonEventArgs mouseButtonEventArgs)
    {
      Action handler = this.DragInteractionFinished;
      if (handler != null)
      {
        handler();
      }
    }

    /// <summary>
    /// Class handler for every Click that bubbles through any PotiSlider; the sender is the slider,
    /// and OriginalSource names the button.
    /// </summary>
    private static void HandleResetButtonClicked(object sender, RoutedEventArgs args)
    {
      PotiSlider poti = sender as PotiSlider;
      if (poti == null)
      {
        return;
      }

      poti.OnHandleResetButtonClicked(args);
    }

    /// <summary>
    /// Only the virtual range is reset when the mode switches; this handler makes no display
    /// update.
    /// </summary>
    private static void HandleShowPercentageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      PotiSlider poti = d as PotiSlider;
      if (poti == null)
      {
        return;
      }

      // update values and restrictions
      if (poti.ShowPercentage)
      {
        poti.VirtualMaximum = 100;
        poti.VirtualMinimum = 0;
      }
      else 
      {
        poti.VirtualMinimum = poti.Minimum;
        poti.VirtualMaximum = poti.Maximum;
      }
    }

    private static void HandleVirtualValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      PotiSlider poti = d as PotiSlider;
      if (poti == null)
      {
        return;
      }

      poti.OnVirtualValueChanged((double)e.OldValue, (double)e.NewValue);
    }

    private static void OnHandleMouseOverChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      PotiSlider poti = d as PotiSlider;
      if (poti != null)
      {
        poti.HandleMouseOverChange();
      }
    }

    /// <summary>
    /// Class handler for PreviewMouseWheel on every PotiSlider, so it runs before the inner
    /// controls see the wheel.
    /// </summary>
    private static void HandleMouseWheel(object sender, MouseWheelEventArgs e)
    {   
      PotiSlider poti = sender as PotiSlider;
      if (poti == null)
      {
        return;
      }

      poti.OnHandleMouseWheel(e);
    }

    /// <summary>
    /// Examples: "abc" or "" become "", text that parses to NaN becomes "", and a parsed positive
    /// infinity becomes double.MaxValue as text. Valid numbers are kept with their original
    /// formatting, and the change handler then falls back to the old text when it gets "".
    /// </summary>
    private static object CoerceDisplayValue(DependencyObject d, object value)
    {
      if (!(d is PotiSlider))
      {
        return "0";
      }

      double doubleResult;
      if (string.IsNullOrEmpty(value as string) || !double.TryParse(value as string, out doubleResult))
      {
        return string.Empty;
      }

      if (double.IsNegativeInfinity(doubleResult))
      {
        return double.MinValue.ToString();
      }

      if (double.IsPositiveInfinity(doubleResult))
      {
        return double.MaxValue.ToString();
      }

      if (double.IsNaN(doubleResult))
      {
        return string.Empty;
      }

      return value;
    }

    private static void HandleDisplayValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      PotiSlider poti = d as PotiSlider;
      if (poti != null)
      {
        poti.OnHandleDisplayValueChange(e);
      }
    }

    private void OnVirtualValueChanged(double oldValue, double newValue)
    {
      if (this._changeIsInternal)
        return;

      // In percentage mode newValue is on the 0..100 scale and the helper maps it to Value;
      // otherwise it is taken as is. RangeBase's coercion then keeps Value within Minimum and
      // Maximum.
      if (ShowPercentage)
        Value = PotiButtonCalculationHelper.CalculateFromDisplayValue(Maximum, DefaultValue, Minimum, newValue);
      else
        Value = newValue;
    }

    /// <summary>
    /// Works only while the popup is open and its slider is hooked; otherwise the wheel event is
    /// left untouched.
    /// </summary>
    private void OnHandleMouseWheel(MouseWheelEventArgs e)
    {
      Slider slider = this._slider;
      if (!this.IsSliderPopupOpen || slider == null)
      {
        return;
      }

      // disable the internal handling, which does this but is not triggering the correct event
      e.Handled = true;

      // Each event steps by exactly one SmallChange whatever the size of Delta: Delta -240 still
      // lowers the value by one SmallChange.
      if (e.Delta < 0)
      {
        slider.Value -= slider.SmallChange;
        return;
      }

      slider.Value += slider.SmallChange;
    }

    /// <summary>
    /// A second change while a delay is running cancels it, so entering and leaving within 0.7 s
    /// leaves IsSliderPopupOpen as it was. Otherwise a new countdown starts, 0.7 s if IsMouseOver
    /// is true and 0.3 s if not.
    /// </summary>
    private void HandleMouseOverChange()
    {
      // new timer instance needed
      if (this._timer == null)
      {
        this._timer = new DispatcherTimer();
      }
      else if(this._timer.IsEnabled)
      {
        this._timer.Tick -= this.HandleTimerInterval;
        this._timer.Stop();
        this._timer = null;
        return;
      }

      // set to open or close timespan
      if (this.IsMouseOver)
      {
        this._timer.Interval = TimeSpan.FromSeconds(_openTimeSpan);
      }
      else
      {
        this._timer.Interval = TimeSpan.FromSeconds(_closingTimeSpan);
      }

      // Removing before adding keeps exactly one Tick subscription on the timer.
      this._timer.Tick -= HandleTimerInterval;
      this._timer.Tick += HandleTimerInterval;
      this._timer.Start();
    }

    private void HandleTimerInterval(object state, EventArgs eventArgs)
    {
      if(this._timer != null)
      {
        this._timer.Tick -= this.HandleTimerInterval;
        this._timer.Stop();
        this._timer = null;
      }

      // The popup follows where the pointer is when the delay ends, not where it was when the
      // delay began.
      this.IsSliderPopupOpen = this.IsMouseOver;
    }

    private void OnHandleDisplayValueChange(DependencyPropertyChangedEventArgs args)
    {
      if (this._changeIsInternal)
      {
        return;
      }

      double tempDouble;
      // Text that does not parse falls back to the previous text, then to 0: typing "x" over "35"
      // is coerced to "" and keeps 35.
      if (string.IsNullOrEmpty(this.DisplayValue) || !double.TryParse(this.DisplayValue, out tempDouble))
      {
        if (!double.TryParse(args.OldValue as string, out tempDouble))
        {
          tempDouble = 0.0;
        }
      }

      double newResultValue;
      // In percentage mode the typed number is on the 0..100 scale and is converted back to the
      // real range.
      if (this.ShowPercentage)
      {
        newResultValue = PotiButtonCalculationHelper.CalculateFromDisplayValue(this.Maximum, this.DefaultValue, this.Minimum, tempDouble);
      }
      else
      {
        newResultValue = tempDouble;
      }

      // When the edit maps to the current Value, only the text is reformatted: "42.0" with format
      // F0 is rewritten as "42".
      if (newResultValue.AlmostEqual(this.Value))
      {
        this.UpdateDisplayValue();
        return;
      }

      // The result is clamped to Minimum..Maximum before it is assigned; setting Value runs
      // OnValueChanged, which refreshes the text under the internal guard.
      this.Value = Math.Min(this.Maximum, Math.Max(this.Minimum, newResultValue));

      this.UpdateDisplayValue();
    }

    /// <summary>
    /// Computes the value to show, on the 0..100 scale in percentage mode, and writes VirtualValue
    /// and DisplayValue only when they differ, so their change handlers do not fire needlessly.
    /// </summary>
    private void UpdateDisplayValue()
    {
      // With an empty range the text is first set to zero in the current format; the steps below
      // still run and may overwrite it.
      if(Math.Abs(Maximum - Minimum) < 1E-6)
      {
        DisplayValue = 0.0.ToString(this.DisplayStringFormat);
      }

      double newResultValue;
      if (this.ShowPercentage)
      {
        newResultValue = PotiButtonCalculationHelper.CalculateDisplayValue(this.Maximum, this.DefaultValue, this.Minimum, this.Value);
      }
      else
      {
        newResultValue = this.Value;
      }

      // Coercion turns null into "", so DisplayValue is always a string here. When the formatted
      // text already matches, only VirtualValue may lag: with "42" shown and VirtualValue 41.8, a
      // Value of 42.3 updates just VirtualValue.
      if (DisplayValue.Equals(newResultValue.ToString(this.DisplayStringFormat)))
      {
        if (!VirtualValue.AlmostEqual(newResultValue))
        {
          this.VirtualValue = newResultValue;
        }
        return;
      }

      if (this.VirtualValue != newResultValue)
        this.VirtualValue = newResultValue;

      if (this.DisplayValue != newResultValue.ToString(this.DisplayStringFormat))
        this.DisplayValue = newResultValue.ToString(this.DisplayStringFormat);

      // IsDefaultValue is refreshed on this path too, which also runs from template application
      // and text edits.
      this.IsDefaultValue = Value.AlmostEqual(DefaultValue);
    }

    // handles the subscribing of the events to the new controls
    private void HandlePopupOpened(object sender, EventArgs e)
    {
      if (this._slider != null)
      {
        this._slider.PreviewMouseDown -= this.OnDragInteractionStarted;
        this._slider.PreviewMouseUp -= this.OnDragInteractionFinished;
      }

      // The slider lives inside the popup, so it is looked up each time the popup opens; if the
      // part is missing, a new detached Slider takes its place.
      this._slider = this.GetTemplateChild("PART_PopupSlider") as Slider ?? new Slider();

      this._slider.PreviewMouseDown += this.OnDragInteractionStarted;
      this._slider.PreviewMouseUp += this.OnDragInteractionFinished;
    }

    // handles the un-subscribing of the events to the new controls
    private void HandlePopupClosed(object sender, EventArgs e)
    {
      if (this._slider == null)
      {
        return;
      }

      this._slider.PreviewMouseDown -= this.OnDragInteractionStarted;
      this._slider.PreviewMouseUp -= this.OnDragInteractionFinished;

      // Clearing the field turns off mouse-wheel stepping until the popup opens again.
      this._slider = null;
    }

    private void OnHandleResetButtonClicked(RoutedEventArgs args)
    {
      // Only a click whose original source is the reset button found in the template resets the
      // value.
      if (!object.ReferenceEquals(args.OriginalSource as Button, this._resetButton))
      {
        return;
      }

      // A non-finite DefaultValue leaves Value unchanged; otherwise the value is clamped, so
      // DefaultValue 150 with range 0..100 resets to 100.
      if (double.IsInfinity(DefaultValue) || double.IsNaN(DefaultValue))
      {
        return;
      }

      Value = Math.Min(Maximum, Math.Max(Minimum, DefaultValue));

      this.Focus();
    }
  }
}
