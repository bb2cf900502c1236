/*
 * Runs a patient management screen. It keeps the selected patient, swaps the work area between a
 * patient card and a patient editor, and exposes commands for edit, delete, restore and the
 * register-and-navigate actions. A selection made in the patient list flows into SelectedPatient.
 * Its setter starts a background media check, publishes a selection event and re-queries every
 * command's can-execute check. Update, bulk-change and lock events from the aggregator re-assign
 * or refresh that selection under one shared lock. InitializeAsync must be called before Dispose,
 * because Dispose waits for initialization to finish.
 */
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.Events;
using PatientUpdatedEventArgs = VelnoLin.Business.PatientManagement.Contracts.UpdatedPatient;
using VelnoLin.Business.PatientManagement.Contracts.PatientList;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Common.Contracts.ContextMenu;
using VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel;
using VelnoLin.Presentation.PatientManagement.PatientList.Configuration;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Tools.Commands;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.PatientManagement.Events;
using Evvovik.PatientManagement.Model;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Exposure;
using static Evvovik.Sidexis.Business.Common.Contracts.Events.ConfigurationSaveEvents;
using Evvovik.PatientManagement.Internal;
using System.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement;
using VelnoLin.Fundamentals.Contracts;

namespace Evvovik.PatientManagement.ViewModel
{
    public sealed class PatientManagementViewModel : INotifyPropertyChanged, IDisposable
    {
        #region Wiring

        private readonly IOwsEventAggregator _eventAggregator;
        private readonly OwsWeakEventSubscriptionManager _eventSubscriptions;
        /// <summary>
        /// Starts unsignaled and is set in the finally block of InitializeAsync. Dispose blocks on
        /// it so teardown never overlaps a running initialization.
        /// </summary>
        private readonly ManualResetEvent _initializationCompleteWaitHandle;
        /// <summary>
        /// Guards _selectedPatient in the SelectedPatient setter and in the patient update
        /// handlers, which can run on different threads.
        /// </summary>
        private readonly object _lock;
        private readonly ILockManager _lockManager;
        private readonly ILogger _logger;
        private readonly IOwsCategorizedConfiguration _owsConfiguration;
        private readonly IPatientManager _patientManager;
        private readonly TransitoryPatientManagementSettings _transitorySettings;
        private readonly PatientManagementUiInteractionService _uiInteractionService;

        /// <summary>
        /// Checks in the background whether the selected patient has displayable media. Only
        /// CanRegisterAndShowTimelineCommand reads its result.
        /// </summary>
        private readonly PatientHasDisplayableMediaManager _patientHasDisplayableMediaManager;

        #endregion


        #region Instance Management

        /// <summary>
        /// Holds the patient card at first and an editor while a patient is being created or
        /// edited. Dispose disposes whichever one is current.
        /// </summary>
        private IDisposable _clientWorkSpace;
        private bool _isDisposed;

        private readonly Func<PatientCardViewModel> _patientCardViewModelFactory;
        private readonly Func<PatientEditorViewModel> _patientEditorViewModelFactory;

        private readonly PatientManagementModel _patientManagementModel;
        /// <summary>
        /// Set by InitializeAsync and used once: the first Automatic navigation request takes it
        /// and then clears it.
        /// </summary>
        private IPatientModel _preSelectedPatient;
        private IPatientModel _selectedPatient;

        #endregion


        #region User Interface Creation

