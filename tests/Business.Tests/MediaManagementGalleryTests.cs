using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Evvovik.Business.MediaManagement;
using Evvovik.Business.MediaManagement.Contracts;
using Evvovik.Presentation.MediaManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Tools;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Business.MediaManagement.Contracts.Notifications;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Layout;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Xunit;

namespace Business.Tests
{
    /// <summary>
    /// The media management module (part 005): the session gallery follows the main workflow phase
    /// and the open patient, and the media gallery reloads the patient's media on notifications.
    /// </summary>
    public class MediaManagementGalleryTests
    {
        /// <summary>
        /// Shared by the open patient, the sessions and the notifications, so "the open patient"
        /// means this Guid throughout.
        /// </summary>
        private static readonly Guid PatientGuid = Guid.NewGuid();

        // Created on a pool thread: without a UI synchronization context, UI-thread subscribers run
        // on the publisher's thread, so the layout events are handled synchronously.
        private readonly OwsEventAggregator _eventAggregator = Task.Run(() => new OwsEventAggregator()).Result;

        /// <summary>
        /// The fakes read these fields on every call, not at creation, so a test can change phase,
        /// patient, workflow state or active step after wiring everything up.
        /// </summary>
        private MainWorkflowPhases? _phase = MainWorkflowPhases.EXAMINATION_PHASE;
        private bool _workflowEnabled = true;
        private IWorkflowStep _activeStep;
        private IPatientModel _openPatient = ProxyFake<IPatientModel>.Create(("get_Guid", _ => PatientGuid));

        [Fact]
        public void SessionGallery_ShowsTheOpenPatientsSessionsOldestFirst_AndHidesOutsideItsPhases()
        {
            var newer = Session("Implant planning", new DateTime(2024, 3, 1));
            var older = Session("Check-up", new DateTime(2024, 1, 1));
            // Sessions come only for the open patient's Guid and are handed out newest first, so
            // the expected oldest-first order has to come from the gallery.
            var sessionManager = ProxyFake<IMediaSessionManager>.Create(("GetSessionsForPatient", args => (Guid)args[0] == PatientGuid ? new[] { newer, older } : new MediaSessionSummary[0]));
            var container = new OwsContainer();
            container.RegisterSingletonInstance<IPatientManager>(PatientManager());
            container.RegisterSingletonInstance<IMediaSessionManager>(sessionManager);
            container.Register<ISessionGalleryViewModel, SessionGalleryViewModelStub>();
            container.Register<ISessionGallery, SessionGalleryViewStub>();
            // Pre-initialization registers the session gallery model resolved on the next line;
            // the views and view models were registered just before.
            new MediaManagementModule().OnPreInitialization(container);
            var galleryModel = container.Resolve<ISessionGalleryModel>();
            var layoutManager = new LayoutManager(container, _eventAggregator);
            // The controller has to exist before a workspace view is registered, because the
            // registration is what it reacts to.
            var controller = CreateController(galleryModel, layoutManager);

            layoutManager.RegisterView(new LayoutableView(new object(), ContextCategory.Workspace));

            var galleryView = Assert.Single(layoutManager.GetRegisteredViewsByCategory(LayoutContexts.SessionGallery));
            Assert.Same(galleryModel, ((SessionGalleryViewStub)galleryView.View).ViewModel.Model);
            // Ordered by last modification, oldest first.
            Assert.Equal(new[] { "Check-up", "Implant planning" }, galleryModel.Sessions.Select(s => s.Title));

            _phase = MainWorkflowPhases.EXPOSURE_PHASE;
            // A second workspace change in the exposure phase must take the gallery view out of
            // the layout again.
            layoutManager.RegisterView(new LayoutableView(new object(), ContextCategory.Workspace));

            Assert.Empty(layoutManager.GetRegisteredViewsByCategory(LayoutContexts.SessionGallery));
            // Keeps the controller reachable until the assertions have run, so a collection cannot
            // drop it early.
            GC.KeepAlive(controller);
        }

