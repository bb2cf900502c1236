/*
 * Picks a WPF data template for an item by using the item's runtime type as the resource key. If
 * no template matches, it falls back to the DefaultResourceKey resource.
 */
using System.Windows;
using System.Windows.Controls;

// ReSharper disable LocalizableElement

namespace Evvovik.MediaDisplay.Widgets.ObjectBrowser.Widget
{
    public class TypeMappedTemplateSelector : DataTemplateSelector
    {
        public string DefaultResourceKey { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (container is FrameworkElement fe && item != null)
            {
                // The Type object itself is the key, so only a template keyed by the exact runtime
                // type matches, not one keyed by a base type.
                if (fe.TryFindResource(item.GetType()) is DataTemplate template)
                    return template;

                if (!string.IsNullOrWhiteSpace(DefaultResourceKey))
                    return fe.TryFindResource(DefaultResourceKey) as DataTemplate;
            }

            // No template is chosen when the container isn't a FrameworkElement, the item is null,
            // or no fallback key is set.
            return null;
        }
    }
}
