/*
 * Attached boolean property that keeps a ScrollViewer's vertical offset on whole pixels. Turning
 * it on attaches a weak ScrollChanged handler through the property-changed callback, and turning
 * it off removes that handler. After each scroll change, the handler rounds a fractional offset
 * and scrolls to the rounded value.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Evvovik.Sidexis.Presentation.Common.Helpers
{
    public class StraightPixelScrollHelper
    {
        /// <summary>
        /// The registered name differs from the usual pattern because it keeps the "Property"
        /// suffix, yet the Get and Set accessors still pair with this field.
        /// </summary>
        public static readonly DependencyProperty StraightPixelScrollerProperty = DependencyProperty.RegisterAttached(
            name: "StraightPixelScrollerProperty",
            propertyType: typeof(bool),
            ownerType: typeof(StraightPixelScrollHelper),
            defaultMetadata: new PropertyMetadata(defaultValue: false, propertyChangedCallback: HandleStraightPixelScrollerProperty));

        public static bool GetStraightPixelScrollerProperty(DependencyObject obj)
        {
            return (bool)obj.GetValue(dp: StraightPixelScrollerProperty);
        }

        public static void SetStraightPixelScrollerProperty(DependencyObject obj, bool value)
        {
            obj.SetValue(dp: StraightPixelScrollerProperty, value: value);
        }

        /// <summary>
        /// Objects other than a ScrollViewer are ignored, so setting the property on them has no
        /// effect.
        /// </summary>
        private static void HandleStraightPixelScrollerProperty(object d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ScrollViewer scrollViewer)
            {
                // Removing before adding keeps one subscription even when the property changes
                // repeatedly. The handler is attached again only when the new value is true.
                WeakEventManager<ScrollViewer, ScrollChangedEventArgs>.RemoveHandler(
                    source: scrollViewer,
                    eventName: nameof(ScrollViewer.ScrollChanged),
                    handler: HandleScrollChanged);
                if (e.NewValue is bool enabled && enabled)
                {
                    WeakEventManager<ScrollViewer, ScrollChangedEventArgs>.AddHandler(
                        source: scrollViewer,
                        eventName: nameof(ScrollViewer.ScrollChanged),
                        handler: HandleScrollChanged);
                }
            }
        }

        /// <summary>
        /// The second parameter is typed as object and is never read, since only the sender's
        /// offset is needed.
        /// </summary>
        private static void HandleScrollChanged(object sender, object e)
        {
            if (sender is ScrollViewer scrollViewer)
            {
                double verticalOffset = scrollViewer.VerticalOffset;
                // A NaN or infinite offset cannot be rounded into a usable position, so it is left
                // alone.
                if (double.IsNaN(d: verticalOffset) || double.IsInfinity(d: verticalOffset))
                {
                    return;
                }

                // Math.Round uses banker's rounding by default, so 12.5 becomes 12 and 13.5
                // becomes 14.
                double roundedOffset = Math.Round(a: verticalOffset);
                if (verticalOffset != roundedOffset)
                {
                    // Scrolling raises ScrollChanged again, but the new offset is already whole,
                    // so the comparison above ends the cycle after one step.
                    scrollViewer.ScrollToVerticalOffset(offset: roundedOffset);
                }
            }
        }
    }
}
