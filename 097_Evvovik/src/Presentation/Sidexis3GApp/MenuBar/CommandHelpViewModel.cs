/*
 * Backs the help entry of the menu bar: a command view model that also exposes three menu lists,
 * namely global help items, entries for registered about dialogs and a single remote service
 * entry. Each list is an observable collection that its own refresh method clears and refills, and
 * the constructor runs each refresh once. Later refreshes come from events: the registrar's
 * RegistrationsChanged rebuilds the about entries, and GlobalHelpListChangedEvent, delivered on
 * the UI thread, rebuilds the help items. Selecting an about entry opens that registration's
 * control in a modal window, and the remote service entry starts a fixed web address.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Presentation.Common;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Shell.Dialog;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Configuration;
using VelnoLin.Tools.Configuration.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using static VelnoLin.Tools.Extensions.Events.Contracts.HelpEvents;

namespace Evvovik.Presentation.Sidexis3GApp.MenuBar
{
    public class CommandHelpViewModel : CommandViewModel
    {
        private readonly IHelpManager _helpManager;
        private readonly IAboutDialogRegistrar _aboutDialogRegistrar;
        private readonly ILogger _logger;
        private readonly ObservableCollection<HelpItem> _helpEntries;
        private readonly ObservableCollection<AboutDialogMenuItemViewModel> _aboutDialogEntries;
        private readonly ObservableCollection<RemoteServiceMenuItemViewModel> _remoteServiceEntries;

        public CommandHelpViewModel(IOwsCommand command, IHelpManager helpManager, IAboutDialogRegistrar aboutDialogRegistrar, IOwsEventAggregator eventAggregator, ILoggerService loggerService)
            : base(command)
        {
            _helpManager = helpManager;
            _aboutDialogRegistrar = aboutDialogRegistrar;

            _helpEntries = new ObservableCollection<HelpItem>();
            _aboutDialogEntries = new ObservableCollection<AboutDialogMenuItemViewModel>();
            _remoteServiceEntries = new ObservableCollection<RemoteServiceMenuItemViewModel>();

            _aboutDialogRegistrar.RegistrationsChanged += () => RefreshAboutDialogEntries();
            _logger = loggerService.GetLogger(GetType());

            RefreshHelpEntries();
            RefreshAboutDialogEntries();
            RefreshRemoteServiceEntries();

            // UIThread delivery keeps the refill of the bound help collection on the UI thread;
            // the event payload itself is ignored.
            eventAggregator.GetEvent<GlobalHelpListChangedEvent>().Subscribe(OnGlobalHelpListChanged, OwsThreadOption.UIThread);
        }

        public IEnumerable<HelpItem> HelpEntries => _helpEntries;
        public IEnumerable<AboutDialogMenuItemViewModel> AboutDialogViewModels => _aboutDialogEntries;
        public IEnumerable<RemoteServiceMenuItemViewModel> RemoteServiceEntries => _remoteServiceEntries;
        /// <summary>
        /// True for every role other than Client.
        /// </summary>
        public bool DisplayRemoteTools => RestRoleProvider.Role != OwsRestRole.OwsRestRoles.Client;

        private void OnGlobalHelpListChanged(object payload)
        {
            RefreshHelpEntries();
        }

        private void RefreshHelpEntries()
        {
            _helpEntries.Clear();
            // With no help manager the help list is simply left empty after the clear.
            if (_helpManager != null)
                _helpEntries.AddRange(_helpManager.AvailableGlobalHelpItems);
        }

        private void RefreshAboutDialogEntries()
        {
            _aboutDialogEntries.Clear();
            // Each item's action closes over its own registration, so selecting an entry opens
            // that registration's dialog; the menu text comes from MenuEntryText.
            _aboutDialogEntries.AddRange(_aboutDialogRegistrar.Registrations.Select(dialogRegistration => new AboutDialogMenuItemViewModel(dialogRegistration.MenuEntryText, () => OpenAboutDialog(dialogRegistration))));
        }

        private void RefreshRemoteServiceEntries()
        {
            _remoteServiceEntries.Clear();
            // There is always exactly one remote service entry, labelled from the localized
            // resources.
            _remoteServiceEntries.Add(new RemoteServiceMenuItemViewModel(Evvovik.Sidexis3GApp.Resources.Properties.Resources.RemoteService, OpenRemoteServiceAction));
        }

        private void OpenRemoteServiceAction()
        {
            try
            {
                Process.Start("https://get.teamviewer.com/example_support");
            }
            catch (Exception e)
            {
                _logger.Error("Failed to open https://get.teamviewer.com/example_support in browser", e);
            }
        }

        private void OpenAboutDialog(DialogRegistration dialogRegistration)
        {
            var modalWindowHelper = new ModalWindowHelper();

            // The title is the About header, a space, then the entry text; the helper's Close is
            // handed to the host so the dialog can close its own modal window.
            var aboutDialogHost = new AboutDialogHost($"{Evvovik.Sidexis.Common.Resources.Properties.Resources.Menuheader_About} {dialogRegistration.MenuEntryText}", dialogRegistration.DialogControl, dialogRegistration.CanContentScroll, modalWindowHelper.Close);
            modalWindowHelper.ShowModalWindow(aboutDialogHost, false);
        }
    }
}
