/*
 * Reacts to finished imports by working out which newly imported media the user can select, then
 * either opens them at once or asks the user in a yes/no dialog whether to show them. The
 * constructor registers HandleNewMedia as the import-finished callback. That callback turns
 * imported media guids into containers through GetMediaSummaries, filters them by patient, order
 * and configuration, and passes them to DisplayNewMedia. DisplayNewMedia picks one patient's
 * group, trims it with LimitMedia and runs the open-patient-and-show-media workflow. A
 * lock-guarded flag and pending list let imports that finish while the dialog is open join the set
 * it will show.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Fundamentals.UI.Controls.Dialog;
using VelnoLin.Resources.Properties;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Shell.Resources.Properties;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.Import.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Option = VelnoLin.Fundamentals.UI.Controls.Dialog.Option;

namespace Evvovik.Business.Import.Contracts
{
    public class MediaImportListener
    {
        private readonly IMediaSummaryGateway _mediaSummaryGateway;
        private readonly IMediaSummaryContainerBuilder _containerBuilder;
        private readonly IOwsCategorizedConfiguration _categorizedConfiguration;
        private readonly ILogger _logger;
        private readonly IPatientManager _patientManager;
        private readonly IOrderManager _orderManager;
        private readonly IMediaWorkspaceSelectionStrategies _selectionStrategies;
        private readonly OpenPatientAndShowMediaWorkflow _openPatientAndShowMediaWorkflow;
        private readonly IViewsetRepository _viewsetRepository;
        private readonly IDialogService _dialogService;
        private readonly IWorkflowManager _workflowManager;
        private readonly IOwsEventAggregator _eventAggregator;
        /// <summary>
        /// Guards both _isDialogOpen and _containersToDisplay, which HandleNewMedia calls on
        /// different imports may touch at the same time.
        /// </summary>
        private readonly object _lock;
        /// <summary>
        /// Containers waiting on the open dialog's answer. Each import that finishes while the
        /// dialog is shown appends here, and the list is cleared once the dialog closes.
        /// </summary>
        private List<IMediaSummaryContainer> _containersToDisplay = new List<IMediaSummaryContainer>();
        /// <summary>
        /// True while HandleNewMedia shows the new-media dialog. Later calls then only append to
        /// the pending list instead of opening a second dialog.
        /// </summary>
        private bool _isDialogOpen;

        public MediaImportListener(ILoggerService loggerService, IMediaSummaryGateway mediaSummaryGateway,
            IMediaSummaryContainerBuilder containerBuilder, IOwsCategorizedConfiguration categorizedConfiguration,
            IPatientManager patientManager, IOrderManager orderManager,
            IMediaWorkspaceSelectionStrategies selectionStrategies,
            IImportFinishedRegistrar importFinishedRegistrar, OpenPatientAndShowMediaWorkflow openPatientAndShowMediaWorkflow,
            IViewsetRepository viewsetRepository, IDialogService dialogService, IWorkflowManager workflowManager, IOwsEventAggregator eventAggregator)
        {
            _openPatientAndShowMediaWorkflow = openPatientAndShowMediaWorkflow;
            _viewsetRepository = viewsetRepository;
            _dialogService = dialogService;
            _workflowManager = workflowManager;
            _eventAggregator = eventAggregator;

            _selectionStrategies = selectionStrategies;
            _patientManager = patientManager;
            _orderManager = orderManager;
            // One logger per concrete type, so log lines carry this listener's type.
            _logger = loggerService.GetLogger(GetType());
            _mediaSummaryGateway = mediaSummaryGateway;
            _containerBuilder = containerBuilder;
            _categorizedConfiguration = categorizedConfiguration;
            _isDialogOpen = false;
            _lock = new object();
            // Registration comes after every field is assigned, because HandleNewMedia reads all
            // of them as soon as it can be called.
            importFinishedRegistrar.RegisterForImportFinished(HandleNewMedia, RegistrationOrder.Background);
            var handleHelper = GCHandle.Alloc(this);
        }

        /// <summary>
        /// Builds typed trees for the imported guids, turns each tree into containers and keeps
        /// only the user-selectable ones that contain at least one imported guid.
        /// </summary>
        public List<IMediaSummaryContainer> GetMediaSummaries(IReadOnlyCollection<Guid> importedMediaGuids)
        {
            var typedMediaSummaries = new List<IMediaSummaryContainer>();

            foreach (
                var summaryTree in
                _containerBuilder.BuildTypedTree(_mediaSummaryGateway.GetSummarySet(importedMediaGuids)))
            {
                var mediaSummaries = _containerBuilder.BuildContainer(summaryTree).Where(mediaSummaryContainer => mediaSummaryContainer.IsSelectableByUser()).Where(mediaSummaryContainer =>
                    mediaSummaryContainer.GetContainingSummaries().Select(mediaSummary => mediaSummary.Guid).Intersect(importedMediaGuids).Any()).ToList();

                typedMediaSummaries.AddRange(mediaSummaries);
            }

            var viewsetContainers = typedMediaSummaries.OfType<IViewsetContainer>().ToArray();

            if (!viewsetContainers.Any())
            {
                return typedMediaSummaries;
            }

            // Collects the guids of every container held inside any of the found viewsets. Loading
            // each viewset's metadata is needed to learn its contents.
            var viewsetContainersMediaGuids = viewsetContainers.Select(viewset => _viewsetRepository.LoadMetadata(viewset.Info.Guid)).SelectMany(viewsetDto => _viewsetRepository.GetContainedMediaSummaries(viewsetDto)).Select(container => container.Info.Guid).ToList();

            // Drops containers already covered by a viewset. For example, if A and B are imported
            // and viewset V contains A, the result is V and B, so A is not shown twice.
            return typedMediaSummaries.Where(mediaSummaryContainer => !viewsetContainersMediaGuids.Contains(mediaSummaryContainer.Info.Guid)).ToList();
        }

        /// <summary>
        /// Returns true only after the workflow has been run. It returns false for empty input,
        /// when limiting leaves nothing, or when the workflow refuses the payload.
        /// </summary>
        public bool DisplayNewMedia(IReadOnlyCollection<IMediaSummaryContainer> media, bool waitAndRepeatFlash = false, bool showUserMessageIfFail = false)
        {
            if (!media.Any())
            {
                _logger.Debug("DisplayNewMedia: Skipping DisplayNewMedia -> no media to display");
                return false;
            }

            // Media from several patients can arrive together, but only one patient's media is
            // shown per call.
            var grouped = media.GroupBy(mediaSummaryContainer => mediaSummaryContainer.Info.PatientGuid).ToList();

            // Prefers the group of the patient already open, so the view does not switch patients
            // needlessly. Otherwise it takes the first group. GroupBy yields at most one group per
            // key, so SingleOrDefault cannot see duplicates.
            var groupToDisplay = grouped.SingleOrDefault(mediaSummaryContainers => mediaSummaryContainers.Key == _patientManager.CurrentPatientModel?.Guid) ??
                                grouped.First();

            var limitedMedia = LimitMedia(groupToDisplay);

            if (!limitedMedia.Any())
            {
                _logger.Debug("DisplayNewMedia: Skipping DisplayNewMedia -> no limitedMedia to display");
                return false;
            }

            var displayMediaParameter = new DisplayMediaPayload(limitedMedia, _selectionStrategies.OpenThenCatalog);

            if (!_openPatientAndShowMediaWorkflow.CanExecute(displayMediaParameter))
            {
                _logger.Debug("DisplayNewMedia: _openPatientAndShowMediaWorkflow.CanExecute() failed!");
                // Only the dialog-driven path asks for this message. Direct displays fail quietly,
                // with only a debug log entry.
                if (showUserMessageIfFail)
                {
                    _dialogService.ShowUserMessage(ApplicationInfo.Product, WidgetResources.ToolTip_DisabledViewInLightBox);
                }
                return false;
            }

            // This is computed before Execute, because executing the workflow may replace the
            // current patient and the comparison would then always match.
            var patientWillChange = _patientManager.CurrentPatientModel?.Guid != displayMediaParameter.MediaToDisplay.First()?.Info.PatientGuid;
            _openPatientAndShowMediaWorkflow.Execute(displayMediaParameter);

            if (patientWillChange && waitAndRepeatFlash)
            {
                // Waiting for the payload would block the caller, so it runs on a pool thread. It
                // publishes the flash event once the display has finished.
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    displayMediaParameter.WaitFor();
                    _eventAggregator.GetEvent<PatientDisplayFlashEvent>().Publish(new PatientDisplayFlashEventArgs());
                });
            }

            return true;
        }

        private void HandleNewMedia(ImportInfo importInfo)
        {
            _logger.Debug("HandleNewMedia called with info " + importInfo);
            var mediaSummaries = GetMediaSummaries(importInfo.ImportedMedia.ToList());

            // An import from the same logical context is shown directly without asking. This does
            // not happen for background imports or when the physical context is also the same.
            if (importInfo.IsLogicalImportContextIdentical)
            {
                if (importInfo.WasBackgroundImport)
                {
                    _logger.Debug("HandleNewMedia: Skipping DisplayNewMedia due to WasBackgroundImport == true");
                    return;
                }

                if (importInfo.IsPhysicalImportContextIdentical)
                {
                    return;
                }
                DisplayNewMedia(mediaSummaries);
                return;
            }
            // Without an open patient there is no patient to match the new media against, so
            // nothing is offered.
            if (_patientManager.CurrentPatientModel == null)
            {
                return;
            }
            bool value = true;
            NameValueCollection nameValueCollection = ConfigurationManager.GetSection("NewMediaDialog") as NameValueCollection;
            // The dialog is on by default. A missing section keeps value true, and an unparsable
            // entry such as "yes" makes TryParse set value to false, which is reset to true. Only
            // a parsable "false" turns the dialog off.
            if (nameValueCollection != null && !bool.TryParse(nameValueCollection["ShowDialog"], out value))
            {
                value = true;
            }

            if (!value)
            {
                _logger.Debug("HandleNewMedia: Skipping DisplayNewMedia Dialog due to ShowDialog == false");
                return;
            }

            if (!_workflowManager.IsWorkflowEnabled)
            {
                _logger.Debug("HandleNewMedia: Skipping DisplayNewMedia Dialog due to IsWorkflowEnabled == false");
                return;
            }

            // Only media belonging to the currently open patient are offered in the dialog.
            var containersWithThisPatient = mediaSummaries.Where(
                summaryContainer => summaryContainer.Info.PatientGuid == _patientManager.CurrentPatientModel.Guid).ToList();

            if (!containersWithThisPatient.Any())
            {
                return;
            }

            var containersToDisplay = new List<IMediaSummaryContainer>();
            foreach (var containerWithThisPatient in containersWithThisPatient)
            {
                // The media summary of the context root, or null when there is no root.
                var rootMediaSummary = ((ITreeNode<TypedMediaSummary>)containerWithThisPatient.ContainerContext.ContextRoot)?.MediaSummary;
                // Extension containers are never offered on their own.
                if (containerWithThisPatient is IExtensionContainer)
                {
                    continue;
                }
                // For 2D scan roots, the order is looked up by the root's media guid. The
                // container is offered when there is no order or the order has no parent.
                if (rootMediaSummary is XRay2DScanMediaSummary)
                {
                    IOrderModel orderModel = _orderManager.TryGetOrderModelFromMediaGuid(((ITreeNode<TypedMediaSummary>)containerWithThisPatient.ContainerContext.ContextRoot).MediaSummary.Guid);
                    if (orderModel == null || !orderModel.Parent.HasValue)
                    {
                        containersToDisplay.Add(containerWithThisPatient);
                    }
                }
                else if (rootMediaSummary is RasterImageMediaSummary)
                {
                    // For raster images, the lookup uses the container's own guid instead of the
                    // root's. The rule is the same: no order, or an order without a parent.
                    IOrderModel parentModel = _orderManager.TryGetOrderModelFromMediaGuid(containerWithThisPatient.Info.Guid);
                    if (parentModel == null || !parentModel.Parent.HasValue)
                    {
                        containersToDisplay.Add(containerWithThisPatient);
                    }
                }
                else
                {
                    containersToDisplay.Add(containerWithThisPatient);
                }

            }

            if (!containersToDisplay.Any())
            {
                return;
            }
            // Only the first caller opens the dialog. Callers that arrive while it is open fall
            // through to the else branch and just add their containers.
            if (!_isDialogOpen)
            {
                var yesOption = new Option(BasicResources.Yes);
                YesNoOptionsDialogData yesNoOptionsData = new YesNoOptionsDialogData(ApplicationInfo.Product, Resources.NewMediaPresent, yesOption,
    new Option(BasicResources.No));
                lock (_lock)
                {
                    _isDialogOpen = true;
                    _containersToDisplay.AddRange(containersToDisplay);
                }

                try
                {
                    // The accumulated list is read when the user chooses Yes, so containers added
                    // by other imports before then are displayed together.
                    if (_dialogService.ShowOptionsDialog(yesNoOptionsData) == yesOption)
                    {
                        DisplayNewMedia(_containersToDisplay, showUserMessageIfFail: true);
                    }
                }
                finally
                {
                    lock (_lock)
                    {
                        _isDialogOpen = false;
                        _containersToDisplay.Clear();
                    }
                }
            }
            else
            {
                lock (_lock)
                {
                    _containersToDisplay.AddRange(containersToDisplay);
                }
            }

        }

        /// <summary>
        /// Caps how many containers of each kind are passed on, counting in list order. The
        /// counters are captured by the lambda, and ToList enumerates it exactly once.
        /// </summary>
        private List<IMediaSummaryContainer> LimitMedia(IEnumerable<IMediaSummaryContainer> list)
        {
            var importLimitConfiguration = _categorizedConfiguration.LoadStationSpecificConfigurationFor<ImportLimitConfiguration>();
            var volumeCount = 0;
            var viewsetCount = 0;
            var otherCount = 0;
            // In a 32-bit process the volume limit is 0, so no volume passes, because
            // ++volumeCount is at least 1.
            var maxVolumes = Environment.Is64BitProcess ? importLimitConfiguration.MaxVolumeItemsCount : 0;
            var maxOther = importLimitConfiguration.MaxNonVolumeItemsCount;

            return list.Where(mediaSummaryContainer =>
                {
                    if (mediaSummaryContainer is IVolumeContainer)
                    {
                        // Counters rise even for rejected items. With MaxVolumeItemsCount 2 and
                        // three volumes, the first two pass and the third gives 3 <= 2, which is
                        // false.
                        return ++volumeCount <= maxVolumes;
                    }
                    if (mediaSummaryContainer is IViewsetContainer)
                    {
                        // Only the first viewset container in the list is kept.
                        return ++viewsetCount <= 1;
                    }

                    // Everything that is neither a volume nor a viewset shares the non-volume
                    // limit. For example, with a limit of 2 and three images, the third is
                    // dropped.
                    return ++otherCount <= maxOther;
                }).ToList();
        }
    }
}
