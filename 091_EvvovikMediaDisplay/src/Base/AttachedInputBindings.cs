using System.Windows;
using System.Windows.Input;

namespace Evvovik.MediaDisplay.Base
{
    /// <summary>
    /// Attached input bindings
    /// </summary>
    public abstract class AttachedInputBindings
    {
        /// <summary>
        /// Backing dependency property
        /// </summary>
        public static readonly DependencyProperty InputBindingsProperty = DependencyProperty.RegisterAttached(
            "InputBindingsDataProvider",
            typeof(InputBindingCollection),
            typeof(UIElement),
            new PropertyMetadata(InputBindingsProviderChanged));

        /// <summary>
        /// Gets the <see cref="InputBinding"/> added to <paramref name="element"/>
        /// </summary>
        /// <param name="element">The UIElement that the <see cref="InputBinding"/> will be applied to</param>
        /// <returns>The added <see cref="InputBinding"/> to <paramref name="element"/></returns>
        public static InputBindingCollection GetInputBindings(UIElement element)
        {
            return (InputBindingCollection)element.GetValue(InputBindingsProperty);
        }
        /// <summary>
        /// Sets the <see cref="InputBinding"/> to <paramref name="element"/>
        /// </summary>
        /// <param name="element">The UIElement that the <see cref="InputBinding"/> will be applied to</param>
        /// <param name="inputBindings">The added <see cref="InputBinding"/> to <paramref name="element"/></param>
        public static void SetInputBindings(UIElement element, InputBindingCollection inputBindings)
        {
            element.SetValue(InputBindingsProperty, inputBindings);
        }

        private static void InputBindingsProviderChanged(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            UIElement uiElement = element as UIElement;
            if (uiElement == null)
                return;

            // A null new value still reaches AddOrRemoveInputBindings, which then only clears
            // the bindings.
            InputBindingCollection inputBindingCollection = (InputBindingCollection)args.NewValue;
            AddOrRemoveInputBindings(uiElement, inputBindingCollection);

            // Each change adds a new handler and never removes the old one. Earlier collections
            // therefore come back on later visibility changes, and the last handler to run decides
            // what remains.
            uiElement.IsVisibleChanged += (o, e) => OnIsVisibleChanged(uiElement, inputBindingCollection);
        }

        private static void OnIsVisibleChanged(UIElement element, InputBindingCollection inputBindings)
        {
            AddOrRemoveInputBindings(element, inputBindings);
        }

        private static void AddOrRemoveInputBindings(object element, InputBindingCollection inputBindings)
        {
            UIElement uiElement = (UIElement)element;

            // Clearing removes every input binding on the element, including ones that were not
            // added through this property.
            uiElement.InputBindings.Clear();
            // Bindings are present only while the element is visible, so shortcuts for a hidden
            // element do not fire.
            if (uiElement.IsVisible && inputBindings != null)
            {
                uiElement.InputBindings.AddRange(inputBindings);
            }
        }
    }
}
