using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Evvovik.Business.PatientManagement;
using Evvovik.Business.PatientManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.CommonEvents;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.Events;
using VelnoLin.Data.Dto;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Patient;
using Xunit;
using PatientResources = Evvovik.PatientManagement.Resources.Properties.Resources;

namespace Business.Tests
{
    /// <summary>
    /// Tests of the patient editing model and its helpers, run against in-memory fakes. xUnit makes
    /// a new instance for every test, so the recorded lists always start empty.
    /// </summary>
    public class PatientManagementTests
    {
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly FakePatientManager _patientManager = new FakePatientManager();
        private readonly FakeWorkflowManager _workflowManager = new FakeWorkflowManager();
        private readonly List<string> _confirmMessages = new List<string>();

        public PatientManagementTests()
        {
            // Created off the test thread: without a UI synchronization context the UI-thread
            // subscriptions of the models run on the publishing thread.
            _eventAggregator = Task.Run(() => (IOwsEventAggregator)new OwsEventAggregator()).Result;
            // Collects the text of every confirmation request. An empty list means no message was
            // shown to the user.
            _eventAggregator.GetEvent<ConfirmMessageEvent>().Subscribe(message => _confirmMessages.AddRange(message.Messages), true);
        }

        /// <summary>
        /// The same fake patient manager and workflow manager go to both PatientManagement and the
        /// model, so calls from either side land in one recording. A test path that reaches one of
        /// the null services fails with a NullReferenceException.
        /// </summary>
        private PatientManagementModel CreateModel()
        {
            // Services the tested paths do not reach (layout, media session, locker, dialogs, users,
            // privacy settings) are not handed in.
            var patientManagement = new PatientManagement(_patientManager, null, _workflowManager);
            return new PatientManagementModel(null, patientManagement, null, null, _eventAggregator, new NullLoggerService(),
                null, _patientManager, _workflowManager, null, null, null, new FakeNotificationReceiver(), null);
        }

