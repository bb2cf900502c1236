using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Evvovik.Business.PatientManagement;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.Events;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using VelnoLin.Tools.Types;
using Xunit;

namespace Business.Tests
{
    /// <summary>
    /// The registration step with a payload that carries an already loaded patient model.
    /// </summary>
    public class PatientRegistrationStepTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so these fakes and the step start fresh every
        /// time.
        /// </summary>
        private readonly FakeRegistrationManager _registration = new FakeRegistrationManager();
        private readonly PatientManagementTests.FakePatientManager _patientManager = new PatientManagementTests.FakePatientManager();
        private readonly FakePatientClosable _closable = new FakePatientClosable();
        private readonly FakeModuleInitialization _modules = new FakeModuleInitialization();
        private readonly PatientRegistrationWorkflowStep _step;

        public PatientRegistrationStepTests()
        {
            // No media session is open, so logging out asks nothing; no dialog is shown on these paths.
            _step = new PatientRegistrationWorkflowStep(_registration, _patientManager, new NoMediaSessionManager(), null,
                _closable, _modules, new PatientManagementTests.NullLoggerService(), null);
        }

        [Fact]
        public void ModelPayload_RegistersTheLoadedModel_AfterLoggingOutTheRegisteredPatient()
        {
            var previous = new PatientData { Guid = Guid.NewGuid() };
            var patient = new PatientData { Guid = Guid.NewGuid() };
            // Registering before the module is ready goes straight to the fake, which checks
            // nothing.
            _registration.RegisterPatient(previous);
            var payload = new RegisterPatientModelPayload(patient);

            // The step refuses until the ready event names the patient module; raising it is the
            // only change between the two checks.
            Assert.False(_step.CanPerform((RegisterPatientPayloadBase)payload));
            _modules.RaiseReady(PatientSelectionWorkflowStep.PatientModuleName);
            Assert.True(_step.CanPerform((RegisterPatientPayloadBase)payload));

            _step.Perform((RegisterPatientPayloadBase)payload);

            // The order pins the sequence: the setup registration, then the logout registering
            // null, then the loaded model. Registering the new patient before logging out would
            // fail this.
            Assert.Equal(new IPatientModel[] { previous, null, patient }, _registration.Registered);
            // The loaded model itself, not an equal one, becomes the current patient.
            Assert.Same(patient, _patientManager.CurrentPatientModel);
            Assert.False(payload.Cancel);
        }

        [Fact]
        public void ModelPayload_OfTheRegisteredPatient_IsAllowedEvenIfNotClosableAndChangesNothing()
        {
            _modules.RaiseReady(PatientSelectionWorkflowStep.PatientModuleName);
            var registered = new PatientData { Guid = Guid.NewGuid() };
            _registration.RegisterPatient(registered);
            // With closing blocked, only a payload for the already registered patient may pass.
            _closable.IsClosable = false;
            // A new model object with the registered Guid, so the match is by Guid, not by
            // reference.
            var samePatient = new RegisterPatientModelPayload(new PatientData { Guid = registered.Guid });

            Assert.True(_step.CanPerform((RegisterPatientPayloadBase)samePatient));
            Assert.False(_step.CanPerform((RegisterPatientPayloadBase)new RegisterPatientModelPayload(new PatientData { Guid = Guid.NewGuid() })));

            _step.Perform((RegisterPatientPayloadBase)samePatient);
            // No logout and no new registration: the list still holds only the setup entry.
            Assert.Equal(new IPatientModel[] { registered }, _registration.Registered);
        }

        [Fact]
        public void PayloadWithoutPatient_OnlyLogsOut()
        {
            _modules.RaiseReady(PatientSelectionWorkflowStep.PatientModuleName);
            var registered = new PatientData { Guid = Guid.NewGuid() };
            _registration.RegisterPatient(registered);

            // A null patient means logging out alone.
            _step.Perform((RegisterPatientPayloadBase)new RegisterPatientModelPayload(null));

            // Exactly one null is appended, and nothing is registered after it.
            Assert.Equal(new IPatientModel[] { registered, null }, _registration.Registered);
            Assert.Null(_patientManager.CurrentPatientModel);
        }

        [Fact]
        public void LoggingOut_ClosesTheOpenSession_AlsoWhenItIsSaved()
        {
            // The session getter returns the session until the first close and null afterwards, so
            // the counter shows how often the step closed it.
            var session = ProxyFake<IMediaSessionModel>.Create();
            var closed = 0;
            var sessions = ProxyFake<IMediaSessionManager>.Create(
                ("get_CurrentMediaSession", args => closed == 0 ? session : null),
                ("get_IsCurrentSessionSaved", args => true),
                ("CloseCurrentMediaSession", args => closed++));
            var step = new PatientRegistrationWorkflowStep(_registration, _patientManager, sessions, null,
                _closable, _modules, new PatientManagementTests.NullLoggerService(), null);
            _modules.RaiseReady(PatientSelectionWorkflowStep.PatientModuleName);
            _registration.RegisterPatient(new PatientData { Guid = Guid.NewGuid() });

            step.Perform((RegisterPatientPayloadBase)new RegisterPatientModelPayload(null));

            // Closed exactly once, and the patient is logged out as well.
            Assert.Equal(1, closed);
            Assert.Null(_registration.RegisteredPatient);
        }

