using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Evvovik.Sidexis.Presentation.Common
{
    /// <summary>
    /// Auto watermark textbox.
    /// </summary>
    public abstract class GhostTextExtender
    {
        private static readonly DependencyProperty ghostTextProperty;

        /// <summary>
        /// Property registering the text extender.
        /// </summary>
        public static DependencyProperty GhostTextProperty
        {
            get { return ghostTextProperty; }
        }

        /// <summary>
        /// Gets the text from the given atteched object. This method is the getter, which you have to implement so you are able
        /// to bind Text property with your target object.
        /// </summary>
        /// <param name="textBox">The adorned (attached) TextBox object.</param>
        /// <returns>String that is shown as watermark.</returns>
        public static object GetGhostText(TextBox textBox)
        {
            return textBox?.GetValue(GhostTextProperty);
        }

        /// <summary>
        /// Sets the text to the given DependencyObject. You have to implement this for applying the bindings with your target
        /// object.
        /// </summary>
        /// <param name="textBox">The adorned (attached) TextBox object.</param>
        /// <param name="ghostText">The source property from your viewmodel.</param>
        public static void SetGhostText(TextBox textBox, object ghostText)
        {
            if (textBox == null)
                return;

            textBox.SetValue(GhostTextProperty, ghostText);
        }

        /// <summary>
        /// Static constructor for registering properties.
        /// </summary>
        static GhostTextExtender()
        {
            // Registered as object rather than string so the hint can be any content the adorner
            // accepts. The null default means nothing is shown until a value is set.
            ghostTextProperty = DependencyProperty.RegisterAttached(
                name: "GhostText",
                propertyType: typeof(object),
                ownerType: typeof(GhostTextExtender),
                defaultMetadata: new FrameworkPropertyMetadata(defaultValue: null, propertyChangedCallback: RaiseGhostTextChanged));
        }

        /// <summary>
        /// Raises when text property changed. This function provides all of the overlay visibility logic.
        /// </summary>
        /// <param name="dependencyObject">The dependency object (which is actually a TextBox, in this context).</param>
        /// <param name="e">Event argument containing the value of new bound property.</param>
        private static void RaiseGhostTextChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            // The property can be attached to any DependencyObject, but only a TextBox gets the
            // show and hide logic. On anything else the value is stored and ignored.
            if (!(dependencyObject is TextBox textBox))
                return;

            // Handlers are attached on every change of GhostText and never detached, so each new
            // value adds another subscription. A second show call then replaces the adorner
            // already shown.
            textBox.Loaded += HandleShowing;
            textBox.LostFocus += HandleShowing;
            textBox.TextChanged += HandleShowing;
            textBox.GotFocus += HandleHiding;
            textBox.IsVisibleChanged += HandleIsVisibleChanged;
        }

        /// <summary>
        /// Removes the decorator from the AdornerLayer.
        /// </summary>
        /// <param name="textBox">TextBox of which decorator will be removed.</param>
        private static void HideGhostText(TextBox textBox)
        {
            var adornerLayer = AdornerLayer.GetAdornerLayer(textBox);

            if (adornerLayer == null)
                return;

            var adorners = adornerLayer.GetAdorners(textBox);

            if (adorners == null)
                return;

            // Only GhostTextAdorner instances are removed, so any other adorners on the same box
            // stay in place. Collapsing first hides it even if removal is deferred.
            foreach (var adorner in adorners.OfType<GhostTextAdorner>())
            {
                adorner.Visibility = Visibility.Collapsed;
                adornerLayer.Remove(adorner);
            }
        }

        /// <summary>
        /// Shows the adorner if AdornerLayer can be found.
        /// </summary>
        /// <param name="textBox">System.Windows.Controls.TextBox to show decoration.</param>
        private static void ShowGhostText(TextBox textBox)
        {
            // Before the box is in a visual tree with an AdornerLayer, this returns null and the
            // hint is skipped. The Loaded and IsVisibleChanged handlers give it another chance
            // later.
            var adornerLayer = AdornerLayer.GetAdornerLayer(textBox);

            if (adornerLayer == null)
                return;

            // Any existing ghost adorner is removed before a new one is added, so at most one is
            // shown and it always carries the current hint.
            HideGhostText(textBox);
            adornerLayer.Add(new GhostTextAdorner(textBox, GetGhostText(textBox)));
        }

        /// <summary>
        /// Routed event handler for showing ghost text.
        /// </summary>
        /// <param name="sender">The sender of this event.</param>
        /// <param name="e">Event args.</param>
        private static void HandleShowing(object sender, object e)
        {
            PerformGhostTextHandling(sender as TextBox, true);
        }

        /// <summary>
        /// Routed event handler for hiding ghost text.
        /// </summary>
        /// <param name="sender">The sender of this event.</param>
        /// <param name="e">Event args.</param>
        private static void HandleHiding(object sender, object e)
        {
            PerformGhostTextHandling(sender as TextBox, false);
        }

        /// <summary>
        /// Routed event handling visibility changed of the element showing ghost text.
        /// </summary>
        /// <param name="sender">The sender of this event.</param>
        /// <param name="e">Event args.</param>
        private static void HandleIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox == null)
                return;

            // Only the transition to visible is handled, because the layer may not have existed
            // while hidden. Becoming hidden needs no action.
            if (textBox.IsVisible)
            {
                PerformGhostTextHandling(textBox, true);
            }
        }

        /// <summary>
        /// Performs to handle whenever ghost text should be shown or hidden.
        /// </summary>
        /// <param name="textBox">System.Windows.Controls.TextBox to show decoration.</param>
        private static void PerformGhostTextHandling(TextBox textBox, bool show)
        {
            if (textBox == null)
                return;

            // Whitespace-only text counts as empty, so "   " still shows the hint. Focus always
            // wins: a focused box never shows it, even when it is empty.
            if (show && string.IsNullOrWhiteSpace(textBox.Text) && !textBox.IsFocused)
                ShowGhostText(textBox);
            else
                HideGhostText(textBox);
        }
    }
}