        [Fact]
        public void NewPatient_IsCreatedSavedAnnouncedAndRegisteredForAcquisition()
        {
            var model = CreateModel();
            var created = new List<IPatientModel>();
            _eventAggregator.GetEvent<PatientCreatedEvent>().Subscribe(created.Add, true);

            model.NewPatientCommand.Execute(null);
            Assert.True(model.IsInEditState);
            // Guid.Empty marks a patient that has not been stored yet.
            Assert.Equal(Guid.Empty, model.EditPatient.Guid);
            model.EditPatient.LastName = "Doe";
            model.EditPatient.FirstName = "Jane";
            model.EditPatient.BirthDate = new DateTime(1980, 5, 17);
            // An empty card id has to reach the store as null, as checked below.
            model.EditPatient.CardId = string.Empty;
            model.EditPatient.InsuranceNumber = "INS-1";

            model.SavePatient();

            IPatientModel saved = Assert.Single(_patientManager.Saved);
            // CreatedFrom is the PatientInfo the model passed to CreatePatientModel.
            Assert.Equal(new[] { "Jane", "Doe" }, new[] { _patientManager.CreatedFrom.FirstName, _patientManager.CreatedFrom.LastName });
            // The fake's CreatePatientModel does not copy InsuranceNumber, so this value must be
            // set by the model after creation.
            Assert.Equal("INS-1", saved.InsuranceNumber);
            Assert.Null(saved.CardId);
            Assert.Same(saved, Assert.Single(created));
            // The editor is closed (workflow enabled again) before the new patient is registered
            // and the acquisition phase (device selection) is entered.
            Assert.Equal(new[] { "Disable", "Enable", "Can PatientRegistrationWorkflowStep", "Perform PatientRegistrationWorkflowStep", "Can DeviceSelectionWorkflowStep", "Perform DeviceSelectionWorkflowStep" }, _workflowManager.Calls);
            // Single because device selection uses the step overload without a payload. Only the
            // registration step records one.
            Assert.Equal(saved.Guid, ((RegisterPatientPayload)_workflowManager.Payloads.Single()).PatientGuid);
            Assert.False(model.IsInEditState);
            Assert.Null(model.EditPatient);
            Assert.Empty(_confirmMessages);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void EditedPatient_IsSavedOnlyIfNotChangedAtAnotherStationMeanwhile(bool changedElsewhere)
        {
            var stored = _patientManager.Store(new PatientDto { Guid = Guid.NewGuid(), Key = 7, LastName = "Doe", FirstName = "Jane" });
            var model = CreateModel();
            var updates = new List<UpdatedPatient>();
            _eventAggregator.GetEvent<PatientUpdatedEvent>().Subscribe(updates.Add, true);
            model.SelectedPatient = stored;

            model.EditPatientCommand.Execute(null);
            // Editing works on a clone, so the stored record stays unchanged until the save.
            Assert.NotSame(stored, model.EditPatient);
            model.EditPatient.FirstName = "Janet";
            if (changedElsewhere)
            {
                // Replacing the record under the same Guid stands for a save at another station
                // between opening the editor and saving here.
                _patientManager.Store(new PatientDto { Guid = stored.Guid, Key = 7, LastName = "Doe-Smith", FirstName = "Jane" });
            }

            model.SavePatient();

            // The read lock is taken and released exactly once in both cases, including when the
            // save is refused.
            Assert.Equal(new[] { stored.Guid }, _patientManager.ReadLocked);
            Assert.Equal(new[] { stored.Guid }, _patientManager.Released);
            if (changedElsewhere)
            {
                // On a conflict nothing is written or announced. The only result is the
                // confirmation message.
                Assert.Empty(_patientManager.Saved);
                Assert.Empty(updates);
                Assert.Equal(new[] { PatientResources.PatientEditedAtAnotherStation }, _confirmMessages);
            }
            else
            {
                Assert.Equal("Janet", Assert.Single(_patientManager.Saved).FirstName);
                // The update event's StoredPatient still holds the name from before the edit.
                Assert.Equal("Jane", Assert.Single(updates).StoredPatient.FirstName);
                Assert.Empty(_confirmMessages);
            }
            // The editor closes whether or not the save went through.
            Assert.False(model.IsInEditState);
        }

        [Fact]
        public void SaveBlockedByLocks_NamesEachStationOnceAndAddsTheRetryHint()
        {
            var instance = Guid.NewGuid();
            // CreatePatientModel throws this. StationA holds two locks of different levels but
            // must be named only once.
            _patientManager.CreateFailure = new LockException("locked", LockerValidationState.Locked, new[]
            {
                new BlockingLockInfo(instance, "StationA", LockLevel.Write),
                new BlockingLockInfo(instance, "StationA", LockLevel.Read),
                new BlockingLockInfo(instance, "StationB", LockLevel.Write),
            });
            var model = CreateModel();
            model.NewPatientCommand.Execute(null);
            model.EditPatient.LastName = "Doe";
            model.EditPatient.FirstName = "Jane";

            model.SavePatient();

            string message = Assert.Single(_confirmMessages);
            Assert.Contains("Doe, Jane", message);
            // Stations are joined with ", " in the order they were first seen. With the infos
            // above that gives "StationA, StationB".
            Assert.Contains(PatientResources.Stations + ": StationA, StationB", message);
            // The retry hint is formatted with Environment.NewLine as its argument and closes the
            // message.
            Assert.EndsWith(string.Format(PatientResources.LockFailedInfoMessageInformOnRetry, Environment.NewLine), message);
            Assert.Empty(_patientManager.Saved);
            // A failed save still closes the editor and gives the workflow back.
            Assert.False(model.IsInEditState);
            // No registration step follows a failed save.
            Assert.Equal(new[] { "Disable", "Enable" }, _workflowManager.Calls);
        }

        [Fact]
        public void RegisterPatientAndShowTimeline_StopsWhenTheRegistrationIsCancelled()
        {
            var patient = _patientManager.Store(new PatientDto { Guid = Guid.NewGuid() });
            var patientManagement = new PatientManagement(_patientManager, null, _workflowManager);

            // Setting Cancel while the step runs stands for the user cancelling the registration.
            _workflowManager.OnPerform = payload => ((RegisterPatientPayloadBase)payload).Cancel = true;
            patientManagement.RegisterPatientAndShowTimeline(patient);
            // After a cancel the timeline (media selection) step is not performed.
            Assert.DoesNotContain("Perform MediaSelectionWorkflowStep", _workflowManager.Calls);

            _workflowManager.Calls.Clear();
            _workflowManager.OnPerform = null;
            patientManagement.RegisterPatientAndShowTimeline(patient);
            Assert.Equal(new[] { "Can PatientRegistrationWorkflowStep", "Perform PatientRegistrationWorkflowStep", "Can MediaSelectionWorkflowStep", "Perform MediaSelectionWorkflowStep" }, _workflowManager.Calls);
            // The registration payload is compared against the patient model itself.
            Assert.True(((RegisterPatientPayloadBase)_workflowManager.Payloads.Last()).Equals(patient));
        }

        [Fact]
        public void PatientDisplayModel_FollowsOnlyTheRegisteredPatient()
        {
            var registered = new PatientData { Guid = Guid.NewGuid(), LastName = "Doe" };
            var model = new PatientDisplayModel(_eventAggregator);
            var changes = new List<string>();
            model.PropertyChanged += (sender, args) => changes.Add(args.PropertyName);

            _eventAggregator.GetEvent<PatientRegistrationChangedEvent>().Publish(new PatientRegistrationChangedEventArgs(null, registered));
            // A modification of a different patient (other Guid) must leave CurrentPatient alone
            // and raise no change.
            _eventAggregator.GetEvent<PatientModifiedEvent>().Publish(new PatientData { Guid = Guid.NewGuid(), LastName = "Other" });
            Assert.Same(registered, model.CurrentPatient);

            var saved = new PatientData { Guid = registered.Guid, LastName = "Doe-Smith" };
            _eventAggregator.GetEvent<PatientSavedEvent>().Publish(saved);
            Assert.Same(saved, model.CurrentPatient);
            // One change for the registration and one for the save. The ignored event added none.
            Assert.Equal(2, changes.Count);

            // After Dispose, events no longer reach the model.
            model.Dispose();
            _eventAggregator.GetEvent<PatientSavedEvent>().Publish(new PatientData { Guid = registered.Guid });
            Assert.Same(saved, model.CurrentPatient);
        }

        /// <summary>A stored patient: the record as the store holds it.</summary>
        internal sealed class StoredPatient : PatientData, IPatientModelInternal
        {
            /// <summary>
            /// Only Guid, Key and the names are taken from the dto. Other fields stay at their
            /// defaults.
            /// </summary>
            public StoredPatient(PatientDto patient)
            {
                Patient = patient;
                Guid = patient.Guid;
                Key = patient.Key;
                FirstName = patient.FirstName;
                LastName = patient.LastName;
            }

            public PatientDto Patient { get; }

            /// <summary>
            /// The clone shares the same dto but copies the current names, so edits on it leave
            /// this object unchanged.
            /// </summary>
            public IPatientModel Clone()
            {
                return new StoredPatient(Patient) { FirstName = FirstName, LastName = LastName };
            }
        }

        /// <summary>
        /// Records reads, locks, releases and saves. Members the tested paths must not reach throw
        /// NotSupportedException, so an unexpected call fails the test.
        /// </summary>
        internal sealed class FakePatientManager : IPatientManager
        {
            private readonly Dictionary<Guid, StoredPatient> _store = new Dictionary<Guid, StoredPatient>();

            public List<IPatientModel> Saved { get; } = new List<IPatientModel>();
            public List<Guid> ReadLocked { get; } = new List<Guid>();
            public List<Guid> Released { get; } = new List<Guid>();
            public PatientInfo CreatedFrom { get; private set; }
            public Exception CreateFailure { get; set; }
            public IPatientModel CurrentPatientModel { get; set; }

            public StoredPatient Store(PatientDto patient)
            {
                var stored = new StoredPatient(patient);
                // The same Guid overwrites the entry, which is how tests simulate a change made
                // elsewhere.
                _store[patient.Guid] = stored;
                return stored;
            }

            public IPatientModel CreatePatientModel(PatientInfo patientInfo)
            {
                // The failure is thrown before CreatedFrom is set, so a failed create leaves it
                // null.
                if (CreateFailure != null)
                {
                    throw CreateFailure;
                }

                CreatedFrom = patientInfo;
                // Each call gets a new Guid. InsuranceNumber is not copied.
                return new PatientData { Guid = Guid.NewGuid(), FirstName = patientInfo.FirstName, LastName = patientInfo.LastName, BirthDate = patientInfo.BirthDate, CardId = patientInfo.CardId };
            }

            /// <summary>
            /// An unknown Guid throws KeyNotFoundException from the dictionary.
            /// </summary>
            public IPatientModel GetPatientModel(Guid patientGuid) => _store[patientGuid];
            public IPatientModel GetPatientModel(Guid patientGuid, bool useCache, bool includeDeleted) => _store[patientGuid];
            /// <summary>
            /// Throws unless exactly one stored patient has this key.
            /// </summary>
            public IPatientModel GetPatientModel(int patientId) => _store.Values.Single(patient => patient.Key == patientId);
            public void SavePatientModel(IPatientModel patientModel) => Saved.Add(patientModel);
            public void ReadLockPatient(Guid patientGuid) => ReadLocked.Add(patientGuid);
            public void ReleasePatient(Guid patientGuid) => Released.Add(patientGuid);

            public void SetCurrentPatientModel(IPatientModel patientModel) => CurrentPatientModel = patientModel;
            public IPatientModel OpenPatientModel(Guid patientGuid) => throw new NotSupportedException();
            public bool CanClosePatientModel() => throw new NotSupportedException();
            public void ClosePatientModel() => throw new NotSupportedException();
            public IPatientModel TryGetPatient(Guid patientGuid, bool includeDeleted) => throw new NotSupportedException();
            public IPatientModel GetPatient(Guid patientGuid, bool includeDeleted) => throw new NotSupportedException();
            public IEnumerable<IPatientModel> GetAllPatientModels() => throw new NotSupportedException();
            public IEnumerable<IPatientModel> GetAllPatientModels(int start, int count, bool includeDeleted) => throw new NotSupportedException();
            public IEnumerable<Guid> GetAllPatientGuids(bool includeDeleted) => throw new NotSupportedException();
            public IEnumerable<IPatientModel> GetPatients(PatientImportInfo patientImportInfo) => throw new NotSupportedException();
            public IPatientModel TryFindExistingPatient(PatientImportInfo patientImportInfo, out bool isPatientExcluded) => throw new NotSupportedException();
            public bool IsPatientDataValid(PatientImportInfo patientImportInfo) => throw new NotSupportedException();
            public int GetPatientMediaCount(IPatientModel patientModel, bool includeDeleted) => throw new NotSupportedException();
            public IPatientEditModel GetOrCreateFromImportInfo(PatientImportInfo patientImportInfo) => throw new NotSupportedException();
            public IPatientModel CreateOrUpdate(IPatientEditModel patientEditModel) => throw new NotSupportedException();
            public void DeletePatientModel(IPatientModel patientModel) => throw new NotSupportedException();
            public void UndeletePatientModel(IPatientModel patientModel) => throw new NotSupportedException();
            public IPatientModel UndeletePatient(IPatientModel patientModel) => throw new NotSupportedException();
        }

        /// <summary>Allows every step and records the calls; <see cref="OnPerform"/> acts on a payload.</summary>
        private sealed class FakeWorkflowManager : IWorkflowManager
        {
            /// <summary>
            /// Entries read "Can X", "Perform X", "Enable" or "Disable", in call order.
            /// </summary>
            public List<string> Calls { get; } = new List<string>();
            public List<object> Payloads { get; } = new List<object>();
            public Action<object> OnPerform { get; set; }

            public bool CanPerformWorkflowStep<TStep, TPayload>(TPayload input) where TStep : IWorkflowStep<TPayload>
            {
                Calls.Add("Can " + typeof(TStep).Name);
                return true;
            }

            public bool CanPerformWorkflowStep<TStep>() where TStep : IWorkflowStep
            {
                Calls.Add("Can " + typeof(TStep).Name);
                return true;
            }

            public void PerformWorkflowStep<TStep, TPayload>(TPayload input) where TStep : IWorkflowStep<TPayload>
            {
                Calls.Add("Perform " + typeof(TStep).Name);
                Payloads.Add(input);
                // The payload is recorded before OnPerform runs, so a cancelled payload is still
                // in Payloads.
                OnPerform?.Invoke(input);
            }

            public void PerformWorkflowStep<TStep>() where TStep : IWorkflowStep => Calls.Add("Perform " + typeof(TStep).Name);
            public void EnableWorkflow() => Calls.Add("Enable");
            public void DisableWorkflow() => Calls.Add("Disable");

            /// <summary>
            /// Handlers are dropped and these events are never raised.
            /// </summary>
            public event Action<bool> EnableWorkflowChanged { add { } remove { } }
            public event Action<ActiveWorkflowChangedEventArgs> ActiveWorkflowChanged { add { } remove { } }
            public event Action<object, CanPerformWorkflowChangedEventArgs> CanPerformWorkflowStepChanged { add { } remove { } }
            public event Action<object, WorkflowStepAddedEventArgs> WorkflowStepAdded { add { } remove { } }
            public IWorkflowStep ActiveWorkflowStep => null;
            public IWorkflowStep PreviousWorkflowStep => null;
            public bool IsWorkflowEnabled => true;
            public TWorkflowStep TryRetrieveWorkflowStep<TWorkflowStep>() where TWorkflowStep : IWorkflowStep => default;
            public void SubscribeForWorkflowStepEvents() => throw new NotSupportedException();
            public void AddWorkflowStep(IWorkflowStep step) => throw new NotSupportedException();
        }

        /// <summary>
        /// Delivers no messages. Registrations are accepted and disposing them does nothing.
        /// </summary>
        private sealed class FakeNotificationReceiver : INotificationReceiver
        {
            public event Action CommunicationEstablished { add { } remove { } }
            public event Action CommunicationLost { add { } remove { } }
            public ReadOnlyCollection<Type> RegisteredMessageTypes => new ReadOnlyCollection<Type>(new Type[0]);
            public IDisposable RegisterFor<T>(Action<T> callback) => new Registration();

            private sealed class Registration : IDisposable
            {
                public void Dispose()
                {
                }
            }
        }

        /// <summary>
        /// Every logger it hands out drops all output.
        /// </summary>
        internal sealed class NullLoggerService : ILoggerService
        {
            public ILogger GetLogger(string name) => new NullLogger();
            public ILogger GetLogger(Type type) => new NullLogger();
            public ILogger GetLogger(string name, string repositoryKey) => new NullLogger();
            public ILogger GetLogger(Type type, string repositoryKey) => new NullLogger();
            public void EnableLogEncryption(IEnumerable<string> fileAppenders, string logEncryptionCertificate = null, IEnumerable<string> pinnedCertificateNames = null) { }
            public void ConfigureRepository(string key, string relativeFileName, int maxSizeRollBackups = 100, long maxFileSizeInByte = 5242880, bool appendToTrace = false, LogLevel minLevel = LogLevel.Debug) { }
            public string GetLoggerDefaultOutputDirectory() => string.Empty;
            public bool SetLoggerOutputDirectory(string appenderName, string outputDir) => false;
        }

        private sealed class NullLogger : ILogger
        {
            /// <summary>
            /// Reporting every level as disabled lets callers that check first skip building
            /// messages.
            /// </summary>
            public bool IsDebugEnabled => false;
            public bool IsErrorEnabled => false;
            public bool IsInfoEnabled => false;
            public bool IsWarnEnabled => false;
            public void Debug(object message, Exception exception) { }
            public void Debug(object message) { }
            public void DebugFormat(IFormatProvider provider, string format, params object[] args) { }
            public void DebugFormat(string format, object arg0, object arg1, object arg2) { }
            public void DebugFormat(string format, object arg0, object arg1) { }
            public void DebugFormat(string format, object arg0) { }
            public void DebugFormat(string format, params object[] args) { }
            public void Error(object message, Exception exception) { }
            public void Error(object message) { }
            public void ErrorFormat(IFormatProvider provider, string format, params object[] args) { }
            public void ErrorFormat(string format, object arg0, object arg1, object arg2) { }
            public void ErrorFormat(string format, object arg0, object arg1) { }
            public void ErrorFormat(string format, object arg0) { }
            public void ErrorFormat(string format, params object[] args) { }
            public void Info(object message, Exception exception) { }
            public void Info(object message) { }
            public void InfoFormat(IFormatProvider provider, string format, params object[] args) { }
            public void InfoFormat(string format, object arg0, object arg1, object arg2) { }
            public void InfoFormat(string format, object arg0, object arg1) { }
            public void InfoFormat(string format, object arg0) { }
            public void InfoFormat(string format, params object[] args) { }
            public void Warn(object message, Exception exception) { }
            public void Warn(object message) { }
            public void WarnFormat(IFormatProvider provider, string format, params object[] args) { }
            public void WarnFormat(string format, object arg0, object arg1, object arg2) { }
            public void WarnFormat(string format, object arg0, object arg1) { }
            public void WarnFormat(string format, object arg0) { }
            public void WarnFormat(string format, params object[] args) { }
        }
    }
}
