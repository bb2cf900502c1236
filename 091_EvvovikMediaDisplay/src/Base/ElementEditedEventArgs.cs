using System.Windows;

namespace Evvovik.MediaDisplay.Base
{
    /// <summary>
    /// Arguments used when an element is edited on a media frame
    /// </summary>
    public class ElementEditedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Constructs a new instance of the <see cref="ElementEditedEventArgs"/> class
        /// </summary>
        /// <param name="routedEvent">Event that is raised.</param>
        public ElementEditedEventArgs(RoutedEvent routedEvent) : base(routedEvent) { }
    }
}
