using System;
using System.Windows;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Shell.Contracts.Help;
using Evvovik.Api.Planning.V4.Configuration;

namespace Evvovik.Api.Planning.V4.Internal.Other
{
    /// <summary>
    /// Provides methods to customize shell
    /// parts of the OWS UI, these methods should only be used 
    /// during configuration
    /// </summary>
    internal class ShellRegistrar : IShellRegistrar
    {
        /// <summary>
        /// Both collaborators are stored as given; the constructor does not check them, so a null
        /// only surfaces on the first registration call.
        /// </summary>
        private readonly IAboutDialogRegistrar _aboutDialogRegistrar;
        private readonly IHelpManager _helpManager;

        public ShellRegistrar(IAboutDialogRegistrar aboutDialogRegistrar, IHelpManager helpManager)
        {
            _aboutDialogRegistrar = aboutDialogRegistrar;
            _helpManager = helpManager;
        }

        /// <summary>
        /// Adds a menu entry to the about menu item
        /// </summary>
        /// <param name="menuEntryText"> Menu entry text</param>
        /// <param name="canContentScroll">Whether the dialog content can scroll</param>
        /// <param name="dialogControlFactory">The UIElement to display on the about dialog</param>
        public void RegisterAboutDialog(string menuEntryText, bool canContentScroll, Func<UIElement> dialogControlFactory)
        {
            // Blank or whitespace-only titles are rejected here, before anything reaches the shell
            // registrar.
            Assertion.NotNullOrWhiteSpace(menuEntryText, () => menuEntryText);
            Assertion.NotNull(dialogControlFactory, () => dialogControlFactory);

            // The registrar takes the factory, not a built control, so the about dialog content is
            // created by invoking it later.
            _aboutDialogRegistrar.RegisterDialogFactory(menuEntryText, dialogControlFactory, canContentScroll);
        }
        
        /// <summary>
        /// Adds an item to the global help submenu
        /// </summary>
        public void RegisterStaticHelpItem(string menuItemTitle, string helpFileName)
        {
            Assertion.NotNullOrWhiteSpace(menuItemTitle, () => menuItemTitle);
            Assertion.NotNullOrWhiteSpace(helpFileName, () => helpFileName);

            // The argument order is reversed relative to this method: the help manager expects the
            // file name first, then the title.
            _helpManager.RegisterGlobalHelpItem(helpFileName, menuItemTitle);
        }
    }
}