        [Theory]
        [InlineData(MainWorkflowPhases.HOME_PHASE, false)]
        [InlineData(MainWorkflowPhases.PATIENTS_PHASE, true)]
        [InlineData(MainWorkflowPhases.EXAMINATION_PHASE, true)]
        [InlineData(MainWorkflowPhases.PLAN_AND_TREAT_PHASE, true)]
        [InlineData(MainWorkflowPhases.OUTPUT_PHASE, true)]
        public void SessionGallery_IsShownOnlyInThePatientExaminationPlanAndOutputPhases(MainWorkflowPhases phase, bool shown)
        {
            _phase = phase;

            Assert.Equal(shown, IsSessionGalleryShown());
        }

        [Fact]
        public void SessionGallery_StaysHiddenWithoutPhaseOrPatientOrWhileTheWorkflowIsDisabled()
        {
            // Each block breaks exactly one condition and restores the one before, so every
            // assertion checks a single cause.
            _phase = null;
            Assert.False(IsSessionGalleryShown());

            _phase = MainWorkflowPhases.EXAMINATION_PHASE;
            _openPatient = null;
            Assert.False(IsSessionGalleryShown());

            _openPatient = ProxyFake<IPatientModel>.Create(("get_Guid", _ => PatientGuid));
            _workflowEnabled = false;
            Assert.False(IsSessionGalleryShown());
        }

        [Fact]
        public void MediaGallery_ReloadsTheMediaList_OnlyForNotificationsAboutTheOpenPatient()
        {
            var loaded = ProxyFake<IMediaSummarySet>.Create(("get_Summaries", _ => new IMediaSummary[0]));
            var gatewayCalls = 0;
            var gateway = ProxyFake<IMediaSummaryGateway>.Create(("GetSummarySet", args =>
            {
                // The load may run on another thread than the test, hence the interlocked count.
                Interlocked.Increment(ref gatewayCalls);
                return ((IPatientModel)args[0]).Guid == PatientGuid ? loaded : null;
            }));
            var notifications = new NotificationReceiverStub();
            var model = CreateMediaGalleryModel(gateway, notifications);
            try
            {
                var changed = new ManualResetEventSlim();
                // A reset event stays set once set, so this check only holds if the first
                // notification never reaches the gateway.
                model.MediaSummaryListChanged += changed.Set;

                notifications.Send(new MediaInsourcedNotification(Guid.NewGuid(), Guid.NewGuid()));
                // The absence of a reload can only be shown by waiting a bounded time; 700 ms is
                // that bound.
                Assert.False(changed.Wait(700));
                Assert.Equal(0, gatewayCalls);

                notifications.Send(new MediaInsourcedNotification(Guid.NewGuid(), PatientGuid));
                Assert.True(changed.Wait(5000));
                Assert.Same(loaded, model.MediaSummaryList);
                Assert.Equal(1, gatewayCalls);
            }
            finally
            {
                model.Dispose();
            }
        }

        [Fact]
        public void MediaGallery_FailedLoad_LeavesAnEmptyList_AndTheNextUpdateRequestLoadsAgain()
        {
            var loaded = ProxyFake<IMediaSummarySet>.Create(("get_Summaries", _ => new IMediaSummary[0]));
            var gatewayCalls = 0;
            var gateway = ProxyFake<IMediaSummaryGateway>.Create(("GetSummarySet", _ =>
            {
                // Only the first call fails; every later call returns the loaded set.
                if (Interlocked.Increment(ref gatewayCalls) == 1)
                {
                    throw new OwsInvalidOperationException("database not reachable");
                }

                return loaded;
            }));
            var notifications = new NotificationReceiverStub();
            var model = CreateMediaGalleryModel(gateway, notifications);
            try
            {
                // Counts each change separately, so the failed load and the retry each need their
                // own Wait; a reset event would still be set from the first.
                var changed = new SemaphoreSlim(0);
                model.MediaSummaryListChanged += () => changed.Release();

                notifications.Send(new MediaChangedNotification(new[] { Guid.NewGuid() }, PatientGuid));
                Assert.True(changed.Wait(5000));
                // A failed load leaves an empty list, not the set the later call returns.
                Assert.Equal(0, model.MediaSummaryListCount);
                Assert.NotSame(loaded, model.MediaSummaryList);

                // A plain update request retries the load without a new notification: 2 gateway
                // calls in all.
                model.TryUpdateItems();
                Assert.True(changed.Wait(5000));
                Assert.Same(loaded, model.MediaSummaryList);
                Assert.Equal(2, gatewayCalls);
            }
            finally
            {
                model.Dispose();
            }
        }

