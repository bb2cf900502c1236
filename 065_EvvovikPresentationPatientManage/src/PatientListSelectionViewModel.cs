/*
 * Backs a patient list selection view. It holds the selected patient, the deleted-patient filter
 * and the HIPAA display settings, and it owns a PatientListDataProvider that the constructor
 * builds. The constructor reads the HIPAA configuration once and subscribes to
 * HipaaConfigurationChangedEvent on the UI thread, so later configuration saves replace the stored
 * value and refresh bindings on HipaaConfig. Selection changes are reported both as property
 * notifications and through SelectedItemChanged, while the import command passes a patient on to
 * listeners of RegisterPatientRequested. Dispose unsubscribes from the event and disposes the
 * provider only once.
 */
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.Model.Contracts.Configuration.PatientManagement;
using VelnoLin.Business.Model.Contracts.Workflow;
using VelnoLin.Business.PatientManagement;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Tools.Configuration;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement;

using System;
using System.Windows.Input;

namespace Evvovik.Presentation.PatientManagement
{
    public sealed class PatientListSelectionViewModel : ViewModelBase, Contracts.IPatientListSelectionViewModel
    {
        #region Private Fields

        private readonly ILogger _logger;
        private readonly IOwsEventAggregator _eventAggregator;

        private IOwsCategorizedConfiguration _categorizedConfiguration;
        private bool _isDisposed;
        private IPatientModel _selectedPatient;
        private bool _selectInitialPatient;
        private PatientListDataProvider _patientListDataProvider;
        private bool? _includeDeleted;
        private HipaaConfiguration _hipaaConfig;
        private bool _disableHipaaForPatientList;

        #endregion Private Fields

        #region Public Constructors

        public PatientListSelectionViewModel(
            IUserManager userManager,
            ILoggerService loggerService,
            IPatientManager patientManager,
            IPatientDataService patientDataService,
            IHipaaConfigurationGateway hipaaConfigurationGateway,
            IOwsCategorizedConfiguration categorizedConfiguration,
            INotificationReceiver notificationReceiver,
            IOwsEventAggregator eventAggregator,
            IWorkflowPhaseIndicator workflowPhaseIndicator)
        {
            UserManager = userManager;
            // The last argument is true whenever RestRoleProvider.Role has a nonzero integer
            // value. Assigning through the property, not the field, also raises a change
            // notification for the new provider.
            PatientListDataProvider = new(loggerService, notificationReceiver, patientDataService, patientManager, (int)RestRoleProvider.Role != 0);
            _logger = loggerService.GetLogger(GetType());
            _hipaaConfig = hipaaConfigurationGateway.GetHipaaConfiguration();

            // The command can execute only for a non-null patient model. Executing it just raises
            // RegisterPatientRequested with that model and leaves the registration itself to
            // subscribers.
            AssignImportPatientCommand = new OwsUICommand<IPatientModel>(
            model =>
            {
                RegisterPatientRequested?.Invoke(this, model);
            },
            model => model is not null);

            _categorizedConfiguration = categorizedConfiguration;
            _disableHipaaForPatientList = false;
            _eventAggregator = eventAggregator;

            // The event is delivered on the UI thread, so the handler can raise property changes
            // that bindings observe. The Unsubscribe in Dispose names the same handler method.
            _eventAggregator.GetEvent<Evvovik.Sidexis.Business.Common.Contracts.Events.ConfigurationSaveEvents.HipaaConfigurationChangedEvent>().
                Subscribe(HandleHipaaConfigurationChangedEvent, OwsThreadOption.UIThread);
        }

        #endregion Public Constructors

        #region Public Events

        public event EventHandler SelectedItemChanged;

        public event EventHandler<IPatientModel> RegisterPatientRequested;

        #endregion Public Events

        #region Public Properties

