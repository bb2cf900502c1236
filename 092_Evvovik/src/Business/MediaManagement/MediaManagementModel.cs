/*
 * Backs the media management view: it holds the user's current media selection, raises events when
 * that selection is reset or replaced, and opens media either in a chosen workspace or in the
 * preferred suitable one. The OpenMediaModel is built lazily by the injected factory, either when
 * the view is activated or when the selection view is first shown, whichever comes first.
 * ShowMediaSelection builds its layoutable view once but registers it with the layout manager on
 * every call. Patient selection is handed to the workflow manager, and the dental chart notation
 * flags come from the site manager.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Presentation.Controls.Contracts.OpenMedia;
using VelnoLin.Presentation.Controls.OpenMedia;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using System;
using System.Collections.Generic;
using System.Linq;
using MediaSummaryContainerTypes = VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;

namespace Evvovik.Business.MediaManagement
{
    public sealed class MediaManagementModel : MediaCatalogModelBase, IOpenMediaModelAdapter, IMediaSelectionWorkflowStepContext
	{
        /// <summary>
        /// Guards only the assignment of MediaManagementView in ShowMediaSelection; the selection
        /// list is not locked.
        /// </summary>
        private readonly object _lock;
        /// <summary>
        /// Replaced as a whole by SelectMedia and exposed as is through SelectedMediaModels, so
        /// holders of that enumerable see later changes.
        /// </summary>
        private readonly List<ISelectedMediaModel> _selectedMediaModels;
        private readonly IPatientRegistrationManager _patientRegistrationManager;
        private readonly MediaManagementLayoutManager _mediaManagementLayoutManager;
        private readonly ISiteManager _siteManager;
        private readonly IWorkflowManager _workflowManager;
        private readonly Func<IOpenMediaModelAdapter, OpenMediaModel> _openMediaModelFactory;

        public LayoutableView MediaManagementView { get; private set; }

        public MediaManagementModel(IPatientRegistrationManager patientRegistrationManager,
                                    IPatientManager patientManager,
                                    VelnoLin.Business.MediaManagement.Contracts.IMediaManager mediaManager,
                                    VelnoLin.Business.MediaManagement.Contracts.IMediaSummaryGateway mediaSummaryGateway,
                                    MediaManagementLayoutManager mediaManagementLayoutManager,
                                    IMediaWorkspaceSelectionStrategies selectionStrategies,
                                    ISiteManager siteManager,
                                    IOwsEventAggregator eventAggregator,
                                    IWorkflowManager workflowManager,
                                    OpenPatientAndShowMediaWorkflow openPatientAndShowMediaWorkflow,
                                    VelnoLin.Fundamentals.Logging.Contracts.ILoggerService loggerService,
                                    Func<IOpenMediaModelAdapter, OpenMediaModel> openMediaModelFactory,
                                    Func<VelnoLin.Tools.Extensions.Progress.Contracts.IProgressSequence> getLoadMediaProgressSequence)
            : base(patientRegistrationManager,
                   patientManager,
                   mediaManager,
                   mediaSummaryGateway,
                   eventAggregator,
                   selectionStrategies,
                   openPatientAndShowMediaWorkflow,
                   loggerService,
                   getLoadMediaProgressSequence,
                   workflowManager)
		{
            _lock = new object();
            _selectedMediaModels = new List<ISelectedMediaModel>();
            _patientRegistrationManager = patientRegistrationManager;
            _mediaManagementLayoutManager = mediaManagementLayoutManager;
            _siteManager = siteManager;
            _workflowManager = workflowManager;
            _openMediaModelFactory = openMediaModelFactory;
        }

        /// <summary>
        /// The base handling runs first, then an OpenMediaModel is created only if none exists, so
        /// ShowMediaSelection and this method share one instance.
        /// </summary>
        protected override void OnViewActivated(LayoutableView obj)
        {
            base.OnViewActivated(obj);

            if (OpenMediaModel is null)
            {
                OpenMediaModel = _openMediaModelFactory(this);
            }
        }

        public bool IsDentalChartFDI => _siteManager.IsDentalChartFDI;

        public bool IsDentalChartADA => _siteManager.IsDentalChartADA;

        public IOpenMediaModel OpenMediaModel { get; private set; }

        /// <summary>
        /// The reset event fires before the list is cleared and the changed event fires after it is
        /// refilled. An empty input leaves an empty selection, but both events still fire.
        /// </summary>
        public void SelectMedia(IEnumerable<MediaSummaryContainerTypes.IMediaSummaryContainer> mediaSummaries)
        {
            SelectedMediaModelsStateReseted?.Invoke();
            _selectedMediaModels.Clear();
            _selectedMediaModels.AddRange(mediaSummaries.Select(mediaSummaryContainer => new SelectedMediaModel(mediaSummaryContainer)).ToList());
            SelectedMediaModelsChanged?.Invoke();
        }

        /// <summary>
        /// Subscribers see reset, changed, then reset again, because SelectMedia raises its own
        /// pair before the final reset.
        /// </summary>
        public void DeselectAllMedia()
        {
            SelectMedia(new List<MediaSummaryContainerTypes.IMediaSummaryContainer>());
            SelectedMediaModelsStateReseted?.Invoke();
        }

        /// <summary>
        /// Takes the first workspace flagged IsPrefered and does nothing if there is none.
        /// OpenMediaModel must already exist, so view activation or ShowMediaSelection has to come
        /// first.
        /// </summary>
        public void OpenSuitableWorkspace()
        {
            var suitableWorkspace = OpenMediaModel.SuitableNewWorkspaces.FirstOrDefault(suitableWorkspaceInfo => suitableWorkspaceInfo.IsPrefered);
            if (suitableWorkspace is not null)
            {
                OpenMediaModel.Open(suitableWorkspace);
            }
        }

        /// <summary>
        /// Nothing happens when the workflow does not allow the patient selection step.
        /// </summary>
        public void OpenPatientSelectionWorkspace()
        {
            if (_workflowManager.CanPerformWorkflowStep<PatientSelectionWorkflowStep>())
            {
                _workflowManager.PerformWorkflowStep<PatientSelectionWorkflowStep>();
            }
        }

        public event Action SelectedMediaModelsStateReseted;

        public IEnumerable<ISelectedMediaModel> SelectedMediaModels => _selectedMediaModels;

        public event Action SelectedMediaModelsChanged;

        /// <summary>
        /// The summaries are projected lazily, so DoDisplayMedia sees the selection as it stands
        /// when it enumerates, and the workspace's target is passed as the selection.
        /// </summary>
        public void OpenSelectedMediaInWorkspace(IWorkspaceInfo workspace)
        {
            DoDisplayMedia(this.SelectedMediaModels.Select(selectedMediaModel => selectedMediaModel.MediaSummary),
                workspace.TargetWorkspace.AsSelection());
        }

        public override void DisplayMedia(IEnumerable<MediaSummaryContainerTypes.IMediaSummaryContainer> media)
        {
            // An input that is already an IList is passed on without copying, while any other
            // sequence is copied once. Null is passed for the workspace selection.
            DoDisplayMedia(media as IList<MediaSummaryContainerTypes.IMediaSummaryContainer> ?? media.ToList(), null);
        }

        /// <summary>
        /// Always true, so this model accepts every display request.
        /// </summary>
        public override bool CanDisplayMedia() => true;

        public void ShowMediaSelection()
        {
            // Double-checked creation: the view is built outside the lock, and only the first view
            // to reach the inner check is kept. A view built by a second concurrent caller is
            // discarded.
            if (this.MediaManagementView == null)
            {
                if (OpenMediaModel is null)
                {
                    OpenMediaModel = _openMediaModelFactory(this);
                }

                LayoutableView mediaSelectionView = _mediaManagementLayoutManager.CreateLayoutableView(VelnoLin.Tools.Context.ContextCategory.Model, this, string.Empty);

                mediaSelectionView.RegisterContextHelp(Help.HelpFilename,
                                                       Evvovik.MediaManagement.Resources.Properties.Resources.HelpTitle,
                                                       "",
                                                       Help.OnlineHelpUrl);

                lock (_lock)
                {
                    if (this.MediaManagementView == null)
                    {
                        this.MediaManagementView = mediaSelectionView;
                    }
                }
            }

            // Runs on every call, including when the view already existed.
            _mediaManagementLayoutManager.LayoutManager.RegisterView(this.MediaManagementView);
        }

        /// <summary>
        /// True only while a patient is registered.
        /// </summary>
        public bool CanShowMediaSelection => this._patientRegistrationManager.RegisteredPatient != null;

        /// <summary>
        /// ToList takes a snapshot, so unlike SelectedMediaModels the returned sequence does not
        /// follow later calls to SelectMedia.
        /// </summary>
        public IEnumerable<MediaSummaryContainerTypes.IMediaSummaryContainer> SelectedMedia => SelectedMediaModels.Select(selectedMediaModel => selectedMediaModel.MediaSummary).ToList();
    }
}