        /// <summary>
        /// Only stores dependencies and builds commands here. Event subscriptions, list callbacks
        /// and configuration loading wait for InitializeAsync.
        /// </summary>
        public PatientManagementViewModel(Func<PatientEditorViewModel> patientEditorViewModelFactory, Func<PatientCardViewModel> patientCardViewModelFactory, VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel.IPatientListViewModel patientListViewModel,
             ILoggerService loggerService, IPatientManager patientManager, IOwsEventAggregator eventAggregator,
             PatientManagementModel patientManagementModel, PatientManagementUiInteractionService uiInteractionService, TransitoryPatientManagementSettings transitorySettings,
            IOwsCategorizedConfiguration owsConfiguration, ILockManager lockManager)
        {
            _initializationCompleteWaitHandle = new ManualResetEvent(false);
            _lock = new object();

            _patientCardViewModelFactory = patientCardViewModelFactory;
            _patientEditorViewModelFactory = patientEditorViewModelFactory;

            _logger = loggerService.GetLogger(GetType());

            _eventAggregator = eventAggregator;
            _patientManager = patientManager;
            _patientManagementModel = patientManagementModel;
            _uiInteractionService = uiInteractionService;
            _eventSubscriptions = new OwsWeakEventSubscriptionManager(this, eventAggregator);
            _transitorySettings = transitorySettings;

            _owsConfiguration = owsConfiguration;
            _lockManager = lockManager;

            // Set before InitializeAsync assigns its callbacks and handlers, because that method
            // dereferences it without a null check.
            PatientListViewModel = patientListViewModel;

            #region OWSCommand Initialization

            // Each command pairs an execute handler with a can-execute check. UpdateCommandStates
            // re-raises CanExecuteChanged on all eight so the UI re-queries them.
            DeleteCommand = new OwsCommand(OnDeleteCommand, CanDeleteCommand);
            UndeleteCommand = new OwsCommand(OnUndeleteCommand, CanUndeleteCommand);
            CreateCommand = new OwsCommand(OnCreateCommandAsync, CanCreateCommand);
            EditCommand = new OwsCommand(OnEditCommandAsync, CanEditCommand);

            RegisterAndContinueCommand = new OwsCommand(OnRegisterAndContinueCommand, CanRegisterAndContinueCommand);
            RegisterAndShowTimelineCommand = new OwsCommand(OnRegisterAndShowTimelineCommand, CanRegisterAndShowTimelineCommand);
            RegisterAndShowAcquisitionPhaseCommand = new OwsCommand(OnRegisterAndShowAcquisitionPhaseCommand, CanRegisterAndShowAcquisitionPhaseCommand);

            RegisterAndUseShortcutCommand = new OwsCommand(OnRegisterAndUseShortcutCommand, CanRegisterAndUseShortcutCommand);

            #endregion

            // Removed first in Dispose, so later flag changes no longer touch the list.
            _transitorySettings.ShowDeletedPatientsChanged += OnShowDeletedFlagChanged;

            // The card is the default work area. The create and edit flows capture whatever is
            // here and put it back when the editor closes.
            ClientWorkSpace = _patientCardViewModelFactory();

            _patientHasDisplayableMediaManager = new PatientHasDisplayableMediaManager(loggerService);
        }

        private Evvovik.Sidexis.Business.Common.Contracts.Configuration.Exposure.ShortcutConfiguration _shortCutConfiguration;

        /// <summary>
        /// Starts as null. InitializeAsync loads it, and OnIOTemplateConfigurationChanged replaces
        /// it when a new configuration is saved.
        /// </summary>
        public Evvovik.Sidexis.Business.Common.Contracts.Configuration.Exposure.ShortcutConfiguration ShortCutConfiguration
        {
            get => _shortCutConfiguration;
            private set => _shortCutConfiguration = value;
        }

        public VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel.IPatientListViewModel PatientListViewModel { get; }

        public bool IsViewer => _patientManagementModel.IsViewer();

        private bool _isIOShortCutButtonVisible;

        /// <summary>
        /// Derived from ShortCutConfiguration: it is true only when a configuration with a non-null
        /// TemplateName is present. PropertyChanged is raised only on a real change.
        /// </summary>
        public bool IsIOShortCutButtonVisible
        {
            get => _isIOShortCutButtonVisible;
            private set
            {
                if (value == _isIOShortCutButtonVisible) return;

                _isIOShortCutButtonVisible = value;
                RaisePropertyChanged();
            }
        }

