using System;
using System.Windows;

namespace Evvovik.Api.Planning.V4.Configuration
{
    /// <summary>
    /// Adds an extension's entries to the program's shell: about dialog, help and closing action.
    /// </summary>
    public interface IShellRegistrar
    {
        void RegisterAboutDialog(string menuEntryText, bool canContentScroll, Func<UIElement> dialogControlFactory);

        void RegisterStaticHelpItem(string menuItemTitle, string helpFileName);
    }
}

