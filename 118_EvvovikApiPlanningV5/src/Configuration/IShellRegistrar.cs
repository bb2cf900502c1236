using System;
using System.Windows;

namespace Evvovik.Api.Planning.V5.Configuration
{
    /// <summary>
    /// Adds an extension's entries to the program's shell: about dialog, help and closing action.
    /// </summary>
    public interface IShellRegistrar
    {
        void RegisterAboutDialog(string menuEntryText, bool canContentScroll, Func<UIElement> dialogControlFactory);

        void RegisterStaticHelpItem(string menuItemTitle, string helpFileName);

        /// <summary>
        /// An action run (for at most two seconds) when the program closes.
        /// </summary>
        void RegisterSidexisClosingAction(Action sidexisClosingAction);
    }
}
