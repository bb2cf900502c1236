using System;
using System.Windows;
using System.Windows.Interactivity;

namespace VelnoLin.Presentation.Common.Behaviours
{
    /// <summary>
    /// Reports where its element's top-left corner stands relative to <see cref="RelativeElement"/>
    /// in <see cref="ObservedX"/> and <see cref="ObservedY"/> (bind them OneWayToSource), updated
    /// after each layout pass. Without a relative element the position is taken relative to the
    /// element's parent window.
    /// </summary>
    public class PositionObserverBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Both coordinates stay 0 until the element is first visible in a common visual tree.
        /// </summary>
        public static readonly DependencyProperty ObservedXProperty = DependencyProperty.Register(
            nameof(ObservedX), typeof(double), typeof(PositionObserverBehavior), new PropertyMetadata(0.0));

        public static readonly DependencyProperty ObservedYProperty = DependencyProperty.Register(
            nameof(ObservedY), typeof(double), typeof(PositionObserverBehavior), new PropertyMetadata(0.0));

        public static readonly DependencyProperty RelativeElementProperty = DependencyProperty.Register(
            nameof(RelativeElement), typeof(UIElement), typeof(PositionObserverBehavior), new PropertyMetadata(null, OnRelativeElementChanged));

        public double ObservedX
        {
            get { return (double)GetValue(ObservedXProperty); }
            set { SetValue(ObservedXProperty, value); }
        }

        public double ObservedY
        {
            get { return (double)GetValue(ObservedYProperty); }
            set { SetValue(ObservedYProperty, value); }
        }

        public UIElement RelativeElement
        {
            get { return (UIElement)GetValue(RelativeElementProperty); }
            set { SetValue(RelativeElementProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // LayoutUpdated fires after any layout pass, so moves caused by ancestors or siblings
            // are caught too.
            AssociatedObject.LayoutUpdated += OnLayoutUpdated;
            // May return early when the element is not yet visible. A later layout pass fills in
            // the values.
            UpdatePosition();
        }

        protected override void OnDetaching()
        {
            // Unsubscribing stops updates after detach and drops the element's reference to this
            // behavior.
            AssociatedObject.LayoutUpdated -= OnLayoutUpdated;
            base.OnDetaching();
        }

        private static void OnRelativeElementChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((PositionObserverBehavior)sender).UpdatePosition();
        }

        private void OnLayoutUpdated(object sender, EventArgs args)
        {
            UpdatePosition();
        }

        private void UpdatePosition()
        {
            var element = AssociatedObject;
            // Hidden, collapsed or unloaded elements keep their last reported position.
            if (element == null || !element.IsVisible)
            {
                return;
            }

            // Window.GetWindow is null for an element outside any window.
            var relativeTo = RelativeElement ?? Window.GetWindow(element);
            // Positions can only be compared within one visual tree.
            if (relativeTo == null || element.FindCommonVisualAncestor(relativeTo) == null)
            {
                return;
            }

            // Translating the origin gives the top-left offset in device-independent units. For
            // example, 10 right and 20 down yields (10, 20).
            var position = element.TranslatePoint(new Point(0, 0), relativeTo);
            // Values are written only on change, so bindings are not notified on every layout
            // pass.
            if (!ObservedX.Equals(position.X))
            {
                ObservedX = position.X;
            }

            if (!ObservedY.Equals(position.Y))
            {
                ObservedY = position.Y;
            }
        }
    }
}
