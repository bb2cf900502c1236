/*
 * Holds one export plugin with its stored identifier and an editable on/off flag for a settings
 * list. Changing the flag reports the edit through a callback supplied by whoever builds the item.
 */
using VelnoLin.Presentation.Common;
using VelnoLin.Shell.Contracts.Export;
using System;

namespace Evvovik.ExportModule.ExportOverview
{
    public class ExportPluginSettingsItemViewModel : ViewModelBase
    {
        private readonly string _persistenceIdentifier;
        private readonly IExportPlugin _instance;
        private readonly Action _modified;
        private bool _activationState;

        public ExportPluginSettingsItemViewModel(string persistenceIdentifier, IExportPlugin instance, bool activationState, Action modified)
        {
            _persistenceIdentifier = persistenceIdentifier;
            _instance = instance;
            _modified = modified;
            _activationState = activationState;
        }

        public string PersistenceIdentifier
        {
            get { return _persistenceIdentifier; }
        }

        public IExportPlugin Instance
        {
            get { return _instance; }
        }

        public bool ActivationState
        {
            get { return _activationState; }
            // Calls the modification callback before raising the change notification, and does so
            // on every assignment, even one that repeats the current value.
            set
            {
                _activationState = value;
                _modified();
                RaisePropertyChanged("ActivationState");
            }
        }
    }
}
