/*
 * A WPF popup that raises bubbling opened and closed routed events on its placement target, gives
 * focus back to that target on closing, and marks as handled the mouse press that closes it. Each
 * override runs the base behaviour first and then reacts to its result.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace VelnoLin.Fundamentals.UI.Controls.Docking
{
    public class DockableViewPopup : Popup
    {
        public static readonly RoutedEvent PopupClosedEvent;

        public static readonly RoutedEvent PopupOpenedEvent;

        public DockableViewPopup()
        {
        }

        public event RoutedEventHandler PopupClosed
        {
            add => AddHandler(PopupClosedEvent, value);
            remove => RemoveHandler(PopupClosedEvent, value);
        }

        public event RoutedEventHandler PopupOpened
        {
            add => AddHandler(PopupOpenedEvent, value);
            remove => RemoveHandler(PopupOpenedEvent, value);
        }

        static DockableViewPopup()
        {
            PopupOpenedEvent = EventManager.RegisterRoutedEvent(nameof(PopupOpened), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DockableViewPopup));
            PopupClosedEvent = EventManager.RegisterRoutedEvent(nameof(PopupClosed), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DockableViewPopup));
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            RaiseClosedEvent();
            // Focus goes back to the element the popup was anchored to; with no placement target,
            // nothing is focused.
            if (PlacementTarget != null)
            {
                PlacementTarget.Focus();
                Keyboard.Focus(PlacementTarget);
            }
        }

        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
            RaiseOpenedEvent();
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // IsOpen is read before the base handler runs: open before and closed after means this
            // press closed the popup, so it is marked handled.
            var isOpen = IsOpen;
            base.OnPreviewMouseLeftButtonDown(e);
            if (isOpen && !IsOpen)
            {
                e.Handled = true;
            }
        }

        protected override void OnPreviewMouseRightButtonDown(MouseButtonEventArgs e)
        {
            // Same open-before, closed-after test as for the left button.
            var isOpen = IsOpen;
            base.OnPreviewMouseRightButtonDown(e);
            if (isOpen && !IsOpen)
            {
                e.Handled = true;
            }
        }

        private void RaiseClosedEvent()
        {
            var routedEventArgs = new RoutedEventArgs(PopupClosedEvent);
            // Raised on the placement target, not on the popup, so it bubbles up through the
            // target's ancestors; with no target, nothing is raised.
            PlacementTarget?.RaiseEvent(routedEventArgs);
        }

        private void RaiseOpenedEvent()
        {
            var routedEventArgs = new RoutedEventArgs(PopupOpenedEvent);
            PlacementTarget?.RaiseEvent(routedEventArgs);
        }
    }
}
