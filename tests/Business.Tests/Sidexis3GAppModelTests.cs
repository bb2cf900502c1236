using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Evvovik.Business.Sidexis3GApp.Contracts.License;
using Evvovik.Business.Sidexis3GApp.License;
using Evvovik.Business.Sidexis3GApp.WorkspaceNavigation;
using Evvovik.Sidexis.Business.Common.Contracts.Installation;
using Evvovik.Sidexis.Business.Common.Contracts.License;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using VelnoLin.Business.Model.Contracts.Workflow;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Tools.Extensions.Events;
using Xunit;
using RegistrationInfo = Evvovik.Business.Sidexis3GApp.License.RegistrationInfo;

namespace Business.Tests
{
    /// <summary>
    /// The application module's registration-number licence model and its main workflow phases.
    /// </summary>
    public class Sidexis3GAppModelTests
    {
        /// <summary>
        /// The model reads the registration number from the configuration, and reads it again on
        /// every LicenseInfoUpdatedEvent until it is disposed.
        /// </summary>
        [Fact]
        public void LicenseModel_OnAStationThatIsNoNetworkClient_RunsAsViewerWithoutRegistration_AndReloadsOnLicenceChange()
        {
            // A licence change is simulated by replacing Stored and then publishing the event.
            var configuration = new FakeConfiguration<RegistrationInfo> { Stored = new RegistrationInfo { RegistrationNumber = 123 } };
            var eventAggregator = new OwsEventAggregator();
            var notifications = new RecordingSendingManager();
            var model = new RegNoLicenseModel(new FakeInstallationInfo(), notifications, eventAggregator, configuration, LoggerService.GetInstance());

            // These tests run without a station configuration, so the station hosts the services itself.
            Assert.Equal(ProductType.Viewer, model.DetermineProductType());
            Assert.False(model.RegistrationRequired());
            Assert.True(model.CheckAccess(0));
            Assert.Equal(123, model.TryGetRegistrationNumber());

            configuration.Stored = new RegistrationInfo { RegistrationNumber = 456 };
            // The event carries a fresh id each time, so any id has to trigger the reload.
            eventAggregator.GetEvent<LicenseInfoUpdatedEvent>().Publish(new LicenseInfoUpdatedArgs(Guid.NewGuid()));
            Assert.Equal(456, model.TryGetRegistrationNumber());

            // After disposal licence changes are no longer followed.
            model.Dispose();
            configuration.Stored = new RegistrationInfo { RegistrationNumber = 789 };
            eventAggregator.GetEvent<LicenseInfoUpdatedEvent>().Publish(new LicenseInfoUpdatedArgs(Guid.NewGuid()));
            Assert.Equal(456, model.TryGetRegistrationNumber());
        }

        /// <summary>
        /// Every case must be rejected before anything is stored or announced. The parameter is a
        /// long because most of these numbers exceed the int range.
        /// </summary>
        [Theory]
        [InlineData(0)]
        [InlineData(-4126000000)]
        [InlineData(4126000000)]      // full version range, wrong check remainder
        [InlineData(4202720000)]      // upgrade range, wrong check remainder
        [InlineData(4300720000)]      // update range, wrong check remainder
        [InlineData(4400000000)]      // above every range
        [InlineData(3999999999)]      // below every range
        public void LicenseModel_IgnoresRegistrationNumbersOutsideTheRangesOrWithTheWrongCheckRemainder(long number)
        {
            var configuration = new FakeConfiguration<RegistrationInfo>();
            var notifications = new RecordingSendingManager();
            var model = new RegNoLicenseModel(new FakeInstallationInfo(), notifications, new OwsEventAggregator(), configuration, LoggerService.GetInstance());

            model.SaveRegistrationNumber(number);

            // A rejected number may be followed by neither a store nor a notification request.
            Assert.Equal(0, configuration.StoreCount);
            Assert.Empty(notifications.Requests);
            // Nothing was stored, so the model keeps its empty registration.
            Assert.Equal(0, model.TryGetRegistrationNumber());
        }

