/*
 * Abstract base control for editors that work on an adorned element. It keeps that element in a
 * dependency property and exposes ElementEdited as a bubbling routed event, so ancestors of a
 * subclass can react when it raises the event.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;

namespace Evvovik.Presentation.MediaDisplay.Base
{
    public abstract class ElementEditor : Control
    {
        #region Events

        /// <summary>
        /// The add and remove accessors go straight to the routed event system, so handlers
        /// attached here also receive the event when it is raised by any subclass.
        /// </summary>
        public event RoutedEventHandler ElementEdited
        {
            add => AddHandler(ElementEditedEvent, value);
            remove => RemoveHandler(ElementEditedEvent, value);
        }

        #endregion //Events

        #region DependencyProperties

        public static readonly DependencyProperty AdornedElementProperty = DependencyProperty.Register("AdornedElement", typeof(UIElement), typeof(ElementEditor), new PropertyMetadata(null));

        public static readonly RoutedEvent ElementEditedEvent = EventManager.RegisterRoutedEvent("ElementEdited", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ElementEditor));

        #endregion //DependencyProperties

        public UIElement AdornedElement
        {
            get => (UIElement)GetValue(AdornedElementProperty);
            set => SetValue(AdornedElementProperty, value);
        }
    }
}