        public IPatientModel SelectedPatient
        {
            get => _selectedPatient;
            // SelectedItemChanged is raised from the callback passed to CompareSetRaiseProperty.
            // This gives listeners a plain event alongside the SelectedPatient property
            // notification.
            set => CompareSetRaiseProperty(ref _selectedPatient, value, null, null, nameof(SelectedPatient), () =>
            {
                SelectedItemChanged?.Invoke(this, EventArgs.Empty);
            });
        }

        public bool SelectInitialPatient
        {
            get => _selectInitialPatient;
            set => CompareSetRaiseProperty(ref _selectInitialPatient, value);
        }

        /// <summary>
        /// All three states are passed on unchanged to the provider: null, true and false.
        /// </summary>
        public bool? IncludeDeleted
        {
            get => _includeDeleted;
            set
            {
                CompareSetRaiseProperty(ref _includeDeleted, value, () =>
                {
                    // The provider is null after Dispose, so a late assignment then only updates
                    // the local field.
                    if (PatientListDataProvider is not null)
                    {
                        PatientListDataProvider.IncludeDeleted = _includeDeleted;
                    }
                });
            }
        }

        public bool DisableHipaaForPatientList
        {
            get
            {
                return _disableHipaaForPatientList;
            }
            set
            {
                CompareSetRaiseProperty(ref _disableHipaaForPatientList, value);
            }
        }


        public IUserManager UserManager { get; }

        public PatientListDataProvider PatientListDataProvider
        {
            get
            {
                return _patientListDataProvider;
            }
            private set
            {
                CompareSetRaiseProperty(ref _patientListDataProvider, value);
            }
        }


        public HipaaConfiguration HipaaConfig
        {
            get
            {
                // When the list opts out of HIPAA, the configuration returned has
                // UseOnPatientTables set to false. Otherwise the stored configuration is returned
                // as is.
                if (DisableHipaaForPatientList)
                {
                    var alternativeHipaaConfig = _hipaaConfig;
                    alternativeHipaaConfig.UseOnPatientTables = false;
                    return alternativeHipaaConfig;
                }

                return _hipaaConfig;
            }
            set
            {
                CompareSetRaiseProperty(ref _hipaaConfig, value);
            }
        }

        public ICommand AssignImportPatientCommand { get; }

        public IOwsCategorizedConfiguration CategorizedConfiguration 
        {
            get => _categorizedConfiguration;
            set => CompareSetRaiseProperty(ref _categorizedConfiguration, value);
        }

        #endregion Public Properties

        #region Protected Methods

        protected override void Dispose(bool disposing)
        {
            // This guard makes the cleanup run once. Repeated Dispose calls skip straight to the
            // base implementation.
            if (!_isDisposed)
            {
                _eventAggregator.GetEvent<Evvovik.Sidexis.Business.Common.Contracts.Events.ConfigurationSaveEvents.HipaaConfigurationChangedEvent>().
    Unsubscribe(HandleHipaaConfigurationChangedEvent);

                // The property is cleared before the old provider is disposed. The change
                // notification therefore hands bindings null rather than a disposed provider.
                var patientListDataProvider = PatientListDataProvider;
                PatientListDataProvider = default;
                patientListDataProvider?.Dispose();

                _isDisposed = true;
            }

            // Call base class implementation.
            base.Dispose(disposing);
        }

        #endregion Protected Methods

        #region Private Methods


        private void HandleHipaaConfigurationChangedEvent(HipaaConfiguration hipaaConfiguration)
        {
            try
            {
                // The handler writes the field directly and raises HipaaConfig explicitly.
                // Bindings then re-read the getter, so the DisableHipaaForPatientList override
                // still applies to the new value.
                _hipaaConfig = hipaaConfiguration;
                RaisePropertyChanged(nameof(HipaaConfig));
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so a failure while applying the new
                // configuration does not escape from the handler.
                _logger.Error($"An exception occurred in an instance of the type {GetType().FullName}" +
                    $" while handling an event of type {typeof(Evvovik.Sidexis.Business.Common.Contracts.Events.ConfigurationSaveEvents.HipaaConfigurationChangedEvent).FullName}", ex);
            }
        }

        #endregion Private Methods

    }
}
