/*
 * Popup that re-raises its own opening and closing as bubbling routed events on its
 * PlacementTarget, so handlers on the target or its ancestors can react to it. On close it also
 * moves keyboard focus back to the target. The preview mouse overrides compare IsOpen before and
 * after the base handler. When that handler closed the popup, they mark the click handled so it
 * goes no further. Without a PlacementTarget, no event is raised and focus is left alone.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace CustomBootstrapper.Controls
{
    public class DockableViewPopup : Popup
    {
        /// <summary>
        /// Registered with this class as owner but raised on PlacementTarget, so listeners attach
        /// on the target or an element above it.
        /// </summary>
        public static readonly RoutedEvent PopupClosedEvent = EventManager.RegisterRoutedEvent(
                                 "PopupClosed",
                                 RoutingStrategy.Bubble,
                                 typeof(RoutedEventHandler),
                                 typeof(DockableViewPopup));

        public event RoutedEventHandler PopupClosed
        {
            add { AddHandler(PopupClosedEvent, value); }
            remove { RemoveHandler(PopupClosedEvent, value); }
        }

        public static readonly RoutedEvent PopupOpenedEvent = EventManager.RegisterRoutedEvent(
                                 "PopupOpened",
                                 RoutingStrategy.Bubble,
                                 typeof(RoutedEventHandler),
                                 typeof(DockableViewPopup));

        public event RoutedEventHandler PopupOpened
        {
            add { AddHandler(PopupOpenedEvent, value); }
            remove { RemoveHandler(PopupOpenedEvent, value); }
        }

        /// <summary>
        /// The base call runs first so the popup's own close handling finishes before the routed
        /// event and the focus change.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            RaiseClosedEvent();

            if (PlacementTarget != null)
            {
                PlacementTarget.Focus();
            }
        }

        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
            RaiseOpenedEvent();
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // IsOpen is read before the base call because that call may close the popup; comparing
            // both values picks out the click that closed it.
            bool wasOpen = IsOpen;

            base.OnPreviewMouseLeftButtonDown(e);

            if (wasOpen && !IsOpen)
            {
                e.Handled = true;
            }
        }

        protected override void OnPreviewMouseRightButtonDown(MouseButtonEventArgs e)
        {
            bool wasOpen = IsOpen;

            base.OnPreviewMouseRightButtonDown(e);

            if (wasOpen && !IsOpen)
            {
                e.Handled = true;
            }
        }

        private void RaiseClosedEvent()
        {
            if (PlacementTarget != null)
            {
                var newEventArgs = new RoutedEventArgs(PopupClosedEvent);
                PlacementTarget.RaiseEvent(newEventArgs);
            }
        }

        private void RaiseOpenedEvent()
        {
            if (PlacementTarget != null)
            {
                var newEventArgs = new RoutedEventArgs(PopupOpenedEvent);
                PlacementTarget.RaiseEvent(newEventArgs);
            }
        }
    }
}
