using VelnoLin.Fundamentals.UI.Controls.Common;
using VelnoLin.Fundamentals.UI.Controls.Docking;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace VelnoLin.Fundamentals.UI.Controls.Helper
{
    /// <summary>
    /// Fix for nested scroll ViewerMouseWheel issue from: "http://www.codeproject.com/Articles/140255/MVVM-Ribbon-with-Docking-and-Theming"
    /// </summary>
    /// <example>
    /// Fix scrolling is attached to a scroller viewer e.g.
    /// <![CDATA[
    /// <ScrollViewer Helpers:ScrollViewerHelper.FixScrolling="True" HorizontalScrollBarVisibility="Auto" VerticalScrollBarVisibility="Auto" Padding="2" ...>
    ///    <.../>
    /// </ScrollViewer>
    /// ]]>
    /// </example>
    public abstract class ScrollViewerHelper
    {
        /// <summary>Identifies the FixScrolling dependency property.</summary>
        public static readonly DependencyProperty FixScrollingProperty =
            DependencyProperty.RegisterAttached("FixScrolling", typeof(bool), typeof(ScrollViewerHelper), new FrameworkPropertyMetadata(false, OnFixScrollingPropertyChanged));

        private static readonly List<MouseWheelEventArgs> ReentrantList = new List<MouseWheelEventArgs>();

        /// <summary>Gets the value of the FixScrolling dependency property.</summary>
        /// <param name="obj">The object to retreive property value from.</param>
        /// <returns>Value of the FixScrolling property.</returns>
        public static bool GetFixScrolling(DependencyObject obj) => (bool)obj.GetValue(FixScrollingProperty);

        /// <summary>
        /// Handles special scrolling behaviour when FixScrollingProperty is attached to a ScrollViewer.
        /// </summary>
        /// <param name="sender">The object in which the handler is attached.</param>
        /// <param name="e">Contains the old and new property values.</param>
        /// <exception cref="System.ArgumentException">The dependency property can only be attached to a ScrollViewer</exception>
        public static void OnFixScrollingPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only a ScrollViewer can host this behaviour, so any other target fails when the
            // value changes.
            if (sender is not ScrollViewer scrollViewer)
                throw new ArgumentException("The dependency property can only be attached to a ScrollViewer", "sender");

            if ((bool)e.NewValue)
                scrollViewer.PreviewMouseWheel += HandlePreviewMouseWheel;
            else
                scrollViewer.PreviewMouseWheel -= HandlePreviewMouseWheel;
        }

        /// <summary>Sets the value of the FixScrolling dependency property.</summary>
        /// <param name="obj">The object to set property value on.</param>
        /// <param name="value">New value of the property.</param>
        public static void SetFixScrolling(DependencyObject obj, bool value) => obj.SetValue(FixScrollingProperty, value);

        /// <summary>
        /// Handles the PreviewMouseWheel event of the ScrollViewer control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseWheelEventArgs" /> instance containing the event data.</param>
        private static void HandlePreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollViewer = sender as ScrollViewer;

            if (scrollViewer is null)
                return;

            // While a docked floating panel is open, the wheel is left to default handling and is
            // not passed outward.
            if (IsPopupOpen())
                return;
            
            if (e.OriginalSource is not FrameworkElement source)
                return;

            // The search starts at the element under the mouse, so the innermost enclosing
            // ScrollViewer is tried first.
            var scrollViewerNested = VisualTreeTools.TryFindLogicalParent<ScrollViewer>(source, scrollViewer);

            while (scrollViewerNested is not null)
            {
                if (CanScroll(scrollViewerNested, e.Delta))
                {
                    // Marking the preview as handled suppresses the original wheel event. A fresh
                    // MouseWheel is then raised on the viewer that can still move, so it scrolls
                    // in place of the one under the mouse.
                    e.Handled = true;
                    MouseWheelEventArgs newEventArgs = new(e.MouseDevice, e.Timestamp, e.Delta);
                    newEventArgs.RoutedEvent = Mouse.MouseWheelEvent;
                    newEventArgs.Source = scrollViewerNested;
                    scrollViewerNested.RaiseEvent(newEventArgs);
                    return;
                }

                // This viewer cannot move in the wheel's direction, so the search climbs to the
                // next enclosing one.
                source = scrollViewerNested;
                scrollViewerNested = VisualTreeTools.TryFindLogicalParent<ScrollViewer>(source, scrollViewer);
            }
        }

        /// <summary>
        /// Checks if specified ScrollViewer can process scrolling with provided value.
        /// </summary>
        /// <param name="scrollViewer">ScrollViewer instance for check.</param>
        /// <param name="delta">Scroll value for check.</param>
        /// <returns>True if ScrollViewer can be scrolled with specified value, otherwise false.</returns>
        private static bool CanScroll(ScrollViewer scrollViewer, int delta)
        {
            // When the viewport equals the extent, there is no content to scroll.
            if (scrollViewer.ViewportHeight == scrollViewer.ExtentHeight)
                return false;

            // A positive delta scrolls up, which is impossible at the top. A zero delta also stops
            // here when at the top.
            if (delta >= 0 && scrollViewer.VerticalOffset == 0)
                return false;

            // The 0.5 tolerance absorbs fractional layout sizes. For example, an extent of 300.2,
            // a viewport of 100 and an offset of 200 leave 0.2, which counts as the bottom, so
            // scrolling down is refused.
            if (scrollViewer.ExtentHeight - scrollViewer.ViewportHeight -
                scrollViewer.VerticalOffset < 0.5 && delta <= 0)
                return false;

            return true;
        }

        /// <summary>
        /// Determines whether a popup is open.
        /// </summary>
        /// <returns>True if a popup is open, otherwise false</returns>
        private static bool IsPopupOpen()
        {
            // Checks every window source whose root visual is parented by a DockableViewPopup and
            // reports whether any of them is open.
            return PresentationSource.CurrentSources
                .OfType<HwndSource>()
                .Select(x => x.RootVisual)
                .OfType<FrameworkElement>()
                .Select(x => x.Parent)
                .OfType<DockableViewPopup>()
                .Any(p => p.IsOpen);
        }
    }
}
