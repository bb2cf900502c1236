/*
 * Backs the media-selection view for the current patient: it keeps the list of media the user
 * selected and opens them in a chosen or preferred workspace. It also serves as the adapter for
 * its own OpenMediaModel, which it builds in the constructor. The view is created lazily by
 * ShowMediaSelection and registered with the layout manager on every call. Listeners follow
 * selection through two events: the reset event fires before the list is replaced and the changed
 * event fires after. On view activation the workflow step decides whether to clear the summary set
 * (examination) or reload it (media selection).
 */
using System;
using System.Collections.Generic;
using System.Linq;

using VelnoLin.Business.MediaManagement.Contracts;
using Evvovik.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;

using Evvovik.MediaManagement.Resources.Properties;

using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Presentation.Controls.Contracts;
using VelnoLin.Presentation.Controls.Contracts.OpenMedia;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using Evvovik.Sidexis.Business.Common.Contracts.Tools;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using VelnoLin.Presentation.Controls.OpenMedia;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;

namespace Evvovik.Business.MediaManagement
{
    // Especial view with media from current patient. This gallery displays only one current media summary list
    // and provides possibility to expand media to the different workspaces and display them in the corresponding media viewer


    public sealed class MediaManagementModel : MediaCatalogModelBase,
        IMediaManagementModel,
        IOpenMediaModelAdapter,
        IMediaSelectionWorkflowStepContext
    {
        private readonly IPatientManager _patientManager;
        private readonly MediaManagementLayoutManager _mediaManagementLayoutManager;
        private readonly ISiteManager _siteManager;
        private readonly IWorkflowManager _workflowManager;
        /// <summary>
        /// Stays null until the first ShowMediaSelection call and is assigned at most once after
        /// that.
        /// </summary>
        public LayoutableView MediaManagementView { get; private set; }

        /// <summary>
        /// Guards only the first assignment of MediaManagementView.
        /// </summary>
        private readonly object _lock = new ();
        /// <summary>
        /// Replaced wholesale by SelectMedia and exposed without copying through
        /// SelectedMediaModels.
        /// </summary>
        private readonly List<ISelectedMediaModel> _selectedMediaModels = new List<ISelectedMediaModel>();

        public MediaManagementModel
        (
            IPatientManager patientManager,
            IMediaManager mediaManager,
            IMediaSummaryGateway mediaSummaryGateway,
            MediaManagementLayoutManager mediaManagementLayoutManager,
            IMediaSessionManager mediaSessionManager,
            IMediaWorkspaceSelectionStrategies selectionStrategies,
            ISiteManager siteManager,
            IOwsEventAggregator eventAggregator,
            INotificationReceiver notificationReceiver,
            IWorkflowManager workflowManager,
            OpenPatientAndShowMediaWorkflow openPatientAndShowMediaWorkflow,
            ILoggerService loggerService,
            TimeoutRunnerFactory timeoutRunnerFactory,
            Func<IOpenMediaModelAdapter, OpenMediaModel> openMediaModelFactory
        ) : base
        (
            patientManager,
            mediaManager,
            mediaSummaryGateway,
            eventAggregator,
            mediaSessionManager,
            selectionStrategies,
            notificationReceiver,
            openPatientAndShowMediaWorkflow,
            loggerService,
            timeoutRunnerFactory
        )
        {
            _patientManager = patientManager;
            _mediaManagementLayoutManager = mediaManagementLayoutManager;
            _siteManager = siteManager;
            _workflowManager = workflowManager;

            // Runs last, after every field is set, so the factory gets a fully initialised
            // adapter.
            OpenMediaModel = openMediaModelFactory(this);
        }

        protected override void OnViewActivated(LayoutableView obj)
        {
            base.OnViewActivated(obj);

            // The reverse of MediaGalleryModel: entering examination clears this model's set, and
            // media selection reloads it.
            if (_workflowManager.ActiveWorkflowStep is ExaminationWorkflowStep)
            {
                ClearMediaSummarySet();
            }

            if (_workflowManager.ActiveWorkflowStep is MediaSelectionWorkflowStep)
            {
                TryUpdateItems();
            }
        }

        public bool IsDentalChartFDI => _siteManager.IsDentalChartFDI;

        public bool IsDentalChartADA => _siteManager.IsDentalChartADA;

        public IOpenMediaModel OpenMediaModel { get; }

        /// <summary>
        /// Listeners get the reset event while the old selection is still in place, then the
        /// changed event once the new wrappers are stored. An empty input leaves an empty
        /// selection.
        /// </summary>
        public void SelectMedia(IEnumerable<IMediaSummaryContainer> mediaSummaries)
        {
            SelectedMediaModelsStateReseted?.Invoke();
            _selectedMediaModels.Clear();
            _selectedMediaModels.AddRange(mediaSummaries.Select(mediaSummaryContainer => new SelectedMediaModel(mediaSummaryContainer)).ToList());
            SelectedMediaModelsChanged?.Invoke();
        }

        public void DeselectAllMedia()
        {
            // Order of events: reset, changed (from SelectMedia), then a second reset.
            SelectMedia(new List<IMediaSummaryContainer>());
            SelectedMediaModelsStateReseted?.Invoke();
        }

        public void OpenSuitableWorkspace()
        {
            // Only a workspace flagged IsPrefered qualifies; if none is flagged, nothing opens.
            var suitableWorkspaceInfo = OpenMediaModel.SuitableNewWorkspaces.FirstOrDefault(suitableWorkspaceInfo => suitableWorkspaceInfo.IsPrefered);
            if (suitableWorkspaceInfo != null)
            {
                OpenMediaModel.Open(suitableWorkspaceInfo);
            }
        }

        public void OpenPatientSelectionWorkspace()
        {
            // Checked first so that a step that is not currently allowed is skipped without being
            // performed.
            if (_workflowManager.CanPerformWorkflowStep<PatientSelectionWorkflowStep>())
            {
                _workflowManager.PerformWorkflowStep<PatientSelectionWorkflowStep>();
            }
        }

        public event Action SelectedMediaModelsStateReseted;
        /// <summary>
        /// Exposes the live list, so its contents change on the next SelectMedia call.
        /// </summary>
        public IEnumerable<ISelectedMediaModel> SelectedMediaModels => _selectedMediaModels;
        public event Action SelectedMediaModelsChanged;

        public void OpenSelectedMediaInWorkspace(IWorkspaceInfo workspace)
        {
            // Passes the selected summaries lazily and limits placement to the chosen workspace.
            DoDisplayMedia(
                SelectedMediaModels.Select(selectedMediaModel => selectedMediaModel.MediaSummary),
                workspace.TargetWorkspace.AsSelection());
        }

        public override void DisplayMedia(IEnumerable<IMediaSummaryContainer> media)
        {
            // No view-acceptance check here, because CanDisplayMedia is always true for this
            // model.
            DoDisplayMedia(media as IList<IMediaSummaryContainer> ?? media.ToList(), null);
        }

        public override bool CanDisplayMedia() => true;

        public void ShowMediaSelection()
        {
            if (MediaManagementView is null)
            {
                // The view is built outside the lock, and the re-check inside stores only the
                // first one, so a concurrent call's view is not kept.
                var mediaSelectionView = _mediaManagementLayoutManager.CreateLayoutableView(LayoutContexts.MediaSelection, this, string.Empty);
                mediaSelectionView.RegisterContextHelp(Help.HelpFilename, Resources.HelpTitle, "");
                lock (_lock)
                {
                    if (MediaManagementView is null)
                    {
                        MediaManagementView = mediaSelectionView;
                    }
                }
            }

            // Registers the view on every call, including calls where it already existed.
            _mediaManagementLayoutManager.LayoutManager.RegisterView(MediaManagementView);

            // The media list is loaded only when the current list is empty, so repeated calls keep
            // what is already there.
            if (MediaSummaryListCount < 1)
            {
                UpdateMediaList(true);
            }
        }

        public bool CanShowMediaSelection => _patientManager.CurrentPatientModel != null;

        /// <summary>
        /// A snapshot copy, unlike SelectedMediaModels, so later selections do not change it.
        /// </summary>
        public IEnumerable<IMediaSummaryContainer> SelectedMedia => SelectedMediaModels.Select(selectedMediaModel => selectedMediaModel.MediaSummary).ToList();
    }
}