        [Fact]
        public void MediaGallery_ClearsTheMediaListInTheSelectionStep_AndReloadsItInTheExaminationStep()
        {
            var loaded = ProxyFake<IMediaSummarySet>.Create(("get_Summaries", _ => new IMediaSummary[0]));
            var gateway = ProxyFake<IMediaSummaryGateway>.Create(("GetSummarySet", _ => loaded));
            var notifications = new NotificationReceiverStub();
            var model = CreateMediaGalleryModel(gateway, notifications);
            try
            {
                var changed = new SemaphoreSlim(0);
                model.MediaSummaryListChanged += () => changed.Release();
                notifications.Send(new MediaInsourcedNotification(Guid.NewGuid(), PatientGuid));
                Assert.True(changed.Wait(5000));

                // Entering the media selection step clears the list; the workspace change event is
                // what makes the model look at the active step.
                _activeStep = new MediaSelectionWorkflowStep(() => null, ProxyFake<IPatientRegistrationManager>.Create(), ProxyFake<IModuleInitializationService>.Create());
                _eventAggregator.GetEvent<LayoutEvents.WorkspaceChangedEvent>().Publish(new LayoutableView(new object(), ContextCategory.Workspace));
                Assert.True(changed.Wait(5000));
                Assert.NotSame(loaded, model.MediaSummaryList);

                // Back in the examination step, the next workspace change loads the list again.
                _activeStep = new ExaminationWorkflowStep(ProxyFake<IMediaSessionManager>.Create(), ProxyFake<IWorkflowStepTerminationInterruptor<ExaminationWorkflowStep>>.Create());
                _eventAggregator.GetEvent<LayoutEvents.WorkspaceChangedEvent>().Publish(new LayoutableView(new object(), ContextCategory.Workspace));
                Assert.True(changed.Wait(5000));
                Assert.Same(loaded, model.MediaSummaryList);
            }
            finally
            {
                model.Dispose();
            }
        }

        /// <summary>
        /// Builds a fresh layout manager and controller each time, so the result reflects only the
        /// field values set when it is called.
        /// </summary>
        private bool IsSessionGalleryShown()
        {
            var container = new OwsContainer();
            container.Register<ISessionGalleryViewModel, SessionGalleryViewModelStub>();
            container.Register<ISessionGallery, SessionGalleryViewStub>();
            var layoutManager = new LayoutManager(container, _eventAggregator);
            // An empty session list is enough: visibility does not depend on the model's contents.
            var galleryModel = ProxyFake<ISessionGalleryModel>.Create(("get_Sessions", _ => new ObservableCollection<MediaSessionSummary>()));
            var controller = CreateController(galleryModel, layoutManager);

            layoutManager.RegisterView(new LayoutableView(new object(), ContextCategory.Workspace));

            GC.KeepAlive(controller);
            return layoutManager.GetRegisteredViewsByCategory(LayoutContexts.SessionGallery).Any();
        }

        private SessionGalleryVisibilityController CreateController(ISessionGalleryModel galleryModel, ILayoutManager layoutManager)
        {
            // Reads the phase field on each call, so a phase set later still applies.
            var phaseModel = ProxyFake<IMainWorkflowPhaseModel>.Create(("get_ActiveMainWorkflowPhase", _ => _phase));
            return new SessionGalleryVisibilityController(galleryModel, _eventAggregator, layoutManager, PatientManager(), phaseModel, WorkflowManager());
        }

