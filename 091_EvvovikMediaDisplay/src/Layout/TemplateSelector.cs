using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Evvovik.MediaDisplay.Layout
{
    /// <summary>
    /// A <see cref="ItemsControl"/> for wrapping each item in the collection in a content presenter and returning that wrapper instead of the default wrapper.
    /// </summary>
    public class TemplateSelector : ItemsControl
    {
        #region Constructors
        static TemplateSelector()
        {
            // Points the default style lookup at this type, so a theme style keyed by
            // TemplateSelector applies instead of the ItemsControl style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TemplateSelector), new FrameworkPropertyMetadata(typeof(TemplateSelector)));
        }
        #endregion

        #region Methods
        /// <summary>
        /// Creates or identifies the element used to display a given item.
        /// </summary>
        /// <returns>The Content Presenter to display in the container.</returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            // Each item is wrapped in a bare ContentPresenter, so the item template is shown
            // without any ListBoxItem-style selection chrome.
            var result = new ContentPresenter();
            // The handler is attached per container, because containers are created each time an
            // item is generated.
            result.MouseDown += ItemMouseDown;
            return result;
        }

        /// <summary>
        /// Undoes the effects of the preparation of the specified element for the specified item.
        /// </summary>
        /// <param name="element">Element used to display the specified item.</param>
        /// <param name="item">Specified item.</param>
        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            if (element is ContentPresenter result)
                result.MouseDown += ItemMouseDown;

            base.ClearContainerForItemOverride(element, item);
        }

        #endregion

        #region Events
        /// <summary>
        /// Mouse down event handler for items that are displayed in the control.
        /// </summary>
        private void ItemMouseDown(object sender, MouseButtonEventArgs e)
        {
        }
        #endregion
    }
}
