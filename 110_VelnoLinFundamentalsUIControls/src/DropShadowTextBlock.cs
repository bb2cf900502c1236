/*
 * A text control whose shadow is positioned by ShadowMargin, with ShadowOffset, Text,
 * ShadowColorBrush and ArrangeElement as dependency properties. Setting ShadowOffset rewrites
 * ShadowMargin as an equal left and top inset, and setting ArrangeElement copies that element's
 * MaxWidth onto this control. Both links run only through change callbacks, so they act once at
 * assignment and are not kept in sync afterwards.
 */
using VelnoLin.Fundamentals.UI.Controls.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace VelnoLin.Fundamentals.UI.Controls
{
    public class DropShadowTextBlock : Control
    {
        public static readonly DependencyProperty TextProperty =
            DependencyPropertyUtil.Register(
                (DropShadowTextBlock dp) => dp.Text,
                string.Empty,
                OnTextChanged
            );

        /// <summary>
        /// No default is given, so the property starts as null and the MaxWidth copy never runs
        /// until an element is assigned.
        /// </summary>
        public static readonly DependencyProperty ArrangeElementProperty =
            DependencyPropertyUtil.Register(
                (DropShadowTextBlock dp) => dp.ArrangeElement,
                ArrangeElementChanged
            );

        /// <summary>
        /// The default of 1 matches the default ShadowMargin of (1,1,0,0), because the change
        /// callback does not run for the initial default value.
        /// </summary>
        public static readonly DependencyProperty ShadowOffsetProperty =
            DependencyPropertyUtil.Register(
                (DropShadowTextBlock dp) => dp.ShadowOffset,
                1,
                ShadowOffsetChanged
            );

        /// <summary>
        /// Can be set on its own, but any later ShadowOffset change overwrites it; setting it does
        /// not update ShadowOffset.
        /// </summary>
        public static readonly DependencyProperty ShadowMarginProperty =
            DependencyPropertyUtil.Register(
                (DropShadowTextBlock dp) => dp.ShadowMargin,
                new Thickness(1, 1, 0, 0)
            );

        /// <summary>
        /// Defaults to a black brush.
        /// </summary>
        public static readonly DependencyProperty ShadowColorBrushProperty =
            DependencyProperty.Register(
                "ShadowColorBrush",
                typeof(Brush),
                typeof(DropShadowTextBlock),
                new PropertyMetadata(Brushes.Black)
            );

        static DropShadowTextBlock()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DropShadowTextBlock), new FrameworkPropertyMetadata(typeof(DropShadowTextBlock)));
        }

        public FrameworkElement ArrangeElement
        {
            get { return (FrameworkElement)GetValue(ArrangeElementProperty); }
            set { SetValue(ArrangeElementProperty, value); }
        }

        public int ShadowOffset
        {
            get { return (int)GetValue(ShadowOffsetProperty); }
            set { SetValue(ShadowOffsetProperty, value); }
        }

        public Thickness ShadowMargin
        {
            get { return (Thickness)GetValue(ShadowMarginProperty); }
            set { SetValue(ShadowMarginProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public Brush ShadowColorBrush
        {
            get { return (Brush)GetValue(ShadowColorBrushProperty); }
            set { SetValue(ShadowColorBrushProperty, value); }
        }

        private static void OnTextChanged(DropShadowTextBlock dp, string oldValue, string newValue)
        {
        }

        /// <summary>
        /// The width is copied only at the moment of assignment, so later changes to the element's
        /// MaxWidth are not followed. Assigning null leaves the current MaxWidth unchanged.
        /// </summary>
        private static void ArrangeElementChanged(DropShadowTextBlock dp, FrameworkElement oldValue, FrameworkElement newValue)
        {
            if (newValue != null)
            {
                dp.MaxWidth = newValue.MaxWidth;
            }
        }

        private static void ShadowOffsetChanged(DropShadowTextBlock dp, int oldValue, int newValue)
        {
            // For example, an offset of 3 gives a margin of (3,3,0,0), moving the shadow 3 units
            // right and down. Any ShadowMargin set earlier is replaced.
            dp.ShadowMargin = new Thickness(newValue, newValue, 0, 0);
        }
    }
}