        public IPatientModel SelectedPatient
        {
            get => _selectedPatient;
            set
            {
                lock (_lock)
                {
                    // An equal value returns early, so reassigning the same patient starts no
                    // fetch, publishes no event and refreshes no command.
                    if (Equals(_selectedPatient, value))
                        return;

                    // oldValue captures the previous selection, so the published event carries
                    // both the new and the old patient.
                    var oldValue = _selectedPatient;
                    _selectedPatient = value;

                    // Restarts the media check for the new patient, which may be null when the
                    // selection is cleared. The callback refreshes only the timeline command once
                    // the result arrives.
                    _patientHasDisplayableMediaManager.StartFetchingHasDisplayableMedia(_selectedPatient,
                        OnHasDisplayableMediaFetched);

                    // Published while the lock is held, so handlers that run synchronously already
                    // see the new value in _selectedPatient.
                    _eventAggregator.GetEvent<PatientSelectionChangedEvent>()
                        .Publish(new PatientSelectionChangedEventArgs(value, oldValue));

                    RaisePropertyChanged();
                    // Needed because some checks read _selectedPatient, such as
                    // CanRegisterAndUseShortcutCommand, instead of a command parameter.
                    UpdateCommandStates();
                }
            }
        }

        #region Commands

        public IOwsCommand DeleteCommand { get; }
        public IOwsCommand UndeleteCommand { get; }
        public IOwsCommand CreateCommand { get; }
        public IOwsCommand EditCommand { get; }

        public IOwsCommand RegisterAndContinueCommand { get; }
        public IOwsCommand RegisterAndShowTimelineCommand { get; }
        public IOwsCommand RegisterAndShowAcquisitionPhaseCommand { get; }

        public IOwsCommand RegisterAndUseShortcutCommand { get; }

        #endregion

        /// <summary>
        /// The create, edit, delete and restore checks test whether this holds a
        /// PatientEditorViewModel, so replacing it changes which actions are allowed. The setter
        /// does not dispose the old value; the editor flows dispose their editor themselves.
        /// </summary>
        public IDisposable ClientWorkSpace
        {
            get => _clientWorkSpace;
            private set
            {
                if (Equals(value, _clientWorkSpace))
                    return;

                _clientWorkSpace = value;
                RaisePropertyChanged();
            }
        }

        public void Dispose()
        {
            // A second call returns here, so the handle, subscriptions and work area are released
            // once.
            if (_isDisposed) return;

            _isDisposed = true;

            _transitorySettings.ShowDeletedPatientsChanged -= OnShowDeletedFlagChanged;

            // Waits until InitializeAsync has reached its finally block, so its subscriptions
            // exist before they are disposed below. Dispose therefore must not be called before
            // InitializeAsync.
            _initializationCompleteWaitHandle?.WaitOne();
            _initializationCompleteWaitHandle?.Dispose();

            _eventSubscriptions?.Dispose();
            // Pairs with SubscribeToLockNotificationsAsync in InitializeAsync.
            _lockManager.UnsubscribeFromLockNotifications();

            // Disposes whichever work area is current, the card or an open editor.
            _clientWorkSpace?.Dispose();

            PatientListViewModel?.Dispose();

#pragma warning disable 0618
            _patientHasDisplayableMediaManager?.Dispose();
#pragma warning restore 0618
        }

        #endregion


        public event PropertyChangedEventHandler PropertyChanged;

        #region Initialization

