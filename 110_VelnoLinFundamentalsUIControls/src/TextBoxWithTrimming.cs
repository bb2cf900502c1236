/*
 * Keeps the full string in LongText and, while the box has no keyboard focus, shows in Text a
 * prefix of it ending in "…" that fits the visible width. The prefix length is found by a binary
 * search: each layout pass compares ViewportWidth plus TrimmingPoints against ExtentWidth, narrows
 * a fitting/overflowing length pair, and writes the midpoint prefix back into Text. Focus restores
 * the full text for editing, and user edits are copied back into LongText. A flag set around
 * internal writes lets OnTextChanged tell edits apart from trimming.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace VelnoLin.Fundamentals.UI.Controls
{
public class TextBoxWithTrimming : TextBox
{
    #region Constructor

    #endregion //Constructor

    #region Props

    #region LongText

    /// <summary>
    /// Holds the untrimmed string; the coerce callback runs before the change handler, which
    /// restarts the trimming search.
    /// </summary>
    public static readonly DependencyProperty LongTextProperty = DependencyProperty.Register("LongText", typeof(string), typeof(TextBoxWithTrimming),
  new PropertyMetadata(string.Empty, HandleLongTextChanged, CoerceLongText));

    /// <summary>
    /// Any null or non-string base value becomes an empty string, so later LongText.Length and
    /// Substring calls never see null.
    /// </summary>
    private static object CoerceLongText(object d, object baseValue)
    {
        var text = baseValue as string;
        if (text != null)
        {
            return baseValue;
        }
        else return string.Empty;
    }

    public string LongText
    {
        get { return (string)GetValue(LongTextProperty); }
        set { SetValue(LongTextProperty, value); }
    }
    #endregion LongText

    #region UseEllipsis

    public static readonly DependencyProperty IsEllipsisEnabledProperty = DependencyProperty.Register("IsEllipsisEnabled", typeof(bool), typeof(TextBoxWithTrimming),
  new PropertyMetadata(true, HandleEllipsisChanged));

    public bool IsEllipsisEnabled
    {
        get { return (bool)GetValue(IsEllipsisEnabledProperty); }
        set { SetValue(IsEllipsisEnabledProperty, value); }
    }
    #endregion UseEllipsis

    #region HandleUseLongTextForToolTip

    public static readonly DependencyProperty UseLongTextForToolTipProperty = DependencyProperty.Register("UseLongTextForToolTip", typeof(bool), typeof(TextBoxWithTrimming),
    new PropertyMetadata(true, HandleLongTextforToolipChanged));

    public bool UseLongTextForToolTip
    {
        get { return (bool)GetValue(UseLongTextForToolTipProperty); }
        set { SetValue(UseLongTextForToolTipProperty, value); }
    }
    #endregion HandleUseLongTextForToolTip

    #region HandleTrimmingPoints

    /// <summary>
    /// Extra width in device-independent units that the content may exceed the viewport by before
    /// it counts as overflowing.
    /// </summary>
    public static readonly DependencyProperty TrimmingPointsProperty = DependencyProperty.Register("TrimmingPoints", typeof(double), typeof(TextBoxWithTrimming),
    new PropertyMetadata(3.0, HandleTrimmingPointsChanged));

    public double TrimmingPoints
    {
        get { return (double)GetValue(TrimmingPointsProperty); }
        set
        {
            SetValue(TrimmingPointsProperty, value);
        }

    }
    #endregion HandleTrimmingPoints

    #endregion

    #region Private Member
    /// <summary>
    /// Search bounds: _lastFitLength is the longest length seen to fit, _lastLongLength the
    /// shortest seen to overflow, and _currentLength the length of the prefix now shown.
    /// </summary>
    private int _lastFitLength = 0;
    private int _lastLongLength = 0;
    private int _currentLength = 0;
    /// <summary>
    /// False only while SetText writes Text, so OnTextChanged treats trimming writes differently
    /// from edits.
    /// </summary>
    private bool _externalChange;
    /// <summary>
    /// True only after focus is lost; combined with IsEllipsisEnabled it gates the search.
    /// </summary>
    private bool _internalEnabled = false;

    #endregion

    #region Private props

    private bool DoEllipsis
    {
        get
        {
            if (!this.IsEllipsisEnabled) return false;
            else
                return _internalEnabled;
        }
    }
    #endregion

    #region Events
    #region OntPropertyChanges

    protected override void OnTextChanged(TextChangedEventArgs e)
    {
        // Only edits sync back into LongText; without this guard the trimmed string with "…" would
        // overwrite the full text.
        if (_externalChange)
        {
            SetCurrentValue(LongTextProperty, this.Text ?? string.Empty);
            ArrangeText();
            base.OnTextChanged(e);
        }
        this.ToolTip = LongText;
    }

    protected override void OnGotKeyboardFocus(System.Windows.Input.KeyboardFocusChangedEventArgs e)
    {
        // Cleared before SetText so the full text is shown and no trimming runs during editing.
        _internalEnabled = false;
        SetText(LongText);
        base.OnGotKeyboardFocus(e);
    }

    protected override void OnLostKeyboardFocus(System.Windows.Input.KeyboardFocusChangedEventArgs e)
    {
        // Set before ArrangeText so the following layout passes trim again.
        _internalEnabled = true;

        base.OnLostKeyboardFocus(e);
        ArrangeText();
    }
    #endregion

    #region static Handler Methods
    private static void HandleLongTextChanged(object lon, DependencyPropertyChangedEventArgs e)
    {
        var ctrl = lon as TextBoxWithTrimming;
        if (ctrl == null) return;
        ctrl.OnLongTextChanged();
    }

    /// <summary>
    /// Called, when the long text has changed
    /// </summary>
    protected virtual void OnLongTextChanged()
    {
        ArrangeText();
    }


    private static void HandleEllipsisChanged(object eli, DependencyPropertyChangedEventArgs e)
    {
        var ctrl = eli as TextBoxWithTrimming;
        if (ctrl == null) return;
        ctrl.OnEllipsisChanged();

    }
    /// <summary>
    /// Called, when the ellipsis setting has changed
    /// </summary>
    protected virtual void OnEllipsisChanged()
    {
        ArrangeText();

        if (DoEllipsis)
        {
            // Runs the first search step at once instead of waiting for a layout pass.
            OnTextBoxLayoutUpdated(this, EventArgs.Empty);
        }
    }



    private static void HandleLongTextforToolipChanged(object too, DependencyPropertyChangedEventArgs e)
    {
        var ctrl = too as TextBoxWithTrimming;
        if (ctrl == null) return;
        ctrl.LongTextforToolipChanged();
    }


    protected virtual void LongTextforToolipChanged()
    {
        if (!UseLongTextForToolTip)
        {
            return;
        }

        // When nothing is cut off, the tooltip would only repeat the visible text, so it is
        // removed.
        if (this.Text == LongText)
        {
            this.ToolTip = null;
            return;
        }
        this.ToolTip = LongText;
        return;
    }

    private static void HandleTrimmingPointsChanged(object trp, DependencyPropertyChangedEventArgs e)
    {
        var ctrl = trp as TextBoxWithTrimming;
        if (ctrl == null) return;
        ctrl.TrimmingPointsChanged();
    }

    protected virtual void TrimmingPointsChanged()
    {
        ArrangeText();
    }
    #endregion
    #endregion

    #region private Methodes


    private void SetText(string text)
    {
        // Skipping equal values avoids a redundant TextChanged; the flag is restored to true in
        // both cases.
        if (this.Text != text)
        {
            _externalChange = false;
            SetCurrentValue(TextProperty, text);
        }
        _externalChange = true;
    }

    private void ArrangeText()
    {
        // reset Magic
        _lastFitLength = 0;
        // Example: for a 20-character LongText the search starts with fit=0, long=20, current=20,
        // showing the full text.
        _lastLongLength = LongText.Length;
        _currentLength = LongText.Length;

        SetText(LongText);
    }

    #endregion //private Methodes

    #region EventHandler

    private void OnTextBoxSizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
    {
        if (!DoEllipsis) { return; }
        var oldSz = e.PreviousSize;
        var newSz = e.NewSize;
        // Flooring ignores sub-pixel width changes, which would otherwise restart the search on
        // every tiny resize.
        if (Math.Floor(oldSz.Width) != Math.Floor(newSz.Width))
        {
            ArrangeText();
        }
        return;

    }


    private void OnTextBoxLayoutUpdated(object sender, EventArgs e)
    {
        if (!DoEllipsis) { return; }

        int newTextLength;

        // Example with length 20: the full text overflows, so long=20 and new=(0+20)/2=10, and 10
        // characters plus "…" are shown; if those fit, fit=10 and new=15. If the full text fits at
        // first, fit=20 and new=20 equals current, so the search stops at once.
        if (this.ViewportWidth + this.TrimmingPoints < this.ExtentWidth)
        {
            _lastLongLength = _currentLength;
        }
        else
        {
            _lastFitLength = _currentLength;
        }
        newTextLength = (_lastFitLength + _lastLongLength) / 2;

        // Search has converged; only the tooltip is updated.
        if (_currentLength == newTextLength)
        {
            if (UseLongTextForToolTip)
            {
                if (this.Text == LongText)
                {
                    this.ToolTip = null;
                }
                else
                {
                    this.ToolTip = LongText;
                }
            }
            return;
        }
        _currentLength = newTextLength;
        CalculateText();
    }

    #endregion

    #region Methodes

    private void CalculateText()
    {
        if (this.IsEllipsisEnabled)
        {
            if (!_internalEnabled) return;
        }

        // The search stays between 0 and LongText.Length, and any LongText change resets it, so
        // Substring stays in range. At 0 only "…" is shown.
        SetText(LongText?.Substring(0, _currentLength) + "…");
    }
    #endregion

}
}
