/*
 * Extends the WPF DocumentViewer so that zooming keeps the content point under the mouse, or under
 * where the context menu opened, in place on screen. It also routes printing to a bindable command
 * and can hide the find toolbar. A zoom command goes to HandleZoom, which records the old zoom and
 * the anchor point, runs the base zoom and computes the target offsets into fields.
 * FixScrollPosition then subscribes once to the inner ScrollViewer's ScrollChanged, and
 * HandleChanged applies those offsets after the viewer has re-laid out. The context menu sets
 * OpeningPosition when it opens and clears it on the next rendered frame after it closes.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Evvovik.Reporting
{
  public class CustomDocumentViewer : DocumentViewer
  {
    public static readonly DependencyProperty ShowSearchBarProperty;
    public static readonly DependencyProperty PrintCommandProperty;
    /// <summary>
    /// Target scroll offsets computed by HandleZoom and applied later by HandleChanged.
    /// </summary>
    private double _horizontalOffset;
    private double _verticalOffset;
    private ContentControl findToolBarHost;

    public Point? OpeningPosition { get; set; }

    public ICommand PrintCommand
    {
      get => (ICommand) this.GetValue(CustomDocumentViewer.PrintCommandProperty);
      set => this.SetValue(CustomDocumentViewer.PrintCommandProperty, value);
    }

    public bool ShowSearchBar
    {
      get => (bool) this.GetValue(CustomDocumentViewer.ShowSearchBarProperty);
      set => this.SetValue(CustomDocumentViewer.ShowSearchBarProperty, value);
    }

    static CustomDocumentViewer()
    {
      // ShowSearchBar defaults to true; each change updates the find toolbar host's visibility.
      CustomDocumentViewer.ShowSearchBarProperty = DependencyProperty.Register(nameof (ShowSearchBar), typeof (bool), typeof (CustomDocumentViewer), new PropertyMetadata(true, new PropertyChangedCallback(CustomDocumentViewer.HandleShowSearchBarChanged)));
      CustomDocumentViewer.PrintCommandProperty = DependencyProperty.Register(nameof (PrintCommand), typeof (ICommand), typeof (CustomDocumentViewer));
    }

    public ScrollViewer GetScrollViewer()
    {
      ScrollViewer scrollViewer;
      try
      {
        // Reads DocumentViewer's non-public ScrollViewer property through reflection. Any failure,
        // including the property not being found, yields null, and every caller checks for that.
        scrollViewer = typeof (DocumentViewer).GetProperty("ScrollViewer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(this, null) as ScrollViewer;
      }
      catch (Exception)
      {
        scrollViewer = null;
      }
      return scrollViewer;
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      // Falls back to a detached ContentControl when the template lacks the part, so later
      // visibility changes have a target but no visible effect.
      this.findToolBarHost = this.GetTemplateChild("PART_FindToolBarHost") as ContentControl ?? new ContentControl();
      this.OnShowSearchBarChanged();
    }

    protected override void OnDecreaseZoomCommand()
    {
      this.HandleZoom(CustomDocumentViewer.ZoomDirection.Decrease);
    }

    protected override void OnPrintCommand()
    {
      // Without a usable PrintCommand the request is dropped; the base print behaviour is never
      // invoked.
      if (this.PrintCommand == null || !this.PrintCommand.CanExecute(null))
        return;
      this.PrintCommand.Execute(null);
    }

    protected override void OnContextMenuOpening(ContextMenuEventArgs contextMenuEventArgs)
    {
      base.OnContextMenuOpening(contextMenuEventArgs);
      this.OpeningPosition = this.GetMousePosition();
    }

    protected override void OnIncreaseZoomCommand()
    {
      this.HandleZoom(CustomDocumentViewer.ZoomDirection.Increase);
    }

    protected override void OnContextMenuClosing(ContextMenuEventArgs e)
    {
      base.OnContextMenuClosing(e);
      // Removing before adding keeps repeated closings from stacking handlers. Clearing is
      // deferred to the next rendered frame rather than done here.
      CompositionTarget.Rendering -= new EventHandler(this.HandleContextMenuClosing);
      CompositionTarget.Rendering += new EventHandler(this.HandleContextMenuClosing);
    }

    private static void HandleShowSearchBarChanged(object d, DependencyPropertyChangedEventArgs e)
    {
      CustomDocumentViewer customDocumentViewer = d as CustomDocumentViewer;
      if (customDocumentViewer == null)
        return;
      customDocumentViewer.OnShowSearchBarChanged();
    }

    private void OnShowSearchBarChanged()
    {
      if (this.findToolBarHost == null)
        return;
      this.findToolBarHost.Visibility = this.ShowSearchBar ? Visibility.Visible : Visibility.Collapsed;
    }

    private Point? GetMousePosition()
    {
      ScrollViewer scrollViewer = this.GetScrollViewer();
      return scrollViewer != null ? new Point?(Mouse.GetPosition(scrollViewer)) : new Point?();
    }

    private void HandleContextMenuClosing(object sender, EventArgs e)
    {
      CompositionTarget.Rendering -= new EventHandler(this.HandleContextMenuClosing);
      this.OpeningPosition = new Point?();
    }

    private void HandleZoom(CustomDocumentViewer.ZoomDirection direction)
    {
      double zoom = this.Zoom;
      // A position recorded when the context menu opened takes precedence over the live mouse
      // position.
      Point? mousePosition = this.GetMousePosition();
      if (this.OpeningPosition.HasValue)
        mousePosition = new Point?(this.OpeningPosition.Value);
      switch (direction)
      {
        case CustomDocumentViewer.ZoomDirection.Decrease:
          base.OnDecreaseZoomCommand();
          break;
        case CustomDocumentViewer.ZoomDirection.Increase:
          base.OnIncreaseZoomCommand();
          break;
        default:
          throw new ArgumentOutOfRangeException(nameof (direction));
      }
      // Offsets are corrected only for Ctrl-held zooms or zooms from the context menu, and only
      // when an anchor point exists. Otherwise the base zoom's scrolling stands.
      if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl) || this.OpeningPosition.HasValue) && mousePosition.HasValue)
      {
        Point point = mousePosition.Value;
        double num1 = Math.Round(point.X, 2);
        point = mousePosition.Value;
        double num2 = Math.Round(point.Y, 2);
        // Example: zoom 100 to 200 with the mouse at X 50 and HorizontalOffset 30 gives num3 = 100
        // - 50 = 50 and a new offset of 60 + 50 = 110. Content point 80 at zoom 100 becomes 160,
        // and 160 - 110 puts it back at 50 on screen.
        double num3 = Math.Round(num1 / zoom * this.Zoom, 2) - num1;
        double num4 = Math.Round(num2 / zoom * this.Zoom, 2) - num2;
        this._horizontalOffset = Math.Round(this.HorizontalOffset / zoom * this.Zoom, 2) + num3;
        this._verticalOffset = Math.Round(this.VerticalOffset / zoom * this.Zoom, 2) + num4;
        this.FixScrollPosition();
      }
      // Cleared so the next zoom anchors on the live mouse position again.
      this.OpeningPosition = new Point?();
    }

    private void FixScrollPosition()
    {
      ScrollViewer scrollViewer = this.GetScrollViewer();
      if (scrollViewer == null)
        return;
      // Remove-then-add leaves a single pending handler even when several zooms happen before a
      // scroll change.
      scrollViewer.ScrollChanged -= new ScrollChangedEventHandler(this.HandleChanged);
      scrollViewer.ScrollChanged += new ScrollChangedEventHandler(this.HandleChanged);
    }

    private void HandleChanged(object sender, ScrollChangedEventArgs e)
    {
      ScrollViewer scrollViewer = sender as ScrollViewer;
      // Unsubscribes so the stored offsets are applied only once, on the first scroll change after
      // the zoom.
      if (scrollViewer != null)
        scrollViewer.ScrollChanged -= new ScrollChangedEventHandler(this.HandleChanged);
      // Negative targets, possible near the top or left edge, are clamped to zero.
      this.HorizontalOffset = Math.Max(this._horizontalOffset, 0.0);
      this.VerticalOffset = Math.Max(this._verticalOffset, 0.0);
    }

    public enum ZoomDirection
    {
      Decrease,
      Increase,
    }
  }
}