        /// <summary>
        /// This is async void, so callers cannot await it or catch its exceptions. Dispose
        /// synchronizes through the wait handle instead. The list's callbacks and handlers are
        /// attached before PatientListViewModel.InitializeAsync, so they are in place if the list
        /// calls them while it initializes.
        /// </summary>
        public async void InitializeAsync(IPatientModel selectedPatient)
        {
            // Kept until the list's first Automatic navigation request, which selects this patient
            // when the list supplies none.
            _preSelectedPatient = selectedPatient;

            try
            {
                // The list calls back into this class to build row context menus and to decide
                // focus and scrolling after navigation.
                PatientListViewModel.AcquireContextMenuCallbackAsync = AcquirePatientListContextMenuCallbackAsync;

                PatientListViewModel.RequestNavigationBehaviourAsync = RequestNavigationBehaviourAsync;

                PatientListViewModel.FilterChanged += OnPatientListFilterChanged;

                // The patient selected in the list is the screen's selected patient (the card and the commands follow it).
                PatientListViewModel.SelectionChanged += (sender, e) => SelectedPatient = e.NewSelection;

                // A true setting maps to null and a false setting maps to false.
                // OnShowDeletedFlagChanged applies the same mapping to later changes.
                PatientListViewModel.DeletedFlag = _transitorySettings.ShowDeletedPatients ? default(bool?) : false;

                PatientListViewModel.AttendingDoctor = _transitorySettings.PreselectedDoctor;

                // Handlers are delivered on the UI thread. ConfigureAwait(false) lets the
                // remaining initialization steps continue on any thread.
                await _eventSubscriptions.SubscribeAsync<PatientUpdatedEvent, PatientUpdatedEventArgs>(OnPatientUpdated,
                    threadOption: OwsThreadOption.UIThread).ConfigureAwait(false);
                await _eventSubscriptions.SubscribeAsync<PatientBulkChangeEvent, PatientBulkChangeEventArgs>(
                    OnPatientBulkChange,
                    threadOption: OwsThreadOption.UIThread).ConfigureAwait(false);
                await _eventSubscriptions.SubscribeAsync<LockInfosChangedEvent, LockInfosChangedEventArgs>(
                    OnLockInfosChanged,
                    threadOption: OwsThreadOption.UIThread
                    ).ConfigureAwait(false);
                await _eventSubscriptions.SubscribeAsync<IOTemplateConfigSavedEvent,
                    object>(
                    OnIOTemplateConfigurationChanged,
                    threadOption: OwsThreadOption.UIThread
                ).ConfigureAwait(false);

                await PatientListViewModel.InitializeAsync(VelnoLin.Presentation.PatientManagement.PatientList.Configuration.PatientListConfiguration.MAIN_VIEW_CLASS, true, CancellationToken.None).ConfigureAwait(false);

                // ReSharper disable once PossibleNullReferenceException
                await _lockManager.SubscribeToLockNotificationsAsync(null, CancellationToken.None).ConfigureAwait(false);

                // Loads the configuration for this station. A missing configuration, or one
                // without a TemplateName, leaves the shortcut button hidden.
                var configuration = await _owsConfiguration.LoadStationSpecificConfigurationForAsync<ShortcutConfiguration>(CancellationToken.None).ConfigureAwait(false);
                ShortCutConfiguration = configuration;
                IsIOShortCutButtonVisible = ShortCutConfiguration?.TemplateName != null;
            }
            finally
            {
                // Set even when a step throws, so Dispose does not block forever after a failed
                // initialization.
                _initializationCompleteWaitHandle.Set();
            }
        }

        #endregion

        #region Event - Reaction

        /// <summary>
        /// Swaps in the fresh model only when it has the same Guid as the current selection. That
        /// setter publishes the selection event and refreshes commands. Monitor locks are
        /// reentrant, so assigning SelectedPatient inside this lock does not deadlock.
        /// </summary>
        private void OnPatientUpdated(PatientUpdatedEventArgs eventArgs)
        {
            lock (_lock)
            {
                var patient = eventArgs.NewModel;

                // With no selection, or a null new model, there is nothing to refresh.
                if (_selectedPatient == null)
                    return;

                if (patient == null)
                    return;

                if (patient.Guid != _selectedPatient.Guid)
                    return;

                SelectedPatient = patient;
            }
        }

        /// <summary>
        /// Scans a batch of changes for the selected patient's Guid and keeps only entries that
        /// carry both an old and a new model. If three changes arrive and two match, the
        /// NewModel.Value of the later match becomes the selection.
        /// </summary>
        private void OnPatientBulkChange(PatientBulkChangeEventArgs eventArgs)
        {
            lock (_lock)
            {
                if (_selectedPatient == null)
                    return;

                var dirtyPatientProvider = eventArgs.Changes
                    .Where(change => change.Id == _selectedPatient.Guid && change.OldModel != null &&
                                     change.NewModel != null)
                    .Select((change) => change.NewModel).ToArray();

                if (!dirtyPatientProvider.Any())
                    return;

                // Last() takes the final matching change in the batch's order, so the most recent
                // model wins.
                var newPatientModel = dirtyPatientProvider.Last().Value;

                if (newPatientModel == null)
                    return;

                SelectedPatient = newPatientModel;
            }
        }
        
