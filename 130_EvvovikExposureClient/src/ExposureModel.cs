/*
 * Manages one exposure session at a time: it opens the device selection, accepts the order, shows
 * a custom device view or a legacy indication view, and runs standard or viewset (FMX)
 * acquisitions. Workflow steps call the public Can/Show pairs. Device choices in the selection
 * view return through local callbacks into ShowAcquisitionView or StartViewsetAcquisition. Each
 * view is installed through StartAcquisitionContext, which first tears down the previous view via
 * the shared _disposeCurrentContext, so only one teardown action is held at a time.
 * _continuingOrderSource and _fmxOrder track orders across views. Patient changes and application
 * exit stop the session, and workflow phase refreshes pause it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.Events;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.Extensions.Memory.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Order;
using VelnoLin.Tools.Types;
using VelnoLin.Data.ChunkManagement.Contracts;
using VelnoLin.Presentation.Common;
using Evvovik.Presentation.Exposure;
using Evvovik.Exposure.Client.OrderSource;
using Evvovik.Exposure.Client.ViewModels;
using Evvovik.Exposure.Client.Views;
using Evvovik.Sidexis.Business.Common.Contracts.Exposure;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Exposure.Client.Viewsets.ViewModels;

namespace Evvovik.Exposure.Client
{
    /// <summary>
    /// Serves as the context for four workflow steps. Each Can method answers whether its step may
    /// run, and the matching Show method runs it.
    /// </summary>
    public class ExposureModel : NotifyPropertyChangedBase,
                                    IDeviceSelectionWorkflowStepContext,
                                    IIndicationWorkflowStepContext,
                                    IFmxContinueOrRetakeDeviceSelectionWorkflowStepContext,
                                    IFmxContinueOrRetakeAcquisitionWorkflowStepContext
    {
        private readonly IPatientManager _patientManager;
        private readonly IPatientRegistrationManager _patientRegistrationManager;
        private readonly IDeviceManager _deviceManager;
        private readonly ILogger _logger;
        private readonly IHelpManager _helpManager;
        private readonly IViewsetQueryService _viewsetQueryService;
        private readonly IViewsetRepository _viewsetRepository;
        private readonly LocalLayoutManager _localLayoutManager;
        private readonly IMediaBaseModelToSummaryHelper _baseToSummaryHelper;
        private readonly IWorkflowManager _workflowManager;
        private readonly IMediaDisplayer _mediaDisplayer;
        private readonly IOrderManager _orderManager;
        private readonly IMediaWorkspaceSelectionStrategies _mediaWorkspaceSelectionStrategies;
        private readonly ExposureDialogs _dialogs;
        /// <summary>
        /// Starts as a no-op so EnsureCurrentViewIsDisposed can always invoke it.
        /// StartAcquisitionContext replaces it, and it goes back to a no-op after each invocation.
        /// </summary>
        private Action _disposeCurrentContext = () => { };
        /// <summary>
        /// Set at the start of ShowAcquisitionView and cleared on its failures, on a failed space
        /// check in StartStandardLegacyAquisition, and in EnsureCurrentViewIsDisposed. While it is
        /// set, further ShowAcquisitionView requests are ignored.
        /// </summary>
        private bool _inIndication;
        /// <summary>
        /// Recorded by StartAcquisitionContext: true for device selection and custom device
        /// contexts, false for legacy indication and viewset contexts.
        /// </summary>
        private bool _isDeviceStatusQueryingAllowed;
        /// <summary>
        /// Created only by SetContinuingOrder, and only for orders with a positive ExternalOrderId.
        /// ClearContinuingOrder calls its Clear before dropping it.
        /// </summary>
        private ContinuingOrderSource _continuingOrderSource;
        /// <summary>
        /// Holds the ambient order while an FMX device selection is open. If the view is torn down
        /// while this is still set, the order is marked Cancelled.
        /// </summary>
        private IAmbientOrderSource _fmxOrder;
        private ILoggerService _loggerService;

        private readonly IOwsEventAggregator _eventAggregator;

        /// <summary>
        /// Returns false without creating any context when the space check fails, so the caller can
        /// reset _inIndication. Otherwise it builds the device's own acquisition context for the
        /// accepted order and registered patient, embeds its view in a ProgramViewModel, and
        /// installs both as the current context. It initialises the view and starts the scan, then
        /// returns true.
        /// </summary>
        private bool SwitchToCustomDeviceView(IDeviceModelWithView selectedDevice, IAcceptedOrderSource acceptedOrderSource)
        {
            var requiredDiskspace = selectedDevice.GetRequiredSpace(acceptedOrderSource.OrderModel.OrderMediaType.LogicalName);
            if (!_dialogs.AssertEnoughMemoryAndDiskSpace(requiredDiskspace))
            {
                return false;
            }

            var acquisitionContext = selectedDevice.CreateContext(acceptedOrderSource.OrderModel, _patientRegistrationManager.RegisteredPatient);

            var embeddedView = acquisitionContext.View;
            var programViewModel = BuildProgramViewModel(acceptedOrderSource, selectedDevice, embeddedView);
            // Connects the device context's back request to the program view model, which was
            // built with GoBackAction.
            acquisitionContext.GoBack += programViewModel.GoBack;

            // Captures both objects so the single stored teardown action disposes the device
            // context first and then the program view model.
            void DisposeCustom()
            {
                acquisitionContext.Dispose();
                programViewModel.Dispose();
            }

            // Disposes the previous context before this one is recorded; device status querying is
            // allowed for custom device views.
            StartAcquisitionContext(DisposeCustom, true);

            programViewModel.Init(_helpManager, selectedDevice.UseWholeSpaceForAcquisitionView, false);

            // Scanning starts only after the view has been registered and initialised.
            acquisitionContext.DoScan();

            return true;
        }

        /// <summary>
        /// Unlike SwitchToCustomDeviceView, this runs no space check. It drops the continuing order
        /// first and then follows the same context, view and scan sequence.
        /// </summary>
        private void StartCustomViewsetAcquisition(IDeviceModelWithView selectedDevice, IAcceptedOrderSource acceptedOrderSource, IScanModel viewsetScan, int? orderPosition)
        {
            ClearContinuingOrder();

            // The order position is shifted down by one, and null becomes 0. For example, 3
            // becomes 2, and null stays null after the subtraction and then falls back to 0.
            var acquisitionContext = selectedDevice.CreateViewsetContext(acceptedOrderSource.OrderModel, _patientRegistrationManager.RegisteredPatient, viewsetScan, orderPosition - 1 ?? 0);
            var embeddedView = acquisitionContext.View;
            var programViewModel = BuildProgramViewModel(acceptedOrderSource, selectedDevice, embeddedView);

            acquisitionContext.GoBack += programViewModel.GoBack;

            void DisposeCustom()
            {
                acquisitionContext.Dispose();
                programViewModel.Dispose();
            }

            StartAcquisitionContext(DisposeCustom, true);

            programViewModel.Init(_helpManager, selectedDevice.UseWholeSpaceForAcquisitionView, false);

            acquisitionContext.DoScan();
        }

        /// <summary>
        /// Builds an indication view whose acceptance continues in StartLegacyAcquisition. It wraps
        /// that view in a program view model and installs both as the current context, with device
        /// status querying disabled. It is also the back target of the legacy viewset view, where
        /// autoAccept is false.
        /// </summary>
        private void SwitchToLegacyIndicationView(IDeviceModelEx selectedDevice, IAcceptedOrderSource acceptedOrderSource, bool autoAccept)
        {
            var indicationViewModel = _localLayoutManager.BuildViewModel<IndicationViewModel>();
            var indicationViewModelInitializationData = new IndicationViewModelInitializationData(_patientRegistrationManager.RegisteredPatient, acceptedOrderSource, selectedDevice, StartLegacyAcquisition);

            indicationViewModel.Init(indicationViewModelInitializationData, autoAccept);

            var embeddedView = new IndicationView(indicationViewModel);
            var programViewModel = BuildProgramViewModel(acceptedOrderSource, selectedDevice, embeddedView);

            void DisposeIndication()
            {
                programViewModel.Dispose();
                indicationViewModel.Dispose();
            }

            // Registering here disposes the previous context before the program view model is
            // initialised; the indication view model was already initialised above.
            StartAcquisitionContext(DisposeIndication, false);

            programViewModel.Init(_helpManager, false, true);
        }

        /// <summary>
        /// Called back by the indication view once the order is accepted. Viewset-scan orders start
        /// a viewset acquisition with no existing scan at position 0 and show the resulting scan
        /// using the catalog workspace strategy. Other orders run a standard scan for the
        /// registered patient.
        /// </summary>
        private void StartLegacyAcquisition(IDeviceModelEx selectedDevice, IAcceptedOrderSource acceptedOrderSource)
        {
            if (acceptedOrderSource.OrderModel.IsViewsetScanOrder())
            {
                StartLegacyViewsetAcquisition(selectedDevice, acceptedOrderSource, null, 0, viewsetScan => ShowViewsetInExaminationWorkspace(viewsetScan, _mediaWorkspaceSelectionStrategies.Catalog, _eventAggregator));
                return;
            }

            StartStandardLegacyAquisition(selectedDevice, acceptedOrderSource, _patientRegistrationManager.RegisteredPatient);
        }

        /// <summary>
        /// PrepareViewsetAcquisition checks disk space and starts the exposure. If it fails, the
        /// current view stays in place. Otherwise a viewset view replaces the current context. It
        /// receives the scan, display action, in-progress order, device, patient and position, plus
        /// a callback that rebuilds the indication view for the same device and order.
        /// </summary>
        private void StartLegacyViewsetAcquisition(IDeviceModelEx selectedDevice, IAcceptedOrderSource acceptedOrderSource, IScanModel viewsetScan, int orderPosition, Action<IScanModel> displayAction)
        {
            if (!PrepareViewsetAcquisition(selectedDevice, viewsetScan, acceptedOrderSource, out var inProgressOrderSource))
            {
                return;
            }

            var viewsetViewModel = _localLayoutManager.BuildViewModel<ViewsetExposureViewModel>();

            void DisposeViewset()
            {
                viewsetViewModel.Dispose();
            }

            StartAcquisitionContext(DisposeViewset, false);

            viewsetViewModel.Init(() => SwitchToLegacyIndicationView(selectedDevice, acceptedOrderSource, false), viewsetScan, displayAction, inProgressOrderSource, selectedDevice, _patientRegistrationManager.RegisteredPatient, orderPosition);
        }

        /// <summary>
        /// Wraps the scan's representative media container in a display payload with the given
        /// workspace strategy. It performs the display step only when the workflow manager allows
        /// it, and otherwise does nothing.
        /// </summary>
        private void ShowViewsetInExaminationWorkspace(IScanModel viewsetScanModel, IMediaWorkspaceSelectionStrategy workspaceSelectionStrategy, IOwsEventAggregator eventAggregator)
        {
            var payload = new DisplayMediaPayload(new[] { _baseToSummaryHelper.GetMediaContainerForRepresentative(viewsetScanModel) }, workspaceSelectionStrategy);

            if (!_workflowManager.CanPerformWorkflowStep<DisplayMediaWorkflowStep, DisplayMediaPayload>(payload))
            {
                return;
            }

            _workflowManager.PerformWorkflowStep<DisplayMediaWorkflowStep, DisplayMediaPayload>(payload);
        }

        /// <summary>
        /// A failed space check clears _inIndication and leaves the indication view as it is. Then
        /// the exposure is started, and the device scans with callbacks for a finished acquisition
        /// and for a cancel.
        /// </summary>
        private void StartStandardLegacyAquisition(IDeviceModelEx selectedDevice, IAcceptedOrderSource orderSource, IPatientModel patient)
        {
            var requiredDiskspace = selectedDevice.GetRequiredSpace(orderSource.OrderModel.OrderMediaType.LogicalName);
            if (!_dialogs.AssertEnoughMemoryAndDiskSpace(requiredDiskspace))
            {
                _inIndication = false;
                return;
            }

            IInProgressOrderSource inProgressOrderSource;
            try
            {
                // The cast sits inside the try, so a result of another type is handled like a
                // failed start: a message is shown and the flow goes back to device selection with
                // no order.
                inProgressOrderSource = (IInProgressOrderSource)orderSource.StartExposure();
            }
            catch
            {
                _dialogs.ShowMessageDeviceAquisitionStartNotPossible();

                GoBackAction(null);

                return;
            }

            selectedDevice.DoScanWithCallbacks(inProgressOrderSource.OrderModel, patient, OnAcquisitionFinished, CancelAction, false);
        }

        /// <summary>
        /// On cancel, only an order still in progress is put back to Scheduled; other states are
        /// left as they are before the initial values are restored.
        /// </summary>
        private void CancelAction(IOrderModel orderModel)
        {
            if (orderModel.State == OrderState.InProgress)
            {
                _orderManager.SetOrderState(orderModel, OrderState.Scheduled);
            }

            TryRestoreInitialOrderValues(orderModel);
        }

        /// <summary>
        /// Applies only to orders that are mixin hosts carrying OrderRestoreInfo; all others are
        /// left unchanged. It copies the stored media type, doctor, reason, regions, patient and
        /// radiology tech back onto the order. The region collection is emptied and refilled rather
        /// than replaced.
        /// </summary>
        private void TryRestoreInitialOrderValues(IOrderModel orderModel)
        {
            if (!(orderModel is IMixinHost mixedOrder))
            {
                return;
            }

            var restoreData = mixedOrder.Mixin().Get<OrderRestoreInfo>();
            if (restoreData == null)
            {
                return;
            }

            orderModel.OrderMediaType = restoreData.OrderMediaType;
            orderModel.IndicatingDoctor = restoreData.IndicatingDoctor;
            orderModel.Reason = restoreData.Reason;
            ((ClassicRegionCollection)orderModel.ClassicRegions).Clear();
            ((ClassicRegionCollection)orderModel.ClassicRegions).AddRange(restoreData.ClassicRegions);
            orderModel.Patient = restoreData.Patient;
            ((IAccessRadiologyTech)orderModel).RadiologyTech = restoreData.RadiologyTech;

            // Removing the restore info before saving means the saved order no longer carries it,
            // and a repeated cancel finds nothing to restore.
            mixedOrder.Mixin().Remove<OrderRestoreInfo>();
            _orderManager.SaveOrder(orderModel);
        }

        /// <summary>
        /// An empty result list is only logged. Otherwise the media with their identifiers go to
        /// the media displayer together with the workspace type the device proposed.
        /// </summary>
        private void OnAcquisitionFinished(IList<Tuple<IMediaBaseModel, Guid>> modelsToDisplay, string proposedWorkspaceType)
        {
            if (modelsToDisplay.Count <= 0)
            {
                _logger.Info("[OnAcquisitionFinished] No models to display.");
            }
            else
            {
                _mediaDisplayer.AddMediaToWorkspace(modelsToDisplay, proposedWorkspaceType);
            }
        }

        #region Ctor

        /// <summary>
        /// Builds the logger for the runtime type, the dialog helper and a layout manager over the
        /// container. It then subscribes to the events that end or pause the session.
        /// </summary>
        public ExposureModel(
            IOwsEventAggregator eventAggregator,
            IOwsContainer container,
            ILoggerService loggerService,
            IPatientManager patientManager,
            IPatientRegistrationManager patientRegistrationManager,
            IDeviceManager deviceManager,
            IChunkService chunkService,
            IDialogService dialogService,
            IHelpManager helpManager,
            IViewsetQueryService viewsetQueryService,
            IViewsetRepository viewsetRepository,
            IMediaBaseModelToSummaryHelper baseToSummaryHelper,
            IWorkflowManager workflowManager,
            IMediaDisplayer mediaDisplayer,
            IOrderManager orderManager,
            IUIDispatcherContext dispatcherContext,
            IMainWorkflowPhaseControl mainWorkflowPhaseControl,
            IMediaWorkspaceSelectionStrategies mediaWorkspaceSelectionStrategies,
            IMemoryInfo memoryInfo
            )
        {
            _patientManager = patientManager;
            _patientRegistrationManager = patientRegistrationManager;
            _deviceManager = deviceManager;
            _loggerService = loggerService;
            _logger = loggerService.GetLogger(GetType());
            _dialogs = new ExposureDialogs(chunkService, dialogService, memoryInfo, _logger);
            _helpManager = helpManager;
            _viewsetRepository = viewsetRepository;
            _viewsetQueryService = viewsetQueryService;
            _localLayoutManager = new LocalLayoutManager(container);

            _baseToSummaryHelper = baseToSummaryHelper;
            _workflowManager = workflowManager;
            _mediaDisplayer = mediaDisplayer;
            _orderManager = orderManager;
            _mediaWorkspaceSelectionStrategies = mediaWorkspaceSelectionStrategies;

            // Routes Stop through the dispatcher context, because both subscriptions below run on
            // the publisher's thread.
            Action stop = () => dispatcherContext.Invoke(Stop);

            // A change of the registered patient stops the session: the view is torn down and the
            // continuing order is always cleared.
            eventAggregator.GetEvent<PatientRegistrationChangedEvent>().Subscribe(eventArgs =>
            {
                stop();
            }, OwsThreadOption.PublisherThread, true);

            eventAggregator.GetEvent<ApplicationExit>().Subscribe(eventArgs =>
            {
                stop();
            }, OwsThreadOption.PublisherThread, true);

            // A refresh of the main workflow phase only pauses: the view is torn down, but the
            // continuing order is cleared only when it reports it should be deleted.
            mainWorkflowPhaseControl.ActiveMainWorkflowPhaseRefreshed += workflowPhase =>
            {
                Pause();
            };

            _eventAggregator = eventAggregator;
        }

        #endregion

        /// <summary>
        /// Device selection can always be shown.
        /// </summary>
        public bool CanShowDeviceSelection(DeviceSelectionPayload payload)
        {
            return true;
        }

        public void ShowDeviceSelection(DeviceSelectionPayload payload)
        {
            // Blocks the calling thread until the selection view has been initialised. Without a given order (the
            // phase bar's step, the patient card's acquisition) a new order is offered, created when a device accepts it.
            SwitchToDeviceSelectionViewAsync(payload?.OrderSource ?? new NewOrderSource(_orderManager)).WaitAndUnwrapException(Timeout.Infinite, CancellationToken.None);
        }

        /// <summary>
        /// Requires both an order and a device, and the device must be an X-ray device.
        /// </summary>
        public bool CanShowAcquisitionView(IDeviceModel selectedDeviceModel, IScheduledOrderSource selectedOrderModel)
        {
            return selectedOrderModel != null && selectedDeviceModel != null && selectedDeviceModel.IsXRayDevice;
        }

        /// <summary>
        /// Guarded against re-entry by _inIndication. It accepts the order for the registered
        /// patient using the device's default media descriptor and records it as the continuing
        /// order. It then opens the custom device view or the legacy indication view. Any exception
        /// resets the flag, is logged at debug level, and is rethrown.
        /// </summary>
        public void ShowAcquisitionView(IDeviceModel selectedDeviceModel, IScheduledOrderSource selectedOrderModel, bool autoAccept)
        {
            Assertion.NotNull(selectedDeviceModel, () => selectedDeviceModel);
            Assertion.NotNull(selectedOrderModel, () => selectedOrderModel);

            if (!selectedDeviceModel.IsXRayDevice)
            {
                throw new OwsInvalidOperationException();
            }

            if (_inIndication)
            {
                _logger.Warn("ShowAcquisitionView: The indication is already ongoing, the request is ignored!");
                return;
            }

            _inIndication = true;

            try
            {
                // The device's default media is assumed to be a descriptor model; the cast throws
                // otherwise, which the catch below handles.
                var descriptor = (IMediaBaseDescriptorModel)selectedDeviceModel.GetDefaultMedia();
                _logger.Debug("ShowAcquisitionView with descriptor: " + descriptor.LogicalName);

                var acceptedOrderSource = selectedOrderModel.AcceptOrder(_patientRegistrationManager.RegisteredPatient, descriptor);

                SetContinuingOrder(acceptedOrderSource);

                // The custom view interface is checked first, so a device implementing both
                // interfaces takes the custom path.
                if (selectedDeviceModel is IDeviceModelWithView customDeviceModel)
                {
                    // Only a failed space check returns false here; resetting the flag lets the
                    // user try again.
                    if (!SwitchToCustomDeviceView(customDeviceModel, acceptedOrderSource))
                    {
                        _inIndication = false;
                    }

                    return;
                }

                if (selectedDeviceModel is IDeviceModelEx legacyDeviceModel)
                {
                    SwitchToLegacyIndicationView(legacyDeviceModel, acceptedOrderSource, autoAccept);
                    return;
                }

                // Devices of neither kind are rejected; the catch resets the flag before
                // rethrowing.
                throw new OwsInvalidOperationException();
            }
            catch (Exception e)
            {
                _logger.Debug("Exception occured while trying to display acquisition view", e);

                _inIndication = false;

                throw;
            }
        }

        /// <summary>
        /// Delegates to CanShowDeviceSelection with the ambient order, so it is true for any
        /// non-null payload.
        /// </summary>
        public bool CanShowFmxContinueOrRetakeDeviceSelection(FmxContinueOrRetakePayload payload)
        {
            Assertion.NotNull(payload, () => payload);

            return CanShowDeviceSelection(new DeviceSelectionPayload(payload.AmbientOrderSource));
        }

        public void ShowFmxContinueOrRetakeDeviceSelection(FmxContinueOrRetakePayload payload)
        {
            Assertion.NotNull(payload, () => payload);

            // Opens device selection in FMX mode with the ambient order, the existing scan and the
            // position, blocking until the view is initialised.
            SwitchToDeviceSelectionViewAsync(payload.AmbientOrderSource, true, payload.ViewsetScan, payload.OrderPosition).WaitAndUnwrapException(Timeout.Infinite, CancellationToken.None);
        }

        public bool CanShowFmxContinueOrRetakeAcquisition(FmxContinueOrRetakePayload payload)
        {
            Assertion.NotNull(payload, () => payload);

            // Uses the same device and order checks as the normal acquisition view, with the
            // ambient order as the scheduled order.
            return CanShowAcquisitionView(payload.SelectedDevice, payload.AmbientOrderSource);
        }

        public void ShowFmxContinueOrRetakeAcquisition(FmxContinueOrRetakePayload payload)
        {
            Assertion.NotNull(payload, () => payload);

            // Starts the viewset acquisition directly on the payload's device without showing
            // device selection.
            StartViewsetAcquisition(payload.SelectedDevice, payload.AmbientOrderSource, payload.ViewsetScan, payload.OrderPosition);
        }

        /// <summary>
        /// Gives the program view model GoBackAction, so leaving a program view leads back to
        /// device selection.
        /// </summary>
        private ProgramViewModel BuildProgramViewModel(IAcceptedOrderSource selectedOrder, IDeviceModel selectedDevice, System.Windows.FrameworkElement embeddedView)
        {
            return _localLayoutManager.BuildViewModel<ProgramViewModelCtorArgs, ProgramViewModel>(new ProgramViewModelCtorArgs(selectedDevice, selectedOrder, embeddedView, GoBackAction));
        }

        /// <summary>
        /// Resets the continuing order and re-enables the workflow before the device selection step
        /// runs with the given order source, which may be null.
        /// </summary>
        private void GoBackAction(IScheduledOrderSource scheduledOrderSource)
        {
            ResetContinuingOrder();

            _workflowManager.EnableWorkflow();
            _workflowManager.PerformWorkflowStep<DeviceSelectionWorkflowStep, DeviceSelectionPayload>(new DeviceSelectionPayload(scheduledOrderSource));
        }

        /// <summary>
        /// Clear is called on the continuing order before the reference is dropped.
        /// </summary>
        private void ClearContinuingOrder()
        {
            _continuingOrderSource?.Clear();
            _continuingOrderSource = null;
        }

        /// <summary>
        ///     Disposes current exposure view, if one is running.
        /// </summary>
        private void EnsureCurrentViewIsDisposed()
        {
            // The teardown runs once and is then replaced by a no-op, so a second call does not
            // dispose anything twice.
            _disposeCurrentContext?.Invoke();
            _disposeCurrentContext = () => { };
            _inIndication = false;

            // An FMX order still pending here means no device was chosen for it, so leaving the
            // view cancels the order.
            if (_fmxOrder != null)
            {
                _orderManager.SetOrderState(_fmxOrder.OrderModel, OrderState.Cancelled);
                _fmxOrder = null;
            }
        }

        /// <summary>
        ///     Performs actions which shall be executed when this context is paused.
        /// </summary>
        private void Pause()
        {
            EnsureCurrentViewIsDisposed();

            ResetContinuingOrder();
        }

        /// <summary>
        /// Unlike Pause, stopping always clears the continuing order instead of clearing it only
        /// when it should be deleted.
        /// </summary>
        private void Stop()
        {
            EnsureCurrentViewIsDisposed();

            ClearContinuingOrder();
        }

        /// <summary>
        /// Works out the disk space needed and checks it. When retaking an existing scan of an
        /// ambient order, the view boxes come from the scan's stored metadata; otherwise they come
        /// from the template named by the order's media type. Boxes are grouped by media
        /// descriptor, and each group costs the device's space for that descriptor times its count.
        /// For example, boxes A, A, B with A=10 and B=20 need 10×2 + 20×1 = 40. An unknown template
        /// needs 0.
        /// </summary>
        private bool PrepareViewsetAcquisition(IDeviceModel selectedDevice, IScanModel scanModel, IAcceptedOrderSource acceptedOrderSource, out IInProgressOrderSource inProgressOrderSource)
        {
            int requiredSpace;
            if (scanModel != null && acceptedOrderSource is IAmbientOrderSource optAmbientOrderSource && optAmbientOrderSource.ContinueWithRetake)
            {
                var viewsetMetaData = _viewsetRepository.LoadMetadata(scanModel);
                requiredSpace = viewsetMetaData.ViewBoxes.GroupBy(viewBoxDto => viewBoxDto.MediaDescriptorLogicalName)
                                                         .Sum(viewBoxDtos => selectedDevice.GetRequiredSpace(viewBoxDtos.Key) * viewBoxDtos.Count());
            }
            else //if a new order shall be created.
            {
                var viewsetTemplate = _viewsetQueryService.TryGetViewsetTemplateWithLogicalName(acceptedOrderSource.OrderModel.OrderMediaType.LogicalName);
                requiredSpace = viewsetTemplate == null
                                    ? 0
                                    : viewsetTemplate.ViewBoxes.GroupBy(viewBoxDto => viewBoxDto.MediaDescriptorLogicalName)
                                                             .Sum(item => selectedDevice.GetRequiredSpace(item.Key) * item.Count());
            }

            if (!_dialogs.AssertEnoughMemoryAndDiskSpace(requiredSpace))
            {
                inProgressOrderSource = null;
                return false;
            }

            // Unlike StartStandardLegacyAquisition, a failure to start the exposure here is not
            // caught and propagates to the caller.
            inProgressOrderSource = (IInProgressOrderSource)acceptedOrderSource.StartExposure();

            // The continuing order is dropped only after the exposure has started, so a failed
            // space check keeps it.
            ClearContinuingOrder();

            return true;
        }

        /// <summary>
        /// Clears the continuing order only if one exists and it reports that it should be deleted.
        /// </summary>
        private void ResetContinuingOrder()
        {
            if (_continuingOrderSource == null)
            {
                return;
            }

            if (!_continuingOrderSource.ShouldBeDeleted())
            {
                return;
            }

            ClearContinuingOrder();
        }

        private void SetContinuingOrder(IAcceptedOrderSource acceptedOrder)
        {
            // Equal only when the very same object comes back as the accepted order, in which case
            // the existing continuing order is kept.
            if (acceptedOrder == _continuingOrderSource)
            {
                return;
            }

            ClearContinuingOrder();

            // Orders without a positive external identifier, for example 0, get no continuing
            // order; the previous one has already been cleared.
            if (acceptedOrder.OrderModel.ExternalOrderId <= 0)
            {
                return;
            }

            _continuingOrderSource = new ContinuingOrderSource(_orderManager, acceptedOrder);
        }

        /// <summary>
        /// Tearing down the previous context also clears _inIndication and cancels a pending FMX
        /// order before the new teardown and querying flag are stored.
        /// </summary>
        private void StartAcquisitionContext(Action disposeContext, bool isDeviceStatusQueryingAllowed)
        {
            EnsureCurrentViewIsDisposed();

            _disposeCurrentContext = disposeContext;
            _isDeviceStatusQueryingAllowed = isDeviceStatusQueryingAllowed;
        }

        /// <summary>
        /// Legacy devices show the result by moving to the examination step, and the scan passed to
        /// that action is not used. Custom view devices use their own viewset context. Because
        /// IDeviceModelEx is checked first, a device implementing both interfaces takes the legacy
        /// path. A device of neither kind does nothing.
        /// </summary>
        private void StartViewsetAcquisition(IDeviceModel selectedDevice, IAcceptedOrderSource acceptedOrderSource, IScanModel viewsetScan, int orderPosition)
        {
            switch (selectedDevice)
            {
                case IDeviceModelEx optDeviceModelEx:
                    StartLegacyViewsetAcquisition(optDeviceModelEx, acceptedOrderSource, viewsetScan, orderPosition, scanModel => _workflowManager.PerformWorkflowStep<ExaminationWorkflowStep>());
                    break;

                case IDeviceModelWithView deviceModelWithView:
                    StartCustomViewsetAcquisition(deviceModelWithView, acceptedOrderSource, viewsetScan, orderPosition);
                    break;
            }
        }

        /// <summary>
        /// Lets the continuing order build a fresh order, then installs a new device selection view
        /// as the current context. It then initialises the view with a device callback for either
        /// the normal or the FMX flow.
        /// </summary>
        private async Task SwitchToDeviceSelectionViewAsync(IScheduledOrderSource scheduledOrderSource, bool isFmxDeviceSelection = false, IScanModel viewsetScan = null, int orderPosition = 0)
        {
            _continuingOrderSource?.BuildFreshOrder();

            var exposureViewModel = _localLayoutManager.BuildViewModel<ExposureViewModel>();

            void DisposeExposure()
            {
                exposureViewModel.Dispose();
            }

            StartAcquisitionContext(DisposeExposure, true);

            if (isFmxDeviceSelection)
            {
                // Set only after StartAcquisitionContext; setting it earlier would let that
                // teardown cancel this new order.
                _fmxOrder = (IAmbientOrderSource)scheduledOrderSource;
            }

            void SelectFmxDevice(IDeviceModel selectedDeviceModel, IScheduledOrderSource selectedOrderSource)
            {
                _fmxOrder = null; // clear reference to fmx order, because it might be cancelled, if user switches to indication view instead of setting up viewset.

                // Uses the order captured when the view was opened, not the callback's argument.
                // That order must also be an accepted order source.
                StartViewsetAcquisition(selectedDeviceModel, (IAcceptedOrderSource)scheduledOrderSource, viewsetScan, orderPosition);
            }

            void SelectDevice(IDeviceModel selectedDeviceModel, IScheduledOrderSource selectedOrderSource)
            {
                // Regular selections go through ShowAcquisitionView without auto-accept.
                ShowAcquisitionView(selectedDeviceModel, selectedOrderSource, false);
            }

            var patient = _patientRegistrationManager.RegisteredPatient;

            // _isDeviceStatusQueryingAllowed was just set to true by StartAcquisitionContext.
            // Nothing follows the await, so the continuation does not need the captured context.
            await exposureViewModel.Init(patient, scheduledOrderSource, isFmxDeviceSelection ? SelectFmxDevice : (Action<IDeviceModel, IScheduledOrderSource>) SelectDevice, isFmxDeviceSelection, _continuingOrderSource, _isDeviceStatusQueryingAllowed)
                                   .ConfigureAwait(false);
        }
    }
}
