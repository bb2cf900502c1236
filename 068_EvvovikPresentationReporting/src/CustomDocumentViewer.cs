/*
 * Extends the WPF DocumentViewer so that zooming keeps the content point under the mouse, or under
 * the spot where the context menu opened, at the same place on screen. It also hands printing to a
 * bindable PrintCommand and shows or hides the find toolbar. HandleZoom records the old zoom and a
 * cursor position, calls the base zoom, and computes target offsets into the two offset fields.
 * FixScrollPosition then subscribes once to ScrollChanged, and HandleChanged applies those offsets
 * after the viewer's own scroll update. OpeningPosition is set when the context menu opens and
 * cleared either by a zoom or on the first rendered frame after the menu closes.
 */
using System;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Input;

namespace Evvovik.Presentation.Reporting
{
    public class CustomDocumentViewer : DocumentViewer
    {
        /// <summary>
        /// Used to reach the base DocumentViewer's non-public instance ScrollViewer property.
        /// </summary>
        private const BindingFlags BINDING_FLAGS = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// Defaults to true, so the find toolbar is visible unless a binding or setter turns it
        /// off.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ShowSearchBarProperty =
            System.Windows.DependencyProperty.Register(nameof(ShowSearchBar), typeof(bool), typeof(CustomDocumentViewer),
                new System.Windows.PropertyMetadata(true, HandleShowSearchBarChanged));

        public static readonly System.Windows.DependencyProperty PrintCommandProperty =
            System.Windows.DependencyProperty.Register(nameof(PrintCommand), typeof(System.Windows.Input.ICommand), typeof(CustomDocumentViewer));

        public enum ZoomDirection { Decrease, Increase }

        /// <summary>
        /// Target offset that HandleZoom computes and HandleChanged applies once the next
        /// ScrollChanged arrives.
        /// </summary>
        private double _horizontalOffset;
        private double _verticalOffset;
        /// <summary>
        /// Stays null until OnApplyTemplate runs; OnShowSearchBarChanged returns early while it is
        /// null.
        /// </summary>
        private System.Windows.Controls.ContentControl findToolBarHost;

        /// <summary>
        /// Mouse position relative to the ScrollViewer, captured when the context menu opened; null
        /// when no menu position is pending.
        /// </summary>
        public System.Nullable<System.Windows.Point> OpeningPosition { get; set; }

        public ICommand PrintCommand
        {
            get { return (ICommand)GetValue(PrintCommandProperty); }
            set { SetValue(PrintCommandProperty, value); }
        }

        public bool ShowSearchBar
        {
            get { return (bool)GetValue(ShowSearchBarProperty); }
            set { SetValue(ShowSearchBarProperty, value); }
        }

        /// <summary>
        /// Reads the ScrollViewer through reflection; any exception, including the one thrown when
        /// GetProperty finds no such property, yields null.
        /// </summary>
        public System.Windows.Controls.ScrollViewer GetScrollViewer()
        {
            try
            {
                return typeof(System.Windows.Controls.DocumentViewer)
                    .GetProperty(nameof(ScrollViewer), BINDING_FLAGS)
                    .GetValue(this, null) as System.Windows.Controls.ScrollViewer;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Falls back to a detached ContentControl when the template has no such part. The
            // visibility is then reapplied, because a ShowSearchBar change made before the
            // template existed had nothing to act on.
            findToolBarHost = this.GetTemplateChild("PART_FindToolBarHost") as System.Windows.Controls.ContentControl ?? new System.Windows.Controls.ContentControl();
            OnShowSearchBarChanged();
        }

        protected override void OnDecreaseZoomCommand()
        {
            HandleZoom(ZoomDirection.Decrease);
        }

        /// <summary>
        /// Replaces the base print behaviour; the bound command runs only if its CanExecute allows
        /// it.
        /// </summary>
        protected override void OnPrintCommand()
        {
            if (PrintCommand.CanExecute(null))
            {
                PrintCommand.Execute(null);
            }
        }

        protected override void OnContextMenuOpening(ContextMenuEventArgs contextMenuEventArgs)
        {
            base.OnContextMenuOpening(contextMenuEventArgs);
            // Stored so that a zoom chosen from the menu centres on where the menu was opened, not
            // on where the menu item is.
            OpeningPosition = GetMousePosition();
        }

        protected override void OnIncreaseZoomCommand()
        {
            HandleZoom(ZoomDirection.Increase);
        }

        protected override void OnContextMenuClosing(ContextMenuEventArgs e)
        {
            base.OnContextMenuClosing(e);
            // Removing before adding keeps a single subscription even if closing is raised
            // repeatedly; the clear waits for the next frame, so a menu zoom can still read the
            // position.
            System.Windows.Media.CompositionTarget.Rendering -= HandleContextMenuClosing;
            System.Windows.Media.CompositionTarget.Rendering += HandleContextMenuClosing;
        }

        /// <summary>
        /// Static property-changed callback; it ignores objects of other types and forwards to the
        /// instance method.
        /// </summary>
        private static void HandleShowSearchBarChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if (!(d is CustomDocumentViewer documentViewer))
            {
                return;
            }

            documentViewer.OnShowSearchBarChanged();
        }
        private void OnShowSearchBarChanged()
        {
            if (findToolBarHost == null)
            {
                return;
            }

            findToolBarHost.Visibility = ShowSearchBar ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }
        private System.Nullable<System.Windows.Point> GetMousePosition()
        {
            var scrollViewer = GetScrollViewer();

            if (scrollViewer != null)
            {
                return System.Windows.Input.Mouse.GetPosition(scrollViewer);
            }

            return null;
        }