        /// <summary>
        /// The model registers itself with the indicator when it is built. It reports each mapped
        /// phase both to the indicator and through ActiveMainWorkflowPhaseRefreshed.
        /// </summary>
        [Fact]
        public void MainWorkflowPhaseModel_MapsTheActiveStepToItsMainPhase()
        {
            var workflowManager = new FakeWorkflowManager();
            var indicator = new RecordingPhaseIndicator();
            var model = new MainWorkflowPhaseModel(workflowManager, indicator);
            var refreshed = new List<MainWorkflowPhases>();
            ((IMainWorkflowPhaseControl)model).ActiveMainWorkflowPhaseRefreshed += refreshed.Add;

            Assert.Same(model, indicator.Setter);
            // No phase is active until the first step change.
            Assert.Null(model.ActiveMainWorkflowPhase);

            // Only the step's type decides the phase; the steps' services play no part here.
            workflowManager.Activate(Step<HomeWorkflowStep>());
            workflowManager.Activate(Step<MediaSelectionWorkflowStep>());
            workflowManager.Activate(Step<IndicationWorkflowStep>());
            workflowManager.Activate(Step<ExaminationWorkflowStep>());

            var expected = new[] { MainWorkflowPhases.HOME_PHASE, MainWorkflowPhases.PATIENTS_PHASE, MainWorkflowPhases.EXPOSURE_PHASE, MainWorkflowPhases.EXAMINATION_PHASE };
            Assert.Equal(expected, refreshed.ToArray());
            Assert.Equal(expected, indicator.Phases.ToArray());
            Assert.Equal(MainWorkflowPhases.EXAMINATION_PHASE, model.ActiveMainWorkflowPhase);

            // A step that belongs to no main phase changes nothing.
            workflowManager.Activate(new OtherStep());
            // No further event was raised, so the count stays at four.
            Assert.Equal(4, refreshed.Count);
            Assert.Equal(MainWorkflowPhases.EXAMINATION_PHASE, model.ActiveMainWorkflowPhase);
        }

        /// <summary>
        /// GetUninitializedObject creates the step without running its constructor, so the real
        /// steps' dependencies are never needed; only the runtime type reaches the model.
        /// </summary>
        private static IWorkflowStep Step<TStep>() where TStep : IWorkflowStep => (IWorkflowStep)FormatterServices.GetUninitializedObject(typeof(TStep));

        private sealed class FakeInstallationInfo : IInstallationInfoProvider
        {
            public bool? WasXgMigrationRequired { get; set; }
        }

        /// <summary>
        /// Records every phase the model sets. GetActiveWorkflowPhase throws
        /// ArgumentOutOfRangeException while nothing has been recorded.
        /// </summary>
        private sealed class RecordingPhaseIndicator : IWorkflowPhaseIndicator
        {
            public IWorkflowPhaseSetter Setter { get; private set; }
            public List<MainWorkflowPhases> Phases { get; } = new List<MainWorkflowPhases>();

            public void RegisterAsWorkflowSetter(IWorkflowPhaseSetter workflowPhaseSetter) => Setter = workflowPhaseSetter;

            public void SetActiveWorkflowPhase(IWorkflowPhaseSetter workflowPhaseSetter, MainWorkflowPhases phase) => Phases.Add(phase);

            public MainWorkflowPhases GetActiveWorkflowPhase() => Phases[Phases.Count - 1];
        }

        /// <summary>
        /// A step whose type maps to no main phase.
        /// </summary>
        private sealed class OtherStep : IWorkflowStep
        {
            public event Action<object, EventArgs> CanPerformChanged;
            public bool CanPerform() => true;
            public void Perform()
            {
            }
            public bool CanTerminate() => true;
            public void OnTerminated()
            {
            }
        }

        /// <summary>
        /// Only Activate raises ActiveWorkflowChanged and the other events are never raised.
        /// Members the model does not need throw.
        /// </summary>
        private sealed class FakeWorkflowManager : IWorkflowManager
        {
            public event Action<bool> EnableWorkflowChanged;
            public event Action<ActiveWorkflowChangedEventArgs> ActiveWorkflowChanged;
            public event Action<object, CanPerformWorkflowChangedEventArgs> CanPerformWorkflowStepChanged;
            public event Action<object, WorkflowStepAddedEventArgs> WorkflowStepAdded;

            public IWorkflowStep ActiveWorkflowStep { get; private set; }
            public IWorkflowStep PreviousWorkflowStep { get; private set; }
            public bool IsWorkflowEnabled => true;

            public void Activate(IWorkflowStep step)
            {
                // The old step must be saved before it is overwritten, or the event would report
                // the new step as the previous one too.
                PreviousWorkflowStep = ActiveWorkflowStep;
                ActiveWorkflowStep = step;
                ActiveWorkflowChanged?.Invoke(new ActiveWorkflowChangedEventArgs(PreviousWorkflowStep, step));
            }

            /// <summary>
            /// Returns default for every step type, so no step is ever found.
            /// </summary>
            public TWorkflowStep TryRetrieveWorkflowStep<TWorkflowStep>() where TWorkflowStep : IWorkflowStep => default;
            public bool CanPerformWorkflowStep<TStep, TPayload>(TPayload input) where TStep : IWorkflowStep<TPayload> => false;
            public bool CanPerformWorkflowStep<TStep>() where TStep : IWorkflowStep => false;
            public void PerformWorkflowStep<TStep, TPayload>(TPayload input) where TStep : IWorkflowStep<TPayload> => throw new NotSupportedException();
            public void PerformWorkflowStep<TStep>() where TStep : IWorkflowStep => throw new NotSupportedException();
            public void EnableWorkflow() => throw new NotSupportedException();
            public void DisableWorkflow() => throw new NotSupportedException();
            public void SubscribeForWorkflowStepEvents() => throw new NotSupportedException();
            public void AddWorkflowStep(IWorkflowStep step) => throw new NotSupportedException();
        }
    }
}
