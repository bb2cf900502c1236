/*
 * Routed event arguments that carry only the routed event being raised.
 */
using System.Windows;

namespace Evvovik.Presentation.MediaDisplay.Base
{
    public class ElementEditedEventArgs : RoutedEventArgs
    {
        public ElementEditedEventArgs(RoutedEvent routedEvent)
            : base(routedEvent)
        {
        }
    }
}