        /// <summary>
        /// Lock changes can alter what the model allows, so every command's check is re-queried.
        /// </summary>
        private void OnLockInfosChanged(LockInfosChangedEventArgs eventArgs) =>
            UpdateCommandStates();

        private void OnShowDeletedFlagChanged(object sender, OwsValueChangedEventArgs<bool> eventArgs)
        {
            // Uses the same true-to-null, false-to-false mapping as InitializeAsync. The
            // comparison skips redundant assignments to the list.
            bool? deletedFlag = eventArgs.NewValue ? default(bool?) : false;
            if (PatientListViewModel.DeletedFlag != deletedFlag)
                PatientListViewModel.DeletedFlag = deletedFlag;
        }


        private void OnPatientListFilterChanged(object sender, FilterInfoChangedEventArgs eventArgs)
        {
            // Only save when the selected doctor has changed.
            var previousDoctor = eventArgs.OldValue.AttendingDoctor;
            var currentDoctor = eventArgs.NewValue.AttendingDoctor;
            // Doctors are compared by Guid, not by reference. For example, a change from a doctor
            // to no doctor gives a Guid against null, which differs, so null is saved.
            var currentDoctorId = currentDoctor == null ? default(Guid?) : currentDoctor.Guid;
            var previousDoctorId = previousDoctor == null ? default(Guid?) : previousDoctor.Guid;

            if (currentDoctorId == previousDoctorId)
                return;

            // Save in transitory settings.
            _transitorySettings.PreselectedDoctor = eventArgs.NewValue.AttendingDoctor == null ? default(Guid?) : eventArgs.NewValue.AttendingDoctor.Guid;
        }
        #endregion

        /// <summary>
        /// Called when fetching whether the patient has any media that can be displayed has finished.
        /// </summary>
        private void OnHasDisplayableMediaFetched()
        {
            // Only the timeline check depends on the fetched flag, so only that command is
            // re-queried.
            RegisterAndShowTimelineCommand.RaiseCanExecuteChangedEvent();
        }

        /// <summary>
        /// Builds the menu for one row, passing that row's patient to each item. Edit, timeline and
        /// acquisition items are always present; delete and restore are added only outside viewer
        /// mode. Each item has its own canExecute predicate on the deleted flag, in addition to the
        /// command's own check. The token is unused and the result is already completed.
        /// </summary>
        private System.Threading.Tasks.Task<ContextMenuCollection> AcquirePatientListContextMenuCallbackAsync(IPatientModel patient, CancellationToken cancellationToken)
        {
            var contextMenu = new List<ContextMenuItem>
            {
                new ContextMenuItem(commandParameter: patient, command: EditCommand, canExecute: parameter => parameter is IPatientModel patientModel && !patientModel.IsDeleted)
                {
                    Text = VelnoLin.Resources.Properties.BasicResources.Edit,
                    IconBrushResourceKey = "UIControls_IconEdit",
                    IconResourceKey = "Evvovik.Sidexis.Common.Resources;component/Resources/IconEdit.png"
                },
                new ContextMenuItem(commandParameter: patient, command: RegisterAndShowTimelineCommand, canExecute: parameter => parameter is IPatientModel patientModel && !patientModel.IsDeleted)
                {
                    Text = Evvovik.PatientManagement.Resources.Properties.Resources.TimelineNavigationCommandTitle,
                    IconBrushResourceKey = "UIControls_IconTimelineMedia",
                    IconResourceKey = "Evvovik.Sidexis.Common.Resources;component/Resources/IconTimelineMedia.png"
                },
                new ContextMenuItem(commandParameter: patient, command: RegisterAndShowAcquisitionPhaseCommand, canExecute: parameter => parameter is IPatientModel patientModel && !patientModel.IsDeleted)
                {
                    Text = Evvovik.PatientManagement.Resources.Properties.Resources.ExposureWorkspaceNavigationCommandTitle,
                    IconBrushResourceKey = "UIControls_IconAcquisition",
                    IconResourceKey = "Evvovik.Sidexis.Common.Resources;component/Resources/IconAcquisition.png"
                }
            };

            // In viewer mode the menu contains no delete or restore entries at all.
            if (!IsViewer)
                contextMenu.AddRange(new ContextMenuItem[]
                {
                    new ContextMenuItem(commandParameter: patient, command: DeleteCommand, canExecute:
                        parameter => parameter is IPatientModel patientModel && !patientModel.IsDeleted)
                    {
                        Text = VelnoLin.Resources.Properties.BasicResources.Delete,
                        IconBrushResourceKey = "UIControls_IconDeleteTb",
                        IconResourceKey = "Evvovik.Sidexis.Common.Resources;component/Resources/IconDeleteTb.png",
                        DisabledStateTooltip = Evvovik.PatientManagement.Resources.Properties.Resources
                            .PatientDeletionNotPossibleTooltip
                    },
                    new ContextMenuItem(commandParameter: patient, command: UndeleteCommand, canExecute:
                        parameter => parameter is IPatientModel patientModel && patientModel.IsDeleted)
                    {
                        Text = VelnoLin.Resources.Properties.BasicResources.Restore,
                        IconBrushResourceKey = "UIControls_IconRenew",
                        IconResourceKey = "Evvovik.Sidexis.Common.Resources;component/Resources/IconRenew.png",
                        DisabledStateTooltip = Evvovik.PatientManagement.Resources.Properties.Resources
                            .PatientDeletionNotPossibleTooltip
                    },
                });

            return System.Threading.Tasks.Task.FromResult(new ContextMenuCollection(contextMenu));
        }

