/*
 * Routes registration calls to shell services. About-dialog and static help entries are checked
 * for non-blank text and a non-null factory, then forwarded. A closing action is only stored in a
 * property for other code to read.
 */
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Shell.Contracts.Help;
using Evvovik.Api.Planning.V5.Configuration;
using System;
using System.Windows;

namespace Evvovik.Api.Planning.V5.Internal.Other
{
    internal class ShellRegistrar : IShellRegistrar
    {
        private readonly IAboutDialogRegistrar _aboutDialogRegistrar;
        private readonly IHelpManager _helpManager;

        /// <summary>
        /// Holds only the most recently registered action, because each registration replaces the
        /// previous one; null is accepted and clears it.
        /// </summary>
        internal Action OnSidexisClosingAction { get; set; }

        public ShellRegistrar(IAboutDialogRegistrar aboutDialogRegistrar, IHelpManager helpManager)
        {
            _aboutDialogRegistrar = aboutDialogRegistrar;
            _helpManager = helpManager;
        }

        public void RegisterAboutDialog(string menuEntryText, bool canContentScroll, Func<UIElement> dialogControlFactory)
        {
            Assertion.NotNullOrWhiteSpace(menuEntryText, () => menuEntryText);
            Assertion.NotNull(dialogControlFactory, () => dialogControlFactory);

            // canContentScroll moves from the second parameter position to the last argument of
            // the shell call.
            _aboutDialogRegistrar.RegisterDialogFactory(menuEntryText, dialogControlFactory, canContentScroll);
        }

        public void RegisterStaticHelpItem(string menuItemTitle, string helpFileName)
        {
            Assertion.NotNullOrWhiteSpace(menuItemTitle, () => menuItemTitle);
            Assertion.NotNullOrWhiteSpace(helpFileName, () => helpFileName);

            // The shell call takes the file name before the title, the reverse of this method's
            // parameters, and gets an empty string as its third argument.
            _helpManager.RegisterGlobalHelpItem(helpFileName, menuItemTitle, "");
        }

        public void RegisterSidexisClosingAction(Action sidexisClosingAction)
        {
            OnSidexisClosingAction = sidexisClosingAction;
        }

    }
}
