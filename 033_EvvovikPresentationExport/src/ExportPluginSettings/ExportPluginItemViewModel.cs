/*
 * One row of the plug-in settings list: pairs a plug-in instance with the identifier it is stored
 * under and whether it is enabled, and reports every change of that state.
 */
using System;
using VelnoLin.Presentation.Common;
using VelnoLin.Shell.Contracts.Export;

namespace Evvovik.Presentation.Export.ExportPluginSettings
{
    public class ExportPluginItemViewModel : ViewModelBase
    {
        private readonly Action _modifyAction;
        private bool _activationState;

        public ExportPluginItemViewModel(string persistenceIdentifier, IExportPlugin instance, bool activationState, Action onModify)
        {
            // Set through the property while _modifyAction is still null, so the initial value
            // reports no modification.
            ActivationState = activationState;
            _modifyAction = onModify;
            PersistenceIdentifier = persistenceIdentifier;
            Instance = instance;
        }


        public string PersistenceIdentifier { get; private set; }

        public IExportPlugin Instance { get; private set; }

        public bool ActivationState
        {
            get { return _activationState; }
            set
            {
                _activationState = value;
                // Every assignment counts as a change, even one that repeats the current value.
                _modifyAction?.Invoke();
                RaisePropertyChanged("ActivationState");
            }
        }
    }
}
