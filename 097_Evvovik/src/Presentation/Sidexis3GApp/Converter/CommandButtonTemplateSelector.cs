/*
 * Picks the WPF data template for a menu bar button. Items that aren't a CommandViewModel wrapping
 * an IOwsCommand get no template. The window-mode toggle and help commands get their own
 * application resources, and every other command falls back to the general menu bar item template.
 */
using VelnoLin.Tools.Commands.Contracts;
using System.Windows;
using System.Windows.Controls;

namespace Evvovik.Presentation.Sidexis3GApp.Converter
{
    public class CommandButtonTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (!(item is CommandViewModel commandVm))
            {
                return null;
            }

            if (!(commandVm.Command is IOwsCommand command))
            {
                return null;
            }

            DataTemplate template = null;
            if (command.Key == "Sidexis3GWindowModeToggle")
            {
                template = Application.Current.TryFindResource("Sidexis_ToggleWindowsStyleMenuBarItem") as DataTemplate;
            }
            else if (command.Key == "HelpChoice")
            {
                template = Application.Current.TryFindResource("Sidexis_HelpMenuBarItem") as DataTemplate;
            }

            // The fallback is also used when the resource lookup for one of the special keys finds
            // nothing.
            return template ?? Application.Current.TryFindResource("Sidexis_MenuBarItem") as DataTemplate;
        }
    }
}
