/*
 * Backs the patient management view by wrapping an IPatientManagementModel, re-exposing its
 * commands and selected patient, owning a PatientListDataProvider, and building the context menu
 * for patient list entries. It also keeps the HIPAA configuration current. The constructor creates
 * the data provider, subscribes to HIPAA configuration changes on the UI thread, and starts
 * loading the current configuration without waiting for it. Assigning Model moves the
 * PropertyChanged subscription to the new model, hands the model to the patient editor, and copies
 * its two navigation commands. The other command properties and SelectedPatient read Model
 * directly, so they need Model to be set first. Dispose undoes the subscription and releases the
 * data provider and card view model.
 */
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.Model.Contracts.Configuration.PatientManagement;
using VelnoLin.Business.Model.Contracts.Workflow;
using VelnoLin.Business.PatientManagement;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Common.Contracts.ContextMenu;
using VelnoLin.Presentation.PatientManagement.Contracts;
using VelnoLin.Resources.Properties;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Configuration;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.Business.PatientManagement.Contracts;
using Evvovik.PatientManagement.Resources.Properties;
using Evvovik.Presentation.PatientManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement;
using static Evvovik.Sidexis.Business.Common.Contracts.Events.ConfigurationSaveEvents;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using Evvovik.Business.Sidexis3GApp.Contracts.License;

namespace Evvovik.Presentation.PatientManagement
{
    public sealed class PatientManagementViewModel : ViewModelBase, IPatientManagementViewModel
    {
        #region Members

        private readonly IHipaaConfigurationGateway _hipaaConfigurationGateway;
        private readonly IOwsEventAggregator _eventAggregator;
        /// <summary>
        /// Determined once in the constructor from the license model. IsViewer compares against it
        /// every time the context menu is built.
        /// </summary>
        private readonly ProductType _applicationProductType;
        /// <summary>
        /// Makes the cleanup in Dispose run only once, even though base.Dispose is reached on every
        /// call.
        /// </summary>
        private bool _isDisposed;
        /// <summary>
        /// While non-null, this model's PropertyChanged is attached to HandleModelPropertyChanged,
        /// and the Model setter keeps that pairing.
        /// </summary>
        private IPatientManagementModel _model;
        private ICommand _openMediaSelectionPhaseCommand;
        private IPatientEditorViewModel _patientEditViewModel;
        private ICommand _openAcquisitionPhaseCommand;
        private PatientListDataProvider _patientListDataProvider;
        private IPatientCardViewModel _patientCardData;
        private Func<IPatientListPresentationItem, IList<ContextMenuItem>> _itemsContextMenuFactory;
        private readonly ILogger _logger;
        private IOwsCategorizedConfiguration _categorizedConfiguration;
        private HipaaConfiguration _hipaaConfig;

        #endregion Members

        #region .ctors

        public PatientManagementViewModel(
            IPatientEditorViewModel patientEditViewModel,
            IPatientCardViewModel patientCardViewModel,
            INotificationReceiver notificationReceiver,
            ILoggerService loggerService,
            IPatientManager patientManager,
            IPatientDataService patientDataService,
            IUserManager userManager,
            IOwsCategorizedConfiguration categorizedConfiguration,
            IHipaaConfigurationGateway hipaaConfigurationGateway,
            IOwsEventAggregator eventAggregator,
            IRegNoLicenseModel regNoLicenseModel,
            IWorkflowPhaseIndicator workflowPhaseIndicator)
        {
            CategorizedConfiguration = categorizedConfiguration;
            _hipaaConfigurationGateway = hipaaConfigurationGateway;
            _eventAggregator = eventAggregator;
            _applicationProductType = regNoLicenseModel.DetermineProductType();
            ItemsContextMenuFactory = CreateItemsContextMenu;
            UserManager = userManager;
            PatientEditViewModel = patientEditViewModel;
            PatientCardData = patientCardViewModel;
            _logger = loggerService.GetLogger(GetType());
            // The fifth argument is true when RestRoleProvider.Role has any non-zero value.
            PatientListDataProvider = new PatientListDataProvider(
                loggerService,
                notificationReceiver,
                patientDataService,
                patientManager,
                (uint)RestRoleProvider.Role != 0u,
                null);
            // Delivered on the UI thread, so the handler assigns HipaaConfig and raises its change
            // notification there. Dispose removes this subscription.
            _eventAggregator.GetEvent<HipaaConfigurationChangedEvent>().Subscribe(HandleHipaaConfigurationChangedEvent, OwsThreadOption.UIThread, true);
            // Not awaited, so the constructor returns while the load runs. HipaaConfig stays null
            // until the load completes or a change event arrives, and whichever of the two writes
            // last wins.
            LoadHipaaConfigurationAsync();
        }

        #endregion .ctors

        #region Public properties

        /// <summary>
        /// Gets a command to edit a patient
        /// </summary>
        public IOwsUICommand EditPatientCommand => Model.EditPatientCommand;