        /// <summary>
        /// The model gets a layout manager of its own, but shares the event aggregator, so the
        /// workspace events the tests publish reach it.
        /// </summary>
        private MediaGalleryModel CreateMediaGalleryModel(IMediaSummaryGateway gateway, INotificationReceiver notifications)
        {
            var loggerService = ProxyFake<ILoggerService>.Create(("GetLogger", _ => ProxyFake<ILogger>.Create()));
            var workflowManager = WorkflowManager();
            return new MediaGalleryModel(
                PatientManager(),
                ProxyFake<IMediaManager>.Create(),
                gateway,
                _eventAggregator,
                ProxyFake<IMediaWorkspaceSelectionStrategies>.Create(),
                ProxyFake<IMediaSessionManager>.Create(),
                notifications,
                workflowManager,
                new LayoutManager(new OwsContainer(), _eventAggregator),
                new OpenPatientAndShowMediaWorkflow(workflowManager, ProxyFake<IUIDispatcherContext>.Create(), loggerService),
                loggerService,
                new TimeoutRunnerFactory());
        }

        /// <summary>
        /// A new fake per call, but each reads the open patient at the time it is asked.
        /// </summary>
        private IPatientManager PatientManager() => ProxyFake<IPatientManager>.Create(("get_CurrentPatientModel", _ => _openPatient));

        private IWorkflowManager WorkflowManager() => ProxyFake<IWorkflowManager>.Create(("get_IsWorkflowEnabled", _ => _workflowEnabled), ("get_ActiveWorkflowStep", _ => _activeStep));

        private static MediaSessionSummary Session(string title, DateTime lastModified)
        {
            // Creation, change and last-modified times are all the same value.
            return new MediaSessionSummary(Guid.NewGuid(), PatientGuid, title, false, lastModified, lastModified, lastModified, string.Empty, null);
        }

        /// <summary>
        /// The container builds this and hands in the registered gallery model; the first test
        /// checks it is the module's own model.
        /// </summary>
        public sealed class SessionGalleryViewModelStub : ISessionGalleryViewModel
        {
            public SessionGalleryViewModelStub(ISessionGalleryModel model)
            {
                Model = model;
            }

            public ISessionGalleryModel Model { get; set; }

            public VelnoLin.Presentation.Common.Contracts.IOwsUICommand RestoreSessionCommand => null;
        }

        public sealed class SessionGalleryViewStub : ISessionGallery
        {
            public ISessionGalleryViewModel ViewModel { get; set; }
        }

        /// <summary>
        /// Hands the notifications a test sends to the callbacks registered for their type.
        /// </summary>
        private sealed class NotificationReceiverStub : INotificationReceiver
        {
            private readonly List<KeyValuePair<Type, Delegate>> _callbacks = new List<KeyValuePair<Type, Delegate>>();

            /// <summary>
            /// The connection events never fire.
            /// </summary>
            public event Action CommunicationEstablished { add { } remove { } }

            public event Action CommunicationLost { add { } remove { } }

            public ReadOnlyCollection<Type> RegisteredMessageTypes => _callbacks.Select(c => c.Key).Distinct().ToList().AsReadOnly();

            public IDisposable RegisterFor<T>(Action<T> callback)
            {
                var entry = new KeyValuePair<Type, Delegate>(typeof(T), callback);
                _callbacks.Add(entry);
                // Removes the first entry equal to this type and callback, so registering the same
                // callback twice needs two disposals.
                return new Unregistration(() => _callbacks.Remove(entry));
            }

            public void Send<T>(T notification)
            {
                // Iterates a snapshot, so a callback that unregisters while being called does not
                // break the loop.
                foreach (var callback in _callbacks.Where(c => c.Key == typeof(T)).Select(c => c.Value).ToList())
                {
                    ((Action<T>)callback)(notification);
                }
            }

            private sealed class Unregistration : IDisposable
            {
                private readonly Action _dispose;

                public Unregistration(Action dispose)
                {
                    _dispose = dispose;
                }

                public void Dispose() => _dispose();
            }
        }
    }
}
