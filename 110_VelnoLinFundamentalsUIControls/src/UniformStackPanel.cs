/*
 * Stacks children like a StackPanel, with two options: give every child the same extent along the
 * stacking direction, and hide children that do not fit whole. Measuring equalizes the sizes first
 * and then uses the base stack measure. Arranging lets the base place the children, then checks
 * each child's layout slot against the arranged bounds and sets its Visibility. It numbers the
 * fully shown children through a read-only attached position and shrinks the reported size to
 * them. The next measure undoes the Visibility written during arrange, and so does turning the
 * hide option off.
 */
namespace VelnoLin.Fundamentals.UI.Controls
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;


    public class UniformStackPanel : StackPanel
    {
        public static readonly DependencyProperty UniformSizeOnProperty;
        public static readonly DependencyProperty ShowOnlyFullChildProperty;

        /// <summary>
        /// The key keeps the position read-only to outside code; only SetLogicalPosition writes it,
        /// and GetLogicalPosition reads it.
        /// </summary>
        private static readonly DependencyPropertyKey LogicalPositionPropertyKey;
        public static readonly DependencyProperty LogicalPositionProperty;

        public UniformStackPanel()
        {
        }

        public bool UniformSizeOn
        {
            get => (bool)this.GetValue(UniformSizeOnProperty);
            set => this.SetValue(UniformSizeOnProperty, value);
        }

        public bool ShowOnlyFullChild
        {
            get => (bool)this.GetValue(ShowOnlyFullChildProperty);
            set => this.SetValue(ShowOnlyFullChildProperty, value);
        }

        /// <summary>
        /// Returns the child's index among fully shown children as numbered in the last arrange, or
        /// -1 when the child was hidden or collapsed there.
        /// </summary>
        public static int GetLogicalPosition(DependencyObject dependencyObject)
        {
            return (int)dependencyObject.GetValue(LogicalPositionProperty);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // Dropping the Visibility set during the last arrange lets children hidden there be
            // measured again and reappear when more space becomes available.
            if (this.ShowOnlyFullChild)
            {
                foreach (var child in this.Children)
                {
                    ((UIElement)child).InvalidateProperty(VisibilityProperty);
                }
            }

            var maxWidth = 0.0;
            var maxHeight = 0.0;
            foreach (UIElement child in this.Children)
            {
                // Clearing the local size in the stacking direction before measuring lets the
                // child report its natural extent instead of the width or height forced on it by
                // the previous pass.
                if (this.UniformSizeOn)
                {
                    if (this.Orientation == Orientation.Horizontal)
                    {
                        child.ClearValue(WidthProperty);
                    }
                    else
                    {
                        child.ClearValue(HeightProperty);
                    }
                }

                child.Measure(availableSize);

                if (!this.UniformSizeOn)
                {
                    continue;
                }

                var desiredSize = child.DesiredSize;
                if (!double.IsInfinity(desiredSize.Width) && !double.IsNaN(desiredSize.Width))
                {
                    maxWidth = Math.Max(desiredSize.Width, maxWidth);
                }

                if (!double.IsInfinity(desiredSize.Height) && !double.IsNaN(desiredSize.Height))
                {
                    maxHeight = Math.Max(desiredSize.Height, maxHeight);
                }

                // The running maximum is written to every child after each child is measured, so
                // the last write holds the largest extent. For horizontal widths 40, 60 and 50,
                // the children get 40, then 60, then stay at 60. SetCurrentValue leaves any
                // binding or style on the property in place.
                foreach (var element in this.Children.OfType<FrameworkElement>())
                {
                    if (this.Orientation == Orientation.Horizontal)
                    {
                        element.SetCurrentValue(WidthProperty, maxWidth);
                    }
                    else
                    {
                        element.SetCurrentValue(HeightProperty, maxHeight);
                    }
                }
            }

            // The base stack measure then sizes the panel from the equalized children.
            return base.MeasureOverride(availableSize);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var arrangedSize = base.ArrangeOverride(finalSize);

            if (!this.ShowOnlyFullChild)
            {
                return arrangedSize;
            }

            var logicalPosition = 0;
            var finalRect = new Rect(0, 0, arrangedSize.Width, arrangedSize.Height);
            foreach (var child in this.Children.OfType<FrameworkElement>())
            {
                var childLayoutSlot = LayoutInformation.GetLayoutSlot(child);

                // A child that is already collapsed stays collapsed; otherwise it is hidden when
                // its slot is not wholly inside the arranged bounds. With three children where
                // only the third slot crosses the edge, the positions become 0, 1 and -1.
                var visibility = child.Visibility == Visibility.Collapsed ? Visibility.Collapsed : !finalRect.Contains(childLayoutSlot) ? Visibility.Hidden : Visibility.Visible;

                child.SetCurrentValue(VisibilityProperty, visibility);

                if (visibility != Visibility.Visible)
                {
                    SetLogicalPosition(child, -1);
                }
                else
                {
                    SetLogicalPosition(child, logicalPosition++);
                }
            }

            // The reported size replaces the stacking extent with the sum of the shown children's
            // slots.
            return this.SizeToFullChild(finalSize);
        }

        private static void SetLogicalPosition(DependencyObject dependencyObject, int value)
        {
            dependencyObject.SetValue(LogicalPositionPropertyKey, value);
        }

        private static void ShowOnlyFullChildPropertyChanged(object d, DependencyPropertyChangedEventArgs e)
        {
            // Switching the option on requests a redraw; switching it off restores the children's
            // own Visibility.
            var panel = (UniformStackPanel)d;
            if ((bool)e.NewValue)
            {
                panel.InvalidateVisual();
            }
            else
            {
                foreach (var child in panel.Children)
                {
                    ((UIElement)child).InvalidateProperty(VisibilityProperty);
                }

                panel.InvalidateMeasure();
            }
        }

        private Size SizeToFullChild(Size finalSize)
        {
            if (this.Orientation == Orientation.Horizontal)
            {
                // Only children whose IsVisible is true are counted, so hidden and collapsed ones
                // add nothing. The cross extent is kept from finalSize.
                var childrenWidth = this.Children.OfType<FrameworkElement>().Cast<FrameworkElement>().Where(child => child.IsVisible).Select(child => LayoutInformation.GetLayoutSlot(child)).Select(layoutRect => layoutRect.Width).Sum();

                finalSize = new Size(childrenWidth, finalSize.Height);
            }
            else
            {
                var childrenHeight = this.Children.OfType<FrameworkElement>().Cast<FrameworkElement>().Where(child => child.IsVisible).Select(child => LayoutInformation.GetLayoutSlot(child)).Select(layoutRect => layoutRect.Height).Sum();

                finalSize = new Size(finalSize.Width, childrenHeight);
            }

            return finalSize;
        }
    }
}