        /// <summary>
        /// Gets the new command.
        /// </summary>
        public ICommand NewCommand => Model.NewPatientCommand;

        /// <summary>
        /// Gets the delete command.
        /// </summary>
        public ICommand DeleteCommand => Model.DeletePatientCommand;

        /// <summary>
        /// Gets the 'un' delete command.
        /// </summary>
        public ICommand UndeleteCommand => Model.UndeletePatientCommand;

        /// <summary>
        /// Gets the user manager
        /// </summary>
        public IUserManager UserManager { get; }

        public IOwsCategorizedConfiguration CategorizedConfiguration
        {
            get => _categorizedConfiguration;
            private set => CompareSetRaiseProperty(ref _categorizedConfiguration, value);
        }

        public HipaaConfiguration HipaaConfig
        {
            get => _hipaaConfig;
            // Written both by the initial asynchronous load and by the configuration change
            // handler.
            set => CompareSetRaiseProperty(ref _hipaaConfig, value);
        }

        public PatientListDataProvider PatientListDataProvider
        {
            get => _patientListDataProvider;
            private set
            {
                CompareSetRaiseProperty(ref _patientListDataProvider, value);
            }
        }

        /// <summary>
        /// A viewer gets only the edit and navigation menu entries. Delete and Restore are added
        /// only for other product types.
        /// </summary>
        public bool IsViewer => _applicationProductType == ProductType.Viewer;

        public IPatientCardViewModel PatientCardData
        {
            get => _patientCardData;
            private set
            {
                CompareSetRaiseProperty(ref _patientCardData, value);
            }
        }

        public ICommand OpenMediaSelectionPhaseCommand
        {
            get => _openMediaSelectionPhaseCommand;
            set => CompareSetRaiseProperty(ref _openMediaSelectionPhaseCommand, value);
        }

        public ICommand OpenAcquisitionPhaseCommand
        {
            get => _openAcquisitionPhaseCommand;
            set => CompareSetRaiseProperty(ref _openAcquisitionPhaseCommand, value);
        }

        public IPatientEditorViewModel PatientEditViewModel
        {
            get => _patientEditViewModel;
            private set => CompareSetRaiseProperty(ref _patientEditViewModel, value, () => PatientEditViewModel);
        }

        public IPatientManagementModel Model
        {
            get => _model;
            set
            {
                // Assigning the same instance returns early, so the handler is never attached
                // twice and no notification is raised.
                if (ReferenceEquals(value, _model))
                {
                    return;
                }

                if (_model != null)
                {
                    // Detaching from the old model stops its SelectedPatient changes from being
                    // forwarded once it has been replaced.
                    _model.PropertyChanged -= HandleModelPropertyChanged;
                }

                _model = value;

                if (_model != null)
                {
                    _model.PropertyChanged += HandleModelPropertyChanged;
                }

                if (PatientEditViewModel != null)
                {
                    // The editor view model follows the same model, including a null one.
                    PatientEditViewModel.Model = value;
                }

                // A null model clears both navigation commands. These two are copied here, while
                // the other commands are read from Model on every access.
                OpenMediaSelectionPhaseCommand = Model?.OpenMediaSelectionPhaseCommand;
                OpenAcquisitionPhaseCommand = Model?.OpenAcquisitionPhaseCommand;
                RaisePropertyChanged(nameof(Model));
            }
        }

        /// <summary>
        /// Gets or sets the selected patient.
        /// </summary>
        /// <value>
        /// The selected patient.
        /// </value>
        public IPatientModel SelectedPatient
        {
            // Reads through to Model, so reading this while Model is null throws a
            // NullReferenceException.
            get => Model.SelectedPatient;
            set
            {
                if (Model.SelectedPatient == value)
                {
                    return;
                }

                Model.SelectedPatient = value;
                // The patient card is retargeted only through this setter. A selection changed
                // directly on Model raises PropertyChanged through HandleModelPropertyChanged but
                // leaves the card unchanged.
                PatientCardData?.SetTargetPatient(value);
            }
        }

        public Func<IPatientListPresentationItem, IList<ContextMenuItem>> ItemsContextMenuFactory
        {
            get => _itemsContextMenuFactory;
            private set => CompareSetRaiseProperty(ref _itemsContextMenuFactory, value);
        }

        #endregion Public properties

        #region Event handlers

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
                // Unsubscribing first stops configuration events from reaching an instance that is
                // being torn down.
                _eventAggregator.GetEvent<HipaaConfigurationChangedEvent>().Unsubscribe(HandleHipaaConfigurationChangedEvent);

                PatientListDataProvider?.Dispose();
                // Clearing the properties goes through their setters, so bindings see that the
                // provider and the card are gone.
                PatientListDataProvider = null;

                (PatientCardData as PatientCardViewModel)?.Dispose();
                // The cast on the previous line disposes the card only when it is a concrete
                // PatientCardViewModel; any other implementation is just released.
                PatientCardData = null;