        private System.Threading.Tasks.Task RequestNavigationBehaviourAsync(
            NavigationBehaviourDescription navigationBehaviourDescription, CancellationToken cancellationToken)
        {
            // The first Automatic request scrolls to the item and falls back to the preselected
            // patient when the list has no selection. Clearing _preSelectedPatient afterwards
            // stops later automatic requests from forcing that patient again.
            if (navigationBehaviourDescription.Reason == NavigationBehaviourRequestReason.Automatic)
            {
                navigationBehaviourDescription.ScrollBehaviour = ScrollBehaviour.Item;

                if (navigationBehaviourDescription.Selection == null)
                    navigationBehaviourDescription.Selection = _preSelectedPatient;

                _preSelectedPatient = null;
            }

            // Automatic requests focus the search box. Creation, update and selection changes
            // focus the list and scroll to the item. Any other reason removes focus and leaves the
            // scroll behaviour as supplied.
            switch (navigationBehaviourDescription.Reason)
            {
                case NavigationBehaviourRequestReason.Automatic:
                {
                    navigationBehaviourDescription.FocusBehaviour = FocusBehaviour.SearchTextBox;
                    break;
                }
                case NavigationBehaviourRequestReason.PatientCreated:
                case NavigationBehaviourRequestReason.PatientUpdated:
                case NavigationBehaviourRequestReason.SelectedItemChanged:
                {
                    navigationBehaviourDescription.FocusBehaviour = FocusBehaviour.ListView;
                    navigationBehaviourDescription.ScrollBehaviour = ScrollBehaviour.Item;
                    break;
                }
                default:
                {
                    navigationBehaviourDescription.FocusBehaviour = FocusBehaviour.None;
                    break;
                }
            }

            return System.Threading.Tasks.Task.CompletedTask;
        }


        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters call this without
        /// arguments.
        /// </summary>
        private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Called after selection and lock changes. Commands that need re-querying at other times,
        /// like the timeline command after the media check, are raised separately.
        /// </summary>
        private void UpdateCommandStates()
        {
            DeleteCommand.RaiseCanExecuteChangedEvent();
            UndeleteCommand.RaiseCanExecuteChangedEvent();
            CreateCommand.RaiseCanExecuteChangedEvent();
            EditCommand.RaiseCanExecuteChangedEvent();

            RegisterAndContinueCommand.RaiseCanExecuteChangedEvent();
            RegisterAndShowTimelineCommand.RaiseCanExecuteChangedEvent();
            RegisterAndShowAcquisitionPhaseCommand.RaiseCanExecuteChangedEvent();

            RegisterAndUseShortcutCommand.RaiseCanExecuteChangedEvent();
        }

        #region Commands

        #region Create

