using VelnoLin.Business.Model.Contracts.Configuration.PatientManagement;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Async;
using VelnoLin.Tools.Extensions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using System.Windows.Media;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.PatientManagement.Model;
using Evvovik.PatientManagement.Internal;
using Evvovik.PatientManagement.Events;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.PatientManagement.Contracts.Events;
using PatientUpdatedEventArgs = VelnoLin.Business.PatientManagement.Contracts.UpdatedPatient;
using Evvovik.PatientManagement.Resources;
using VelnoLin.Business.PatientManagement.Contracts.Configuration;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.PatientManagement.ViewModel
{
    /// <summary>
    /// Represents a ViewModel for the display of a patient's registration within the main workflow.
    /// </summary>
    public sealed class PatientRegistrationDisplayViewModel : ViewModelBase
    {
        /// <summary>
        /// The logger for this instance.
        /// </summary>
        private ILogger _logger;

        /// <summary>
        /// The registered configuration gateway to manage hipaa configuration.
        /// </summary>
        private readonly IHipaaConfigurationGateway _hipaaConfigurationGateway;

        /// <summary>
        /// A reference to the workflow-manager.
        /// </summary>
        private readonly IWorkflowManager _workflowManager;

        /// <summary>
        /// The registered service for the patient management ui interaction.
        /// </summary>
        private readonly PatientManagementUiInteractionService _uiInteractionService;

        /// <summary>
        /// The registered patient manager to manage patients.
        /// </summary>
        private readonly IPatientManager _patientManager;

        /// <summary>
        /// The registered patient management model to check for ambiguity.
        /// </summary>
        private readonly PatientManagementModel _patientManagementModel;

        /// <summary>
        /// The registered patient registration manager to register patients.
        /// </summary>
        private readonly IPatientRegistrationManager _patientRegistrationManager;

        /// <summary>
        /// A value indicating if this instance has already been disposed.
        /// </summary>
        private bool _isDisposed;

        /// <summary>
        /// The subscriptions of this instance to the event-aggregator.
        /// </summary>
        private OwsWeakEventSubscriptionManager _subscriptions;

        /// <summary>
        /// The ambiguous state.
        /// </summary>
        private bool _isAmbiguous;

        /// <summary>
        /// The tooltip.
        /// </summary>
        private string _toolTip;

        /// <summary>
        /// The registered patient.
        /// </summary>
        private IPatientModel _registeredPatient;

        /// <summary>
        /// The lock for this instance.
        /// </summary>
        private object _lock;

        /// <summary>
        /// The task which is used to initialize the instance to be asynchronously awaitable.
        /// </summary>
        private readonly SynchronizerTask _initializationTask;

        /// <summary>
        /// The singular asynchronous operation which is used to update the patient's image.
        /// </summary>
        private readonly AsyncSingularExecutor _updatePatientImageOperation;

        /// <summary>
        /// The singular asynchronous operation which is used to update the patient's details.
        /// </summary>
        private readonly AsyncSingularExecutor _updatePatientDetailsOperation;

        /// <summary>
        /// A value indicating if this instance has been initialized.
        /// </summary>
        public bool IsInitialized { get; private set; }

        /// <summary>
        /// The last name.
        /// </summary>
        public ValueBox<string> LastName { get; }

        /// <summary>
        /// The first name.
        /// </summary>
        public ValueBox<string> FirstName { get; }

        /// <summary>
        /// The card id.
        /// </summary>
        public ValueBox<string> CardId { get; }

        /// <summary>
        /// The birth date.
        /// </summary>
        public ValueBox<string> BirthDate { get; }

        /// <summary>
        /// The patient's gender.
        /// </summary>
        public ValueBox<Task<Sex>> Gender { get; }

        /// <summary>
        /// The patient image.
        /// </summary>
        public ValueBox<Task<ImageSource>> PatientImage { get; }

        /// <summary>
        /// The tooltip.
        /// </summary>
        public string ToolTip
        {
            get => _toolTip;
            private set
            {
                if (value == _toolTip)
                    return;

                _toolTip = value;

                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The registered patient.
        /// </summary>
        public IPatientModel RegisteredPatient => _registeredPatient;

        /// <summary>
        /// A value indicating if the patient is ambiguous.
        /// </summary>
        public bool IsAmbiguous
        {
            get => _isAmbiguous;
            set
            {
                if (value == _isAmbiguous) 
                    return;

                _isAmbiguous = value;

                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Closes the currently registered <see cref="Patient"/>.
        /// </summary>
        public IOwsUICommand CloseCurrentPatientCommand { get; }

        /// <summary>
        /// An event raised whenever a flashes are requested.
        /// </summary>
        public event EventHandler RequestFlash;

        /// <summary>
        /// Creates a new instance of the <see cref="PatientRegistrationDisplayViewModel"/> class.
        /// </summary>
        /// <param name="loggerService">The logger service to get the logger for this instance.</param>
        /// <param name="eventAggregator">The event-aggregator to subscribe to all required events.</param>
        /// <param name="workflowManager">A reference to the workflow-manager.</param>
        /// <param name="patientManager">The patient management to manage patients with.</param>
        /// <param name="hipaaConfigurationGateway">The gateway to manage hipaa configuration.</param>
        /// <param name="patientManagementModel">The patient management model to check for ambiguity.</param>
        /// <param name="patientRegistrationManager">The patient registration manager to register patients.</param>
        /// <param name="uiInteractionService">The service to interact with the user-interface.</param>
        public PatientRegistrationDisplayViewModel(ILoggerService loggerService, IOwsEventAggregator eventAggregator, IWorkflowManager workflowManager, IPatientManager patientManager, IHipaaConfigurationGateway hipaaConfigurationGateway, PatientManagementModel patientManagementModel, IPatientRegistrationManager patientRegistrationManager, PatientManagementUiInteractionService uiInteractionService)
        {
            _logger = loggerService.GetLogger(GetType());
            _toolTip = string.Empty;
            _lock = new object();

            _initializationTask = new SynchronizerTask();
            _updatePatientImageOperation = new AsyncSingularExecutor();
            _updatePatientDetailsOperation = new AsyncSingularExecutor();
            LastName = new ValueBox<string>();
            FirstName = new ValueBox<string>();
            CardId = new ValueBox<string>();
            BirthDate = new ValueBox<string>();
            Gender = new ValueBox<Task<Sex>>();
            PatientImage = new ValueBox<Task<ImageSource>>();

            _workflowManager = workflowManager;
            _patientManager = patientManager;
            _hipaaConfigurationGateway = hipaaConfigurationGateway;
            _patientManagementModel = patientManagementModel;
            _patientRegistrationManager = patientRegistrationManager;
            _uiInteractionService = uiInteractionService;
            _subscriptions = new OwsWeakEventSubscriptionManager(this, eventAggregator);
            CloseCurrentPatientCommand = new OwsUICommand(OnCloseCurrentPatient, CanExecuteCloseCurrentPatient);

            // Started from the constructor and not awaited; the flag IsInitialized turns true only
            // after every subscription and the first configuration are in place.
            InitializeAsync();
        }

        /// <inheritdoc cref="ViewModelBase.Dispose(bool)"/>
        protected override void Dispose(bool isDisposing)
        {
            // Subscriptions are released only once; the base class is still called on every call.
            if (!_isDisposed)
            {
                _subscriptions.Dispose();
                _isDisposed = true;
            }

            base.Dispose(isDisposing);
        }

        /// <summary>
        /// Raises the <see cref="RequestFlash"/> event.
        /// </summary>
        private void TriggerFlashing()
        {
            // The handler is copied to a local first so an unsubscription on another thread cannot
            // leave it null between the check and the call.
            var requestFlash = RequestFlash;

            if (requestFlash == null)
                return;

            requestFlash(this, EventArgs.Empty);
        }

        /// <summary>
        /// Determines if the user is able to close the current patient.
        /// </summary>
        /// <param name="data">The additional data of this operation.</param>
        /// <returns>Determines if the user is able to close the current patient.</returns>
        private bool CanExecuteCloseCurrentPatient(object data)
        {
            // Closing needs a registered patient, permission from the registration manager and a
            // home step the workflow allows.
            if (_registeredPatient == null || !_patientRegistrationManager.CanRegisterPatient(null))
                return false;

            return _workflowManager.CanPerformWorkflowStep<HomeWorkflowStep>();
        }

        /// <summary>
        /// Closes the current patient.
        /// </summary>
        /// <param name="data">The additional data of this operation.</param>
        private void OnCloseCurrentPatient(object data)
        {
            _uiInteractionService.ExecuteProtected(() =>
            {
                // The condition is checked again inside the protected call because it may have
                // changed since the command was enabled.
                if (!CanExecuteCloseCurrentPatient(data))
                    return;

                _workflowManager.PerformWorkflowStep<HomeWorkflowStep>();
            }, _registeredPatient);
        }

        /// <summary>
        /// Handles the received event <see cref="PatientDisplayFlashEvent"/>.
        /// </summary>
        /// <param name="eventArgs">The event args.</param>
        private void OnPatientDisplayFlashEvent(PatientDisplayFlashEventArgs eventArgs)
        {
            TriggerFlashing();
        }

        /// <summary>
        /// Assigns the specified patient.
        /// </summary>
        /// <param name="patient">The patient.</param>
        private void AssignPatient(IPatientModel patient)
        {
            // The lock orders the assignment against configuration and image events so the details
            // and image are always started for the same patient as RegisteredPatient.
            lock (_lock)
            {
                _registeredPatient = patient;
                RaisePropertyChanged(nameof(RegisteredPatient));
                UpdatePatientDetails(patient);
                UpdatePatientImage(patient);
            }
        }

        /// <summary>
        /// Updates the patients image.
        /// </summary>
        /// <param name="patient">The registered patient.</param>
        private void UpdatePatientImage(IPatientModel patient)
        {
            // When the image is hidden a completed null task is stored at once, so the patient's
            // image is never requested while the configuration hides it.
            PatientImage.Value = PatientImage.Show ?
                Utilities.ExecuteProtectedAsync(() =>
                        _updatePatientImageOperation.ExecuteAsync<ImageSource>(async cancellationToken =>
                    {
                        if (patient == null)
                            return null;

                        // Image and detail updates wait for initialization, so a registration
                        // event arriving before the HIPAA configuration is applied is shown with
                        // the configured visibility, not the defaults.
                        await _initializationTask.ConfigureAwait(false);

                        try
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            
                            var imageStream = await _patientManager.TryGetPatientImageAsync(patient.Guid, cancellationToken).ConfigureAwait(false);
                            // The token is checked again after the await so a lookup superseded by
                            // a newer call yields no image rather than a stale one.
                            cancellationToken.ThrowIfCancellationRequested();
                            
                            return imageStream == null ? null : imageStream.ToBitmapImage();
                        }
                        catch (OperationCanceledException)
                        {
                            return null;
                        }
                        catch (Exception exception)
                        {
                            _logger.Error($"Could not get patient-image for patient [guid={patient.Guid}]", exception);
                            return null;
                        }
                    }), _logger, "GetPatientImageAsync", null) : Task.FromResult<ImageSource>(null);
        }

        /// <summary>
        /// Updates the patient details.
        /// </summary>
        /// <param name="patient">The registered patient.</param>
        private void UpdatePatientDetails(IPatientModel patient)
        {
            Utilities.ExecuteProtectedAsync(() => _updatePatientDetailsOperation.ExecuteAsync(async cancellationToken =>
            {
                await _initializationTask.ConfigureAwait(false);

                // Hidden fields and a null patient both end up as an empty string, never null, so
                // the bindings always receive text.
                LastName.Value = (LastName.Show ? patient?.LastName : null) ?? string.Empty;
                FirstName.Value = (FirstName.Show ? patient?.FirstName : null) ?? string.Empty;
                CardId.Value = (CardId.Show ? patient?.CardId : null) ?? string.Empty;
                BirthDate.Value = (BirthDate.Show ? Utilities.ConvertToString(patient?.BirthDate) : null) ?? string.Empty;
                // Gender is not subject to the privacy settings; with no patient it falls back to
                // the default value of Sex.
                Gender.Value = Task.FromResult(patient?.Gender ?? default(Sex));

                if (patient == null)
                    IsAmbiguous = false;
                else
                    IsAmbiguous = await _patientManagementModel.IsAmbiguousAsync(patient, new Dictionary<string, bool>
                                  {
                                      {nameof(LastName), LastName.Show},
                                      {nameof(FirstName), FirstName.Show},
                                      {nameof(CardId), CardId.Show},
                                      {nameof(BirthDate), BirthDate.Show}
                                  }, cancellationToken).ConfigureAwait(false);

                // When ambiguous, the card id is replaced by the warning text, since the displayed
                // fields cannot tell the patients apart.
                if (IsAmbiguous)
                {
                    CardId.Value = Resources.Properties.Resources.GFAWarningCardId;
                    ToolTip = Resources.Properties.Resources.GFAWarningCardId;
                }
                else
                    ToolTip = string.Empty;
            }), _logger, "UpdatePatientDetailsAsync");
        }

        /// <summary>
        /// Applies a configuration.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        private void ApplyHipaaConfiguration(HipaaConfiguration configuration)
        {
            lock (_lock)
            {
                var showedPatientImage = PatientImage.Show;

                // A null configuration shows every field.
                if (configuration != null)
                {
                    LastName.Show = ComputeShow(configuration.ShowLastName);
                    FirstName.Show = ComputeShow(configuration.ShowFirstName);
                    CardId.Show = ComputeShow(configuration.ShowCardId);
                    BirthDate.Show = ComputeShow(configuration.ShowBirthDate);
                    PatientImage.Show = ComputeShow(configuration.ShowPatientImage);
                }
                else
                {
                    LastName.Show = true;
                    FirstName.Show = true;
                    CardId.Show = true;
                    BirthDate.Show = true;
                    PatientImage.Show = true;
                }

                // Details are always rebuilt because any visibility change alters the text shown
                // and the ambiguity check.
                UpdatePatientDetails(_registeredPatient);

                // The image is reloaded only when it changes from hidden to shown; while it stays
                // shown the current image is kept, and when it becomes hidden the old one is not
                // cleared here.
                if (PatientImage.Show && PatientImage.Show != showedPatientImage)
                    UpdatePatientImage(_registeredPatient);
            }

            bool ComputeShow(bool show)
            {
                // When the configuration is not meant for the patient display, every field is
                // shown whatever its own flag says.
                if (configuration.UseOnPatientDisplay)
                    return show;
                else
                    return true;
            }
        }

        /// <summary>
        /// Handles the received event <see cref="PatientRegistrationUpdatedEvent"/>.
        /// </summary>
        /// <param name="eventArgs">The event args.</param>
        private void OnPatientRegistrationUpdated(PatientRegistrationUpdatedEventArgs eventArgs)
        {
            AssignPatient(eventArgs.NewModel);
        }

        /// <summary>
        /// Handles the received event <see cref="PatientRegistrationChangedEvent"/>.
        /// </summary>
        /// <param name="eventArgs">The event args.</param>
        private void OnPatientRegistrationChanged(PatientRegistrationChangedEventArgs eventArgs)
        {
            AssignPatient(eventArgs.Current);

            // Flashing only happens when a patient is registered, not when one is closed.
            if (eventArgs.Current != null)
                TriggerFlashing();
        }

        /// <summary>
        /// Handles the received event <see cref="ConnectionStateChangedEvent"/>.
        /// </summary>
        /// <param name="args">The event args.</param>
        private void OnNotificationSystemConnectionChanged(ConnectionStateChangedEventArgument args)
        {
            // Only a reconnection of the notification service reloads the image, since image
            // change events may have been missed while it was down.
            if (args.ConnectionType != ConnectionType.NotificationService)
                return;

            if (args.ConnectionState != ConnectionState.Connected)
                return;

            lock (_lock)
            {
                if (_registeredPatient != null)
                    UpdatePatientImage(_registeredPatient);
            }
        }

        /// <summary>
        /// Handles the received event <see cref="PatientImageChangedEvent"/>.
        /// </summary>
        /// <param name="args">The event args.</param>
        private void OnPatientImageChanged(PatientImageChangedEventArgs args)
        {
            lock (_lock)
            {
                // Image changes of other patients are ignored; with no registered patient the guid
                // comparison fails and nothing is loaded.
                if (_registeredPatient?.Guid == args.PatientGuid)
                    UpdatePatientImage(_registeredPatient);
            }
        }

        /// <summary>
        /// Handles the received event <see cref="HipaaConfigurationChangedEvent"/>.
        /// </summary>
        /// <param name="eventArgs">The event args.</param>
        private void OnHipaaConfigurationChanged(HipaaConfigurationChangedEventArgs eventArgs)
        {
            ApplyHipaaConfiguration(eventArgs.NewConfiguration);
        }

        /// <summary>
        /// Handles the received event <see cref="PatientUpdatedEvent"/>.
        /// </summary>
        /// <param name="args">The event args.</param>
        private void OnPatientUpdated(PatientUpdatedEventArgs args)
        {
            // The registered patient is checked against the new data first; only when that does
            // not match is the old data checked too, since a patient changing away from the
            // registered one can also end an ambiguity.
            if (UpdateAmbiguousInformation(args.NewModel))
                return;

            UpdateAmbiguousInformation(args.OldModel);
        }

        /// <summary>
        /// Handles the received event <see cref="PatientCreatedEvent"/>.
        /// </summary>
        /// <param name="args">The event args.</param>
        private void OnPatientCreated(PatientCreatedEventArgs args)
        {
            UpdateAmbiguousInformation(args.CreatedModel);
        }

        /// <summary>
        /// Updates the ambiguous information.
        /// </summary>
        /// <param name="otherPatient">The other patient.</param>
        /// <returns>A value indicating if the registered patient is ambiguous.</returns>
        private bool UpdateAmbiguousInformation(IPatientModel otherPatient)
        {
            // A quick local pre-check deciding whether a full recalculation through
            // UpdatePatientDetails is worth it. It returns true only when it triggered one.
            if (otherPatient == null)
                return false;

            lock (_lock)
            {
                // A visible card id separates any two patients, and the registered patient's own
                // updates are not treated as a conflict.
                if (_registeredPatient == null || _registeredPatient.Guid == otherPatient.Guid || CardId.Show)
                    return false;

                // A field rules out confusion only when it differs and is shown; a hidden field
                // never separates two patients.
                if (!_registeredPatient.LastName.Equals(otherPatient.LastName, StringComparison.InvariantCultureIgnoreCase) && LastName.Show)
                    return false;

                if (!_registeredPatient.FirstName.Equals(otherPatient.FirstName, StringComparison.InvariantCultureIgnoreCase) && FirstName.Show)
                    return false;

                var registeredPatientBirthDate = _registeredPatient.BirthDate;
                var otherPatientBirthDate = otherPatient.BirthDate;

                // Birth dates are compared with the operator; the case-insensitive comparison
                // applies only to the names.
                if (registeredPatientBirthDate != otherPatientBirthDate && BirthDate.Show)
                    return false;

                UpdatePatientDetails(_registeredPatient);
                return true;
            }
        }

        /// <summary>
        /// Initialize the instance to be awaitable in an asynchronous context.
        /// </summary>
        private async void InitializeAsync()
        {
            IsInitialized = false;
            RaisePropertyChanged(nameof(IsInitialized));

            // All handlers are subscribed before the configuration is read, so a configuration
            // change made during the read still reaches the instance.
            _initializationTask.RunAttached(async () =>
            {
                // Handlers run on background threads, which is why the shared patient state is
                // guarded by _lock.
                await _subscriptions.SubscribeAsync<PatientCreatedEvent, PatientCreatedEventArgs>(OnPatientCreated, CancellationToken.None, OwsThreadOption.BackgroundThread).ConfigureAwait(false);
                await _subscriptions.SubscribeAsync<PatientUpdatedEvent, PatientUpdatedEventArgs>(OnPatientUpdated, CancellationToken.None, OwsThreadOption.BackgroundThread).ConfigureAwait(false);
                await _subscriptions.SubscribeAsync<PatientImageChangedEvent, PatientImageChangedEventArgs>(OnPatientImageChanged, CancellationToken.None, OwsThreadOption.BackgroundThread).ConfigureAwait(false);
                await _subscriptions.SubscribeAsync<ConnectionStateChangedEvent, ConnectionStateChangedEventArgument>(OnNotificationSystemConnectionChanged, CancellationToken.None, OwsThreadOption.BackgroundThread).ConfigureAwait(false);
                await _subscriptions.SubscribeAsync<PatientRegistrationChangedEvent, PatientRegistrationChangedEventArgs>(OnPatientRegistrationChanged, CancellationToken.None, OwsThreadOption.BackgroundThread).ConfigureAwait(false);
                await _subscriptions.SubscribeAsync<PatientRegistrationUpdatedEvent, PatientRegistrationUpdatedEventArgs>(OnPatientRegistrationUpdated, CancellationToken.None, OwsThreadOption.BackgroundThread).ConfigureAwait(false);
                await _subscriptions.SubscribeAsync<PatientDisplayFlashEvent, PatientDisplayFlashEventArgs>(OnPatientDisplayFlashEvent, CancellationToken.None, OwsThreadOption.BackgroundThread).ConfigureAwait(false);
                await _subscriptions.SubscribeAsync<Evvovik.Sidexis.Business.Common.Contracts.Events.ConfigurationSaveEvents.HipaaConfigurationChangedEvent, HipaaConfiguration>(configuration => OnHipaaConfigurationChanged(new HipaaConfigurationChangedEventArgs(configuration)), CancellationToken.None, OwsThreadOption.BackgroundThread).ConfigureAwait(false);
                try
                {
                    var hipaaConfiguration = await _hipaaConfigurationGateway.GetHipaaConfigurationAsync().ConfigureAwait(false);
                    ApplyHipaaConfiguration(hipaaConfiguration);
                }
                catch (Exception e)
                {
                    _logger.Error("Could not load the HIPAA configuration", e);
                }
            });

            await _initializationTask.ConfigureAwait(false);

            IsInitialized = true;
            RaisePropertyChanged(nameof(IsInitialized));
        }
    }
}
