using System.Windows;
using System.Windows.Controls;

namespace Evvovik.MediaDisplay.Base
{
    /// <summary>
    /// An element editor that handles editing an element on a media frame
    /// </summary>
    public abstract class ElementEditor : Control
    {
        /// <summary>
        /// Dependency property to <see cref="AdornedElement"/>
        /// </summary>
        public static readonly DependencyProperty AdornedElementProperty = DependencyProperty.Register("AdornedElement", typeof(UIElement), typeof(ElementEditor));

        /// <summary>
        /// Gets or sets the element to be adorned,
        /// </summary>
        public UIElement AdornedElement
        {
            // The element is stored as a dependency property, so it can be bound or styled, and it
            // may be null until it is set.
            get => (UIElement)GetValue(AdornedElementProperty);
            set => SetValue(AdornedElementProperty, value);
        }

        /// <summary>
        /// Routed event <see cref="ElementEdited"/>
        /// </summary>
        public static readonly RoutedEvent ElementEditedEvent
            = EventManager.RegisterRoutedEvent("ElementEdited", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ElementEditor));
        /// <summary>
        /// Gets fired when the underlying element was edited
        /// </summary>
        public event RoutedEventHandler ElementEdited
        {
            // Handlers go through the routed event system, so they also receive ElementEdited
            // bubbling up from editors nested below this one.
            add => AddHandler(ElementEditedEvent, value);
            remove => RemoveHandler(ElementEditedEvent, value);
        }

        /// <summary>
        /// Constructs a new instance of the <see cref="ElementEditor"/> class
        /// </summary>
        protected ElementEditor()
        {
        }
    }
}