        /// <summary>
        /// Async void command handler: the protected call runs the create-editor flow with no
        /// patient attached.
        /// </summary>
        private async void OnCreateCommandAsync(object param)
        {
            await _uiInteractionService.ExecuteProtectedAsync(CurrentPatientBackground, null).ConfigureAwait(false);
        }

        /// <summary>
        /// Disabled while an editor is the work area, so only one editor is open at a time.
        /// </summary>
        private bool CanCreateCommand(object param)
        {
            return !(ClientWorkSpace is PatientEditorViewModel);
        }

        #endregion

        private void OnIOTemplateConfigurationChanged(object templateConfiguration)
        {
            // Payloads of any other type are ignored and leave the current configuration
            // untouched.
            if (!(templateConfiguration is ShortcutConfiguration configurationOfShortcut))
                return;
            
                ShortCutConfiguration = configurationOfShortcut;
                IsIOShortCutButtonVisible = ShortCutConfiguration?.TemplateName != null;
        }

        #region Edit

        /// <summary>
        /// Shows an editor for the given patient in place of the current work area. The completion
        /// callback restores the previous work area and disposes the editor. If editor
        /// initialization throws, the previous work area is restored before the exception is
        /// rethrown.
        /// </summary>
        private async void OnEditCommandAsync(object param)
        {
            var patient = param as IPatientModel;

            await _uiInteractionService.ExecuteProtectedAsync(async _ =>
            {
                // Captured before the swap so both the completion callback and the catch block can
                // return to it.
                var previousClientWorkSpace = ClientWorkSpace;
                var editorViewModel = _patientEditorViewModelFactory();

                ClientWorkSpace = editorViewModel;

                try
                {
                    await editorViewModel.InitializeAsync(patient, savedPatient =>
                    {
                        ClientWorkSpace = previousClientWorkSpace;
                        editorViewModel.Dispose();
                    }).ConfigureAwait(false);
                }
                catch (Exception)
                {
                    ClientWorkSpace = previousClientWorkSpace;
                    throw;
                }
            }, patient).ConfigureAwait(false);
        }

        /// <summary>
        /// Requires that no editor is open, that the parameter is a patient, and that the model
        /// allows editing. The reason given through the out parameter is discarded.
        /// </summary>
        private bool CanEditCommand(object param)
        {
            if (ClientWorkSpace is PatientEditorViewModel)
                return false;

            if (param is not IPatientModel patient)
                return false;

            return _patientManagementModel.CanEditPatient(patient, out _);
        }

        #endregion

        private async void OnDeleteCommand(object param)
        {
            var patient = param as IPatientModel;

            // The protected call supplies the cancellation token passed to DeletePatientAsync.
            await _uiInteractionService.ExecuteProtectedAsync(
                ct => _patientManagementModel.DeletePatientAsync(patient, ct), patient).ConfigureAwait(false);
        }

        private bool CanDeleteCommand(object param)
        {
            if (ClientWorkSpace is PatientEditorViewModel)
                return false;

            // A null or non-patient parameter is passed to the model as null, which decides the
            // result.
            var patient = param as IPatientModel;

            return _patientManagementModel.CanDeletePatient(patient, out _);
        }

        private void OnUndeleteCommand(object param)
        {
            var patient = param as IPatientModel;

            // Restoring is a synchronous call on the patient manager, not on the screen model that
            // handles deletion.
            _uiInteractionService.ExecuteProtected(() => _patientManager.UndeletePatient(patient), patient);
        }

        private bool CanUndeleteCommand(object param)
        {
            if (ClientWorkSpace is PatientEditorViewModel)
                return false;

            var patient = param as IPatientModel;

            return _patientManager.CanUndelete(patient, out _);
        }


        #region Register and ...

        /// <summary>
        /// Picks the target from the patient's media history. A patient with a LatestMediaDate goes
        /// to the timeline; one without, or a null parameter, goes to the acquisition phase.
        /// CanRegisterAndContinueCommand uses the same branch.
        /// </summary>
        private void OnRegisterAndContinueCommand(object param)
        {
            var patient = param as IPatientModel;
            var latestMediaDate = patient?.LatestMediaDate;

            if (latestMediaDate != null)
                OnRegisterAndShowTimelineCommand(patient);
            else
                OnRegisterAndShowAcquisitionPhaseCommand(patient);
        }

