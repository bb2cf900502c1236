using System.Windows;
using System.Windows.Controls;

namespace VelnoLin.Shell.Docking
{
    /// <summary>
    /// The icon button of a dockable view: a click raises the bubbling <see cref="ClickedEvent"/>,
    /// which the views inside the button may also raise to open the docked content.
    /// </summary>
    public class DockableViewIconButton : Button
    {
        public static readonly RoutedEvent ClickedEvent = EventManager.RegisterRoutedEvent(
            "Clicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DockableViewIconButton));

        public event RoutedEventHandler Clicked
        {
            add { AddHandler(ClickedEvent, value); }
            remove { RemoveHandler(ClickedEvent, value); }
        }

        protected override void OnClick()
        {
            base.OnClick();
            RaiseEvent(new RoutedEventArgs(ClickedEvent, this));
        }
    }
}