        /// <summary>
        /// Records every registration in order, nulls included, and RegisteredPatient is the last
        /// one. CanRegisterPatient always allows and the change event drops subscribers, so any
        /// refusal in these tests comes from the step.
        /// </summary>
        private sealed class FakeRegistrationManager : IPatientRegistrationManager
        {
            public List<IPatientModel> Registered { get; } = new List<IPatientModel>();
            public IPatientModel RegisteredPatient { get; private set; }
            public event Action<PatientRegistrationChangedEventArgs> PatientRegistrationChanged { add { } remove { } }
            public bool CanRegisterPatient(IPatientModel patientModel) => true;

            public void RegisterPatient(IPatientModel patientModel)
            {
                Registered.Add(patientModel);
                RegisteredPatient = patientModel;
            }
        }

        /// <summary>
        /// IsClosable is the only switch. The stakeholder and protection members throw, so any use
        /// of them fails the test.
        /// </summary>
        private sealed class FakePatientClosable : IPatientClosable
        {
            public bool IsClosable { get; set; } = true;
            public bool IsPatientClosable() => IsClosable;
            public void AttachPatientClosingStakeholder(IClosable stakeholder) => throw new NotSupportedException();
            public void DetachPatientClosingStakeholder(IClosable stakeholder) => throw new NotSupportedException();
            public IDisposable EnterPatientCloseProtection(string reason) => throw new NotSupportedException();
        }

        /// <summary>
        /// Only ModuleInitializationReady is a real event, and RaiseReady fires it with the given
        /// name. Every other member throws or drops subscribers.
        /// </summary>
        private sealed class FakeModuleInitialization : IModuleInitializationService
        {
            public event EventHandler<InitializationReadyEventArgs> ModuleInitializationReady;
            public event EventHandler InitializationReady { add { } remove { } }
            public event EventHandler<InitializationErrorEventArgs> InitializationError { add { } remove { } }

            public void RaiseReady(string moduleName) => ModuleInitializationReady?.Invoke(this, new InitializationReadyEventArgs(moduleName));

            public void RegisterModules(IEnumerable<OwsModuleInfo> modules) => throw new NotSupportedException();
            public void RegisterForStage(Type ownerType, string moduleName, int loadOrder, bool isLegacy, string[] dependsOn = null, Action onLoadResources = null,
                Action<IOwsContainer> onModulePreInitialize = null, Action<IOwsContainer> onModuleInitialize = null,
                Action<IOwsContainer> onAfterModuleLoad = null, Action<IOwsContainer> onAfterCompositionRootStub = null) => throw new NotSupportedException();
            public void Initialize(IOwsContainer container) => throw new NotSupportedException();
            public void ClearRegistrations() => throw new NotSupportedException();
            public bool IsModuleLoaded(string moduleName) => throw new NotSupportedException();
            public void Shutdown() => throw new NotSupportedException();
        }

        /// <summary>
        /// No session is open and nothing is unsaved. Every other member throws, so a test using
        /// this manager fails if the step touches a session.
        /// </summary>
        private sealed class NoMediaSessionManager : IMediaSessionManager
        {
            public IMediaSessionModel CurrentMediaSession => null;
            public bool IsCurrentSessionSaved => true;
            public IMediaSessionModel GetOrCreateCurrentMediaSession() => throw new NotSupportedException();
            public IEnumerable<MediaSessionSummary> GetSessionsForPatient(Guid patientGuid) => throw new NotSupportedException();
            public Task<MediaSessionSummary> TryGetLastSessionAsync(Guid patientGuid, bool includeDeleted, CancellationToken cancellationToken) => throw new NotSupportedException();
            public void SaveCurrentMediaSession() => throw new NotSupportedException();
            public void SaveCurrentMediaSessionAs(string title, bool overwriteExisting) => throw new NotSupportedException();
            public void SaveCurrentMediaSessionAsAnonymous() => throw new NotSupportedException();
            public void SetCurrentMediaSession(IMediaSessionModel mediaSession) => throw new NotSupportedException();
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged { add { } remove { } }
            public void RenameSession(Guid sessionGuid, string title) => throw new NotSupportedException();
            public void DeleteSession(Guid sessionGuid) => throw new NotSupportedException();
            public void CloseCurrentMediaSession() => throw new NotSupportedException();
            public WorkspaceRestorationResult RestoreMediaSession(Guid sessionGuid) => throw new NotSupportedException();
            public bool IsSessionExclusivelyOrWriteLockedOnAnotherStation(Guid patientGuid, string title) => throw new NotSupportedException();
        }
    }
}