        private bool CanRegisterAndContinueCommand(object param)
        {
            var patient = param as IPatientModel;
            var latestMediaDate = patient?.LatestMediaDate;

            if (latestMediaDate != null)
                return CanRegisterAndShowTimelineCommand(patient);

            return CanRegisterAndShowAcquisitionPhaseCommand(patient);
        }

        private void OnRegisterAndShowTimelineCommand(object param)
        {
            var patient = param as IPatientModel;
            _uiInteractionService.ExecuteProtected(
                () => _patientManagementModel.RegisterPatientAndShowTimeline(patient), patient);
        }

        /// <summary>
        /// The model's permission is checked first. Media counts as displayable if the patient has
        /// a LatestMediaDate. Otherwise it counts only when MediaFilter.ShowDeletedData is set and
        /// the background check reported true; a check still pending reads as false.
        /// </summary>
        private bool CanRegisterAndShowTimelineCommand(object param)
        {
            bool HasDisplayableMedia(IPatientModel patient)
            {
                if (patient.LatestMediaDate != null)
                    return true;

                if (!MediaFilter.ShowDeletedData)
                    return false;

                return _patientHasDisplayableMediaManager.HasDisplayableMedia == true;
            }

            var patient = param as IPatientModel;

            if (!_patientManagementModel.CanRegisterAndShowTimeline(patient, out _))
                return false;

            return HasDisplayableMedia(patient);
        }

        private void OnRegisterAndShowAcquisitionPhaseCommand(object param)
        {
            var patient = param as IPatientModel;
            _uiInteractionService.ExecuteProtected(() => _patientManagementModel.RegisterAndShowExposurePhase(patient),
                patient);
        }

        private void OnRegisterAndUseShortcutCommand(object param)
        {
            var patient = param as IPatientModel;
            _uiInteractionService.ExecuteProtected(() => _patientManagementModel.RegisterAndUseShortcut(patient),
                patient);
        }

        /// <summary>
        /// Unlike the timeline check, this needs only the model's permission, not any media.
        /// </summary>
        private bool CanRegisterAndShowAcquisitionPhaseCommand(object param)
        {
            var patient = param as IPatientModel;
            return _patientManagementModel.CanRegisterAndShowExposurePhase(patient, out _);
        }

        private bool CanRegisterAndUseShortcutCommand(object param)
        {
            // The shortcut command follows the current selection, not the command parameter, and
            // it is refreshed by UpdateCommandStates.
            if (_selectedPatient == null)
                return false;
            if (_selectedPatient.IsDeleted)
                return false;
            return true;
        }

        #endregion

        /// <summary>
        /// Opens an empty editor to create a patient, using the same swap-and-restore pattern as
        /// the edit flow. After a save, the previous work area returns, the editor is disposed, and
        /// a saved patient is registered and taken to the exposure phase. A null result only
        /// restores the work area.
        /// </summary>
        private async System.Threading.Tasks.Task CurrentPatientBackground(CancellationToken c)
        {
            var previousClientWorkSpace = ClientWorkSpace;
            var editorViewModel = _patientEditorViewModelFactory();

            ClientWorkSpace = editorViewModel;

            try
            {
                await editorViewModel.InitializeAsync(
                    default(IPatientModel),
                    savedPatient =>
                    {
                        ClientWorkSpace = previousClientWorkSpace;
                        editorViewModel.Dispose();

                        // A null saved patient ends the flow without registering anyone.
                        if (savedPatient == null)
                            return;

                        _uiInteractionService.ExecuteProtected(
                            () => _patientManagementModel.RegisterAndShowExposurePhase(savedPatient), savedPatient);
                    }).ConfigureAwait(false);
            }
            catch (Exception)
            {
                // On failure the previous work area is restored and the editor disposed before the
                // exception is rethrown to the protected caller.
                ClientWorkSpace = previousClientWorkSpace;
                editorViewModel.Dispose();
                throw;
            }
        }
        #endregion
    }
}
