using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Business.Tests;
using Evvovik.Business.MediaManagement;
using Evvovik.MediaManagement;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using VelnoLin.Business.MediaManagement;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.Events;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Xunit;

namespace Presentation.Tests
{
    /// <summary>
    /// The media catalog of part 092 (the gallery model): what it lists for the registered patient.
    /// </summary>
    public class MediaManagementModelTests
    {
        private static readonly Guid PatientGuid = Guid.NewGuid();

        private readonly List<NotifyListChangedEventArgs<IMediaSummary>> _changes = new List<NotifyListChangedEventArgs<IMediaSummary>>();
        private readonly ManualResetEventSlim _added = new ManualResetEventSlim();
        private readonly ManualResetEventSlim _progressEnded = new ManualResetEventSlim();
        private readonly OwsEventAggregator _eventAggregator = new OwsEventAggregator();
        private readonly List<Guid> _purgedMedia = new List<Guid>();
        private readonly List<Guid> _notYetAcquired = new List<Guid>();
        private IWorkflowStep _activeStep;
        private IPatientModel _registeredPatient;
        private Action<PatientRegistrationChangedEventArgs> _registrationChanged;
        private int _registrationSubscribes;

        [Fact]
        public void TryUpdateItems_ListsTheCompleteMediaOfThePatient_NewestFirst_WithoutDeletedOnes()
        {
            var older = Summary(new DateTime(2020, 1, 1), isDeleted: false);
            var deleted = Summary(new DateTime(2021, 1, 1), isDeleted: true);
            var newer = Summary(new DateTime(2022, 1, 1), isDeleted: false);
            var model = NewGalleryModel(activeStep: MediaSelectionStep(), summaries: new[] { older, deleted, newer });

            MediaFilter.ShowDeletedData = false;
            model.TryUpdateItems();

            Assert.True(_added.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal(NotifyListChangedAction.Clear, _changes[0].Action);
            // Compared by guid: the summaries are interface stand-ins.
            Assert.Equal(new[] { newer.Guid, older.Guid }, _changes[1].AddedItems.Select(summary => summary.Guid).ToArray());
            Assert.Equal(new[] { newer.Guid, older.Guid }, model.MediaGuidList.Select(summary => summary.Guid).ToArray());
        }

        [Fact]
        public void TryUpdateItems_OutsideTheMediaSteps_DropsTheLoadedMedia()
        {
            // A workflow step that is neither selection, registration, examination nor display.
            var otherStep = ProxyFake<IWorkflowStep>.Create();
            var model = NewGalleryModel(activeStep: otherStep, summaries: new[] { Summary(new DateTime(2022, 1, 1), isDeleted: false) });

            model.TryUpdateItems();

            Assert.True(_progressEnded.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal(new[] { NotifyListChangedAction.Clear }, _changes.Select(change => change.Action).ToArray());
            Assert.Empty(model.MediaGuidList);
        }

        [Fact]
        public void MediaDeleted_RemovesOnlyTheDeletedMediaFromTheList()
        {
            var kept = Summary(new DateTime(2020, 1, 1), isDeleted: false);
            var deleted = Summary(new DateTime(2021, 1, 1), isDeleted: false);
            var model = NewGalleryModel(activeStep: MediaSelectionStep(), summaries: new[] { kept, deleted });

            // Activated in the media selection step, the catalog loads the patient's media and subscribes to their events.
            _eventAggregator.GetEvent<LayoutEvents.WorkspaceChangedEvent>().PublishAsync(new LayoutableView(new object(), ContextCategory.Workspace)).Wait();
            Assert.True(_added.Wait(TimeSpan.FromSeconds(10)));

            _purgedMedia.Add(deleted.Guid);
            _eventAggregator.GetEvent<MediaDeletedEvent>().Publish(new MediaDeletedArgument { MediaGuids = new[] { deleted.Guid }, PatientGuid = PatientGuid }, PatientGuid);

            Assert.Equal(new[] { kept.Guid }, model.MediaGuidList.Select(summary => summary.Guid).ToArray());
        }

        [Fact]
        public void MediaAcquired_AddsTheAcquiredMediaToTheList()
        {
            var loaded = Summary(new DateTime(2020, 1, 1), isDeleted: false);
            var acquired = Summary(new DateTime(2021, 1, 1), isDeleted: false);
            _notYetAcquired.Add(acquired.Guid);
            var model = NewGalleryModel(activeStep: MediaSelectionStep(), summaries: new[] { loaded, acquired });

            _eventAggregator.GetEvent<LayoutEvents.WorkspaceChangedEvent>().PublishAsync(new LayoutableView(new object(), ContextCategory.Workspace)).Wait();
            Assert.True(_added.Wait(TimeSpan.FromSeconds(10)));

            _added.Reset();
            _notYetAcquired.Clear();
            _eventAggregator.GetEvent<AcquisitionCompletedEvent>().Publish(new MediaAcquisitionInfo { MediaInfos = new[] { acquired.Guid }, PatientGuid = PatientGuid }, PatientGuid);

            Assert.True(_added.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal(new[] { loaded.Guid, acquired.Guid }, model.MediaGuidList.Select(summary => summary.Guid).ToArray());
        }

        [Fact]
        public void MediaImportWithoutPatient_AfterThePatientClosed_IsNoLongerHandled()
        {
            NewGalleryModel(activeStep: MediaSelectionStep(), summaries: new[] { Summary(new DateTime(2020, 1, 1), isDeleted: false) });
            _eventAggregator.GetEvent<LayoutEvents.WorkspaceChangedEvent>().PublishAsync(new LayoutableView(new object(), ContextCategory.Workspace)).Wait();
            Assert.True(SpinWait.SpinUntil(() => _registrationSubscribes == 1, TimeSpan.FromSeconds(10)));

            var closed = _registeredPatient;
            _registeredPatient = null;
            _registrationChanged(new PatientRegistrationChangedEventArgs(closed, null));

            // With no patient open, the catalog no longer takes media events, so an import without a patient reaches no handler.
            Assert.Null(Record.Exception(() => _eventAggregator.GetEvent<MediaImportedEvent>().Publish(new MediaImportInfo(false, false, new[] { Guid.NewGuid() }, false, null))));
        }

        [Fact]
        public void PatientChange_AfterLeavingAndReenteringTheMediaSteps_ReloadsTheListOnce()
        {
            NewGalleryModel(activeStep: MediaSelectionStep(), summaries: new[] { Summary(new DateTime(2020, 1, 1), isDeleted: false) });
            var workspaceChanged = _eventAggregator.GetEvent<LayoutEvents.WorkspaceChangedEvent>();
            var view = new LayoutableView(new object(), ContextCategory.Workspace);
            workspaceChanged.PublishAsync(view).Wait();
            Assert.True(SpinWait.SpinUntil(() => _registrationSubscribes == 1, TimeSpan.FromSeconds(10)));
            _activeStep = ProxyFake<IWorkflowStep>.Create();
            workspaceChanged.PublishAsync(view).Wait();
            _activeStep = MediaSelectionStep();
            workspaceChanged.PublishAsync(view).Wait();
            Assert.True(SpinWait.SpinUntil(() => _registrationSubscribes == 2, TimeSpan.FromSeconds(10)));

            lock (_changes)
            {
                _changes.Clear();
            }

            _registrationChanged(new PatientRegistrationChangedEventArgs(_registeredPatient, _registeredPatient));

            lock (_changes)
            {
                Assert.Equal(1, _changes.Count(change => change.Action == NotifyListChangedAction.Clear));
            }
        }

        private MediaGalleryModel NewGalleryModel(IWorkflowStep activeStep, IMediaSummary[] summaries)
        {
            var patient = ProxyFake<IPatientModel>.Create(("get_Guid", _ => PatientGuid));
            _registeredPatient = patient;
            var registration = ProxyFake<IPatientRegistrationManager>.Create(("get_RegisteredPatient", _ => _registeredPatient),
                ("add_PatientRegistrationChanged", args =>
                {
                    _registrationChanged += (Action<PatientRegistrationChangedEventArgs>)args[0];
                    return Interlocked.Increment(ref _registrationSubscribes);
                }),
                ("remove_PatientRegistrationChanged", args => _registrationChanged -= (Action<PatientRegistrationChangedEventArgs>)args[0]));
            var gateway = ProxyFake<IMediaSummaryGateway>.Create(("GetSummarySetByPatientGuid", args =>
                (Guid)args[0] == PatientGuid ? ProxyFake<IMediaSummarySet>.Create(("get_Summaries", _ => summaries.Where(summary => !_notYetAcquired.Contains(summary.Guid)).ToList())) : null),
                ("GetSummarySet", args => ProxyFake<IMediaSummarySet>.Create(("get_Summaries", _ =>
                    summaries.Where(summary => ((IEnumerable<Guid>)args[0]).Contains(summary.Guid) && !_purgedMedia.Contains(summary.Guid)).ToList()))));
            _activeStep = activeStep;
            var workflowManager = ProxyFake<IWorkflowManager>.Create(("get_ActiveWorkflowStep", _ => _activeStep));
            var logger = ProxyFake<ILogger>.Create();
            var loggerService = ProxyFake<ILoggerService>.Create(("GetLogger", _ => logger));
            var progress = ProxyFake<IProgressSequence>.Create(("Dispose", _ =>
            {
                _progressEnded.Set();
                return null;
            }));

            var model = new MediaGalleryModel(
                registration,
                ProxyFake<IPatientManager>.Create(),
                ProxyFake<IMediaManager>.Create(),
                gateway,
                _eventAggregator,
                ProxyFake<IMediaWorkspaceSelectionStrategies>.Create(),
                workflowManager,
                ProxyFake<ILayoutManager>.Create(),
                new OpenPatientAndShowMediaWorkflow(workflowManager, ProxyFake<IUIDispatcherContext>.Create(), loggerService),
                loggerService,
                () => progress);
            model.MediaGuidListChanged += (sender, change) =>
            {
                lock (_changes)
                {
                    _changes.Add(change);
                }

                if (change.Action == NotifyListChangedAction.Add)
                {
                    _added.Set();
                }
            };
            return model;
        }

        private static IWorkflowStep MediaSelectionStep()
        {
            return new MediaSelectionWorkflowStep(() => null, ProxyFake<IPatientRegistrationManager>.Create(), ProxyFake<IModuleInitializationService>.Create());
        }

        private static IMediaSummary Summary(DateTime created, bool isDeleted)
        {
            var guid = Guid.NewGuid();
            return ProxyFake<IMediaSummary>.Create(
                ("get_Guid", _ => guid),
                ("get_CreationTimeStamp", _ => created),
                ("get_IsDeleted", _ => isDeleted));
        }
    }
}