                _isDisposed = true;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Handles the 'PropertyChanged' event of the <see cref="Model"/>
        /// </summary>
        private void HandleModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a SelectedPatient change is forwarded; other model property changes raise
            // nothing on this view model.
            if (nameof(SelectedPatient) == e.PropertyName)
            {
                RaisePropertyChanged(nameof(SelectedPatient));
            }
        }

        #endregion Event handlers

        #region Private Methods

        /// <summary>
        /// Each item's action, enablement and visibility are lambdas evaluated when the menu is
        /// used, and they act on SelectedPatient as it is at that moment. The edit, timeline and
        /// acquisition items are shown only for a selected patient that is not deleted; with no
        /// selection, null == false is false, so they are hidden.
        /// </summary>
        private IList<ContextMenuItem> CreateItemsContextMenu(IPatientListPresentationItem presentationItem)
        {
            var actions = new List<ContextMenuItem>
            {
                new ContextMenuItem(
                    display: BasicResources.Edit,
                    action: () => EditPatientCommand?.Execute(SelectedPatient),
                    condition: () => EditPatientCommand?.CanExecute(SelectedPatient) ?? false,
                    tooltip: string.Empty,
                    icon:
                    "pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconEdit.png",
                    isChecked: null,
                    toolTipFactory: null,
                    automationId: string.Empty,
                    isVisible: () => SelectedPatient?.IsDeleted == false),
                new ContextMenuItem(
                    display: Resources.TimelineNavigationCommandTitle,
                    action: () => OpenMediaSelectionPhaseCommand?.Execute(SelectedPatient),
                    condition: () => OpenMediaSelectionPhaseCommand?.CanExecute(SelectedPatient) ?? false,
                    tooltip: string.Empty,
                    icon:
                    "pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconTimelineMedia.png",
                    isChecked: null,
                    toolTipFactory: null,
                    automationId: string.Empty,
                    isVisible: () => SelectedPatient?.IsDeleted == false),
                new ContextMenuItem(
                    display: Resources.ExposureWorkspaceNavigationCommandTitle,
                    action: () => OpenAcquisitionPhaseCommand?.Execute(SelectedPatient),
                    condition: () => OpenAcquisitionPhaseCommand?.CanExecute(SelectedPatient) ?? false,
                    tooltip: string.Empty,
                    icon:
                    "pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconAcquisition.png",
                    isChecked: null,
                    toolTipFactory: null,
                    automationId: string.Empty,
                    isVisible: () => SelectedPatient?.IsDeleted == false)
            };

            // Restore is the inverse of the others: it is visible only for a deleted patient and
            // is hidden when nothing is selected, because the null result is coalesced to false.
            if (!IsViewer)
            {
                //a viewer doesnt have patient create /edit/ delete access!

                actions.AddRange(
                    new[]
                    {
                        new ContextMenuItem(
                            display: BasicResources.Delete,
                            action: () => DeleteCommand?.Execute(SelectedPatient),
                            condition: () => DeleteCommand?.CanExecute(SelectedPatient) ?? false,
                            tooltip: string.Empty,
                            icon:
                            "pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconDeleteTb.png",
                            isChecked: null,
                            toolTipFactory: null, 
                            automationId: Resources.PatientDeletionNotPossibleTooltip,
                            isVisible: () => SelectedPatient?.IsDeleted == false),
                        new ContextMenuItem(
                            display: BasicResources.Restore,
                            action: () => UndeleteCommand?.Execute(SelectedPatient),
                            condition: () => UndeleteCommand?.CanExecute(SelectedPatient) ?? false,
                            tooltip: string.Empty,
                            icon:
                            "pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconRenew.png",
                            isChecked: null,
                            toolTipFactory: null,
                            automationId: string.Empty,
                            isVisible: () => SelectedPatient?.IsDeleted ?? false)
                    });
            }

            return actions;
        }

        private void HandleHipaaConfigurationChangedEvent(HipaaConfiguration hipaaConfiguration)
        {
            // Exceptions raised by the assignment, including those from property change listeners,
            // are logged instead of being propagated back into the event aggregator.
            try
            {
                HipaaConfig = hipaaConfiguration;
            }
            catch (Exception e)
            {
                _logger.Error(
                    $"An exception occurred in an instance of the type {GetType().FullName}" +
                    $" while handling an event of type {typeof(HipaaConfigurationChangedEvent).FullName}", e);
            }
        }

        /// <summary>
        /// The caller cannot await an async void method, so every exception must be caught here;
        /// otherwise it would be rethrown on the synchronization context. On failure HipaaConfig
        /// keeps its previous value.
        /// </summary>
        private async void LoadHipaaConfigurationAsync()
        {
            try
            {
                HipaaConfig = await _hipaaConfigurationGateway.GetHipaaConfigurationAsync();
            }
            catch (Exception e)
            {
                _logger.Error(
                    $"An exception occurred in an instance of the type {GetType().FullName}" +
                    " while loading the HIPAA configuration", e);
            }
        }

        #endregion Private Methods
    }
}
