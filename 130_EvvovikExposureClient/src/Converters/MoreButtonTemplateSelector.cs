/*
 * Picks the data template for a ButtonViewModel. A button whose Text is "..." gets the
 * application's more-button template, and every other button gets the plain one.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Evvovik.Exposure.Client.ViewModels;
 
namespace Evvovik.Exposure.Client.Converters
{
    public class MoreButtonTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var element = container as FrameworkElement;
            var button = item as ButtonViewModel;

            if (element == null)
                return null;

            if (button == null)
                return null;

            DataTemplate template = null;

            if ((string)button.Text == "...")
            {
                template = Application.Current.TryFindResource("Sidexis_MoreButtonDataTemplate") as DataTemplate;
            }

            // This fallback also covers "..." buttons when the more-button resource is missing, so
            // null comes back only when neither resource exists.
            if (template == null)
            {
                template = Application.Current.TryFindResource("Sidexis_NoneMoreButtonTemplate") as DataTemplate;
            }

            return template;
        }
    }
}