        private void HandleContextMenuClosing(object sender, EventArgs e)
        {
            // Unsubscribes on the first frame, so the handler runs once per menu close.
            System.Windows.Media.CompositionTarget.Rendering -= HandleContextMenuClosing;

            OpeningPosition = null;
        }

        private void HandleZoom(ZoomDirection direction)
        {
            var previousZoom = Zoom;

            // A pending context-menu position takes precedence over the live mouse position.
            var cursorPosition = GetMousePosition();
            if (OpeningPosition.HasValue)
            {
                cursorPosition = OpeningPosition.Value;
            }

            switch (direction)
            {
                case ZoomDirection.Decrease:
                    base.OnDecreaseZoomCommand();
                    break;
                case ZoomDirection.Increase:
                    base.OnIncreaseZoomCommand();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(direction));
            }

            // Offsets are corrected only when a Ctrl key is held or the zoom came from the context
            // menu; other zooms keep the viewer's own scroll result.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl) || OpeningPosition != null)
            {
                if (cursorPosition.HasValue)
                {
                    var hOffsetVisible = Math.Round(cursorPosition.Value.X, 2);
                    var vOffsetVisible = Math.Round(cursorPosition.Value.Y, 2);

                    // Example: previous zoom 100, new zoom 125, cursor X 200, HorizontalOffset
                    // 300. The correction is 250 − 200 = 50 and the new offset is 375 + 50 = 425.
                    // Content that sat at 500 now sits at 625, and 625 − 425 = 200, so it stays
                    // under the cursor.
                    var hOffsetCorrection = Math.Round(hOffsetVisible / previousZoom * Zoom, 2) - hOffsetVisible;
                    var vOffsetCorrection = Math.Round(vOffsetVisible / previousZoom * Zoom, 2) - vOffsetVisible;

                    _horizontalOffset = Math.Round(HorizontalOffset / previousZoom * Zoom, 2) + hOffsetCorrection;
                    _verticalOffset = Math.Round(VerticalOffset / previousZoom * Zoom, 2) + vOffsetCorrection;

                    FixScrollPosition();
                }
            }
            // Cleared after use so later zooms fall back to the live mouse position.
            OpeningPosition = null;
        }

        /// <summary>
        /// There seem to be an issue with the DocumentViewer scroll bar settings after zooming is performed.
        /// The following code acts as a workaround to correct the scroll offset once the scroll changed event is fired
        /// which subsequently causes the active scroll thumb to be set to the top instead of at the zoom point.
        /// </summary>
        private void FixScrollPosition()
        {
            // The summary above already gives the reason; removing before adding ensures
            // HandleChanged is subscribed at most once.
            var scrollViewer = GetScrollViewer();

            if (scrollViewer != null)
            {
                scrollViewer.ScrollChanged -= HandleChanged;
                scrollViewer.ScrollChanged += HandleChanged;
            }
        }

        /// <summary>
        /// Unsubscribes so the offsets are applied once. Negative targets are clamped to 0: zooming
        /// out from 100 to 80 at X 200 with offset 0 gives 0 + (160 − 200) = −40, which becomes 0.
        /// </summary>
        private void HandleChanged(object sender, ScrollChangedEventArgs e)
        {
            if (sender is ScrollViewer scrollViewer)
            {
                scrollViewer.ScrollChanged -= HandleChanged;
            }

            HorizontalOffset = Math.Max(_horizontalOffset, 0);
            VerticalOffset = Math.Max(_verticalOffset, 0);
        }
    }
}
