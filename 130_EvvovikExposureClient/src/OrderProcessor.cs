/*
 * Drives a scheduled order or a viewset scan into the exposure workflow. ProcessOrderSafe and
 * ResumeViewsetSafe wrap private methods that check the order, ask the workflow manager whether a
 * step can run and then run it, and turn failures into a warning log and a confirm message. A new
 * order first registers its patient, then goes to the indication step when exactly one device
 * fits, otherwise to device selection. A viewset resume takes an exclusive lock on the scan, marks
 * the order RetakeRequested and accepts it, then picks the acquisition or device selection step by
 * the same one-device rule. The lock is then held by an OrderStateChanged subscription until
 * OnRetakeOrderStateChange sees certain state transitions, and any failure before a workflow step
 * runs releases it at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;

using Evvovik.Exposure.Client.OrderSource;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Business.Common.Contracts.Exposure;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Business.Common.Device;
using Evvovik.Sidexis.Presentation.Common.Contracts;

using Evvovik.Exposure.Resources.Properties;
using Evvovik.Exposure.Client;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Tools.Extensions.Media;
using System.Diagnostics;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Order;
using VelnoLin.Tools.Assertions;
using VelnoLin.Tools.IntegrationTesting;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;


namespace Evvovik.Exposure.Client
{
    using Resources = Evvovik.Exposure.Resources.Properties.Resources;

    /// <summary>
    /// The only mutable state is _previousOrderState and _orderStateSubscriptionToken, both shared
    /// between ResumeViewsetWithExceptions and the event callback it registers.
    /// </summary>
    public class OrderProcessor : IOrderProcessor
    {
        private readonly IWorkflowManager _workflowManager;
        private readonly IConfirmMessageController _confirmMessageController;
        private readonly IOrderManager _orderManager;
        private readonly IMediaDescriptorNameResolver _mediaDescriptorNameResolver;
        private readonly IDeviceManager _deviceManager;
        private readonly ILogger _logger;
        private readonly ILocker _locker;
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly IPatientRegistrationManager _patientRegistrationManager;
        /// <summary>
        /// The last order state seen by OnRetakeOrderStateChange, so that callback can recognise a
        /// transition rather than a single state. It is reset to Scheduled after each release.
        /// </summary>
        private OrderState _previousOrderState;
        /// <summary>
        /// Set by each viewset resume and used both by the failure path there and by
        /// OnRetakeOrderStateChange to unsubscribe.
        /// </summary>
        private IOwsSubscriptionToken _orderStateSubscriptionToken;

        public OrderProcessor(IWorkflowManager workflowManager, IConfirmMessageController confirmMessageController, IOrderManager orderManager, IMediaDescriptorNameResolver mediaDescriptorNameResolver, IDeviceManager deviceManager, ILoggerService loggerService, ILocker locker, IOwsEventAggregator eventAggregator, IPatientRegistrationManager patientRegistrationManager)
        {
            _workflowManager = workflowManager;
            _confirmMessageController = confirmMessageController;
            _orderManager = orderManager;
            _mediaDescriptorNameResolver = mediaDescriptorNameResolver;
            _deviceManager = deviceManager;
            // The logger is obtained for the runtime type, so a derived class logs under its own
            // name.
            _logger = loggerService.GetLogger(GetType());
            _locker = locker;
            _eventAggregator = eventAggregator;
            _patientRegistrationManager = patientRegistrationManager;
        }

        /// <summary>
        /// Only CannotPerformWorkflowStepException is handled here; assertion failures and any
        /// other exception from the workflow steps reach the caller. showDialogs controls only the
        /// message, and the warning is logged either way.
        /// </summary>
        public void ProcessOrderSafe(IOrderModel orderModel, bool showDialogs, Func<IDeviceModel, bool> devicePreSelector = null)
        {
            try
            {
                ProcessOrderWithExceptions(orderModel, devicePreSelector);
            }
            catch (CannotPerformWorkflowStepException x)
            {
                if (showDialogs)
                {
                    _confirmMessageController.Show(new ConfirmMessage(Resources.ProcessOrderFail));
                }

                _logger.Warn("Could not perform workflow step.", x);
            }
        }
        /// <summary>
        /// Unlike ProcessOrderSafe, every exception is caught here and the failure message is
        /// always shown.
        /// </summary>
        public void ResumeViewsetSafe(
            IScanModel viewsetScan,
            int orderPosition,
            bool continueWithRetake)
        {
            try
            {
                ResumeViewsetWithExceptions(
                    viewsetScan,
                    orderPosition,
                    continueWithRetake);
            }
            catch (Exception x)
            {
                _confirmMessageController.Show(
                    new ConfirmMessage(Resources.ResumeViewsetFail));

                _logger.Warn("Could not perform workflow step.", x);
            }
        }
        /// <summary>
        /// Checks run in order: caller's copy must be Scheduled, the stored copy must still be
        /// Scheduled, patient registration must be allowed and done, and an order source must be
        /// buildable, before any device step is chosen.
        /// </summary>
        private void ProcessOrderWithExceptions(IOrderModel orderModel, Func<IDeviceModel, bool>
devicePreSelector = null)
        {
            Assert.AssertNotNull(orderModel);
            Assert.AssertIsTrue(orderModel.State == OrderState.Scheduled);
            // The model is reloaded by Guid because the caller's copy may be stale; the state
            // check below uses the stored state.
            orderModel = _orderManager.GetOrderModel(orderModel.Guid);
            if (orderModel.State != OrderState.Scheduled)
            {
                throw new CannotPerformWorkflowStepException("Order not available anymore");
            }
            // The patient is registered before any device logic, so a later failure in this method
            // happens after registration has already run.
            RegisterPatientPayload registerPatientPayload = new RegisterPatientPayload(orderModel
                .Patient.Guid);
            if (!_workflowManager.CanPerformWorkflowStep<PatientRegistrationWorkflowStep,
                RegisterPatientPayload>(registerPatientPayload))
            {
                throw new CannotPerformWorkflowStepException("PatientRegistrationWorkflowStep");
            }
            _workflowManager.PerformWorkflowStep<PatientRegistrationWorkflowStep,
                RegisterPatientPayload>(registerPatientPayload);
            // A null result means no order source could be built for this order, which is reported
            // the same way as an order that is no longer scheduled.
            AmbientOrderSource ambientOrderSource =
                AmbientOrderSource.TryBuild(_mediaDescriptorNameResolver, _orderManager, orderModel);
            {
                if (ambientOrderSource == null)
                {
                    throw new CannotPerformWorkflowStepException("Order not available anymore");
                }
                List<IDeviceModel> suitableDevices = new List<IDeviceModel>();
                List<IDeviceModel> existingDeviceModels = new List<IDeviceModel>();
                // The device list is copied with ToList inside the context, so later filtering
                // works on this snapshot after the context ends.
                using (new DeviceManagerContext(_deviceManager))
                {
                    existingDeviceModels = _deviceManager.ExistingDeviceModels.ToList();
                }
                // Without a pre-selector suitableDevices stays empty, so the count check below
                // always falls back to the availability filter.
                if (devicePreSelector != null)
                {
                    suitableDevices = existingDeviceModels.Where(devicePreSelector).ToList
                    ();
                    _logger.Warn("Order process. Matching devices count: " + suitableDevices.
                    Count);
                }
                // The pre-selector wins only when it matches exactly one device. For example, if
                // it matches two, the list is rebuilt from available X-ray devices, and if that
                // gives one, that device is used even if the pre-selector did not pick it.
                if (suitableDevices.Count != 1)
                {
                    suitableDevices = existingDeviceModels.Where(deviceModel =>
               deviceModel.IsXRayDevice &&
               deviceModel.CheckAvailability(orderModel)).ToList();
                }
                // Zero or several candidates both lead to device selection, which gets only the
                // order source and no device.
                if (suitableDevices.Count != 1)
                {
                    DeviceSelectionPayload payload = new DeviceSelectionPayload(
                        ambientOrderSource);
                    if
                          (!_workflowManager.CanPerformWorkflowStep<DeviceSelectionWorkflowStep,
                    DeviceSelectionPayload>(payload))
                    {
                        throw new CannotPerformWorkflowStepException("DeviceSelectionWorkflowStep");
                    }
                    _workflowManager.PerformWorkflowStep<DeviceSelectionWorkflowStep,
                        DeviceSelectionPayload>(payload);
                }
                else
                {
                    // Exactly one device: the workflow goes directly to indication with that
                    // device.
                    IndicationPayload
                                 payload = new IndicationPayload(suitableDevices.Single(),
                         ambientOrderSource, true);
                    if (!_workflowManager.
                        CanPerformWorkflowStep<IndicationWorkflowStep, IndicationPayload>(payload))
                    {
                        throw new CannotPerformWorkflowStepException("IndicationWorkflowStep");
                    }
                    _workflowManager.PerformWorkflowStep<IndicationWorkflowStep,
                        IndicationPayload>(payload);
                }
            }
        }
        /// <summary>
        /// The scan's order must exist and be a viewset scan order, and an order source must be
        /// buildable, before the lock or the order state is touched.
        /// </summary>
        private void ResumeViewsetWithExceptions(IScanModel viewsetScan, int orderPosition, bool
       continueWithRetake)
        {
            IOrderModel order = viewsetScan.TryGetOrderFromTree();
            // The order is checked before the lock is taken and before its state changes, so a
            // refused resume leaves both as they were.
            Assertion.NotNull(order, () => order);
            if (!ViewsetHandlingSupporter.IsViewsetScanOrder(order))
            {
                // The message quotes the order's logical name and category so the rejected order
                // can be identified in the log.
                throw new OwsInvalidDataException(string.Format("The given order is not of appropriate logical name and category. Its logical name  is '{0}'", order.OrderMediaType.LogicalName) + string.Format(" and its categoryis '{0}'.", order.OrderMediaType.Category));
            }
            // continueWithRetake is passed through to the order source; a null result aborts with
            // the device selection step name before anything is locked.
            AmbientOrderSource ambientOrderSource = AmbientOrderSource.TryBuild(
                _mediaDescriptorNameResolver, _orderManager, order, continueWithRetake);
            if (ambientOrderSource == null)
            {
                throw new CannotPerformWorkflowStepException("FmxContinueOrRetakeDeviceSelectionWorkflowStep");
            }
            ILockContainer lockContainer = null;
            try
            {
                // The lock is exclusive at application level, keyed by the scan Guid and tied to
                // the patient of the scan's root node.
                lockContainer = _locker.Acquire(new LockRequest(viewsetScan.Guid
                    , LockLevel.Application, LockType.Exclusive, viewsetScan.RootNode.Patient.Guid));
                // The subscription keeps the exclusive lock alive until OnRetakeOrderStateChange
                // disposes it. It is filtered by the currently registered patient's Guid, so
                // events for other patients do not release it. If no patient is registered, this
                // line throws before the lock is handed over, and the catch below releases it.
                _orderStateSubscriptionToken = _eventAggregator.GetEvent<OrderStateChangedEvent
                    >()
                    .Subscribe(eventData => OnRetakeOrderStateChange(eventData, lockContainer)
                    , OwsThreadOption.PublisherThread, true, _patientRegistrationManager.
                    RegisteredPatient.Guid);
            }
            catch (LockException x)
            {
                // This logs only the stack trace text and then rethrows, before the order state
                // is changed.
                _logger.Warn("Exclusive lock for retake cannot be acquired!" + x.StackTrace);
                throw;
            }
            catch
            {
                // lockContainer is still null if Acquire itself threw, hence the null-conditional
                // call.
                lockContainer?.Dispose();
                throw;
            }
            // The preview image is invalidated only after the lock and subscription are in place,
            // before the order state is changed.
            viewsetScan.InvalidatePreviewImage();
            try
            {
                // The order is marked RetakeRequested once the lock is held, and accepted before a
                // device is chosen. Any failure up to the end of the workflow step reaches the catch
                // below, which releases it again.
                _orderManager.SetOrderState(order, OrderState.RetakeRequested);
                ambientOrderSource.AcceptOrder(null, null);

                List<IDeviceModel> suitableDevices;

                using (new DeviceManagerContext(_deviceManager))
                {
                    suitableDevices = _deviceManager.ExistingDeviceModels.Where(device
                   => device.IsXRayDevice && device.CheckAvailability(order)).ToList(); // ToList() is required to enumerate all devices inside the context
                }
                // Same one-device rule as for new orders: exactly one available X-ray device goes
                // straight to acquisition with the scan and position.
                if (suitableDevices.Count == 1)
                {
                    FmxContinueOrRetakePayload payload = new FmxContinueOrRetakePayload(
                        suitableDevices.Single(),
                        ambientOrderSource,
                        viewsetScan,
                        orderPosition);
                    if (!_workflowManager.
                        CanPerformWorkflowStep<FmxContinueOrRetakeAcquisitionWorkflowStep,
                        FmxContinueOrRetakePayload>(payload))
                    {
                        throw new CannotPerformWorkflowStepException("FmxContinueOrRetakeAcquisitionWorkflowStep"
                       );
                    }
                    _workflowManager.PerformWorkflowStep<FmxContinueOrRetakeAcquisitionWorkflowStep,
               FmxContinueOrRetakePayload>(
                        payload);
                }
                else
                {
                    // With zero or several devices the payload carries a null device, and the
                    // device selection step is given the scan and order position.
                    FmxContinueOrRetakePayload emptyPayload = new FmxContinueOrRetakePayload(null,
               ambientOrderSource, viewsetScan, orderPosition);
                    if
                        (!_workflowManager.CanPerformWorkflowStep<FmxContinueOrRetakeDeviceSelectionWorkflowStep,
                        FmxContinueOrRetakePayload>(emptyPayload))
                    {
                        throw new CannotPerformWorkflowStepException("FmxContinueOrRetakeDeviceSelectionWorkflowStep"
                       );
                    }
                    _workflowManager.PerformWorkflowStep<FmxContinueOrRetakeDeviceSelectionWorkflowStep,
                        FmxContinueOrRetakePayload>(
                        emptyPayload);
                }
            }
            catch
            {
                // This gives back the order taken by AcceptOrder so it is not left claimed when no
                // workflow step started, and releases the lock and the subscription, which no
                // state change may come to release. The exception is then rethrown to
                // ResumeViewsetSafe.
                ambientOrderSource.ReleaseOrder();
                lockContainer.Dispose();
                _eventAggregator.GetEvent<OrderStateChangedEvent>().Unsubscribe(_orderStateSubscriptionToken);
                throw;
            }
        }
        /// <summary>
        /// Runs on the publisher thread for every order state change of the registered patient. It
        /// releases the lock only on one of two transitions and otherwise just records the new
        /// state, so the lock stays held across all other changes.
        /// </summary>
        private void OnRetakeOrderStateChange(OrderEventData orderStateChangedEvent, ILockContainer exclusiveRetakeLock)
        {
            _logger.Info("[OnRetakeOrderStateChange] enter");
            // Example: events Scheduling then Scheduled. The first stores Scheduling, the second
            // matches here and releases the lock.
            bool registrationLost =
                orderStateChangedEvent.NewState == OrderState.Scheduled &&
                _previousOrderState == OrderState.Scheduling;
            // Example: events InProgress then Closed_ReleaseError. The first stores InProgress,
            // the second matches here and releases the lock.
            bool releaseError =
                orderStateChangedEvent.NewState == OrderState.Closed_ReleaseError &&
                _previousOrderState == OrderState.InProgress;
            if (registrationLost || releaseError)
            {
                exclusiveRetakeLock.Dispose();
                // Resetting to Scheduled means the next subscription starts comparing from
                // Scheduled instead of the state that triggered this release.
                _previousOrderState = OrderState.Scheduled;
                _eventAggregator
                    .GetEvent<OrderStateChangedEvent>()
                    .Unsubscribe(_orderStateSubscriptionToken);
                _logger.Info("[OnRetakeOrderStateChange] exit");
                return;
            }
            // Any other event only moves the comparison point; a Scheduled that does not follow
            // Scheduling leaves the lock held.
            _previousOrderState = orderStateChangedEvent.NewState;
            _logger.Info("[OnRetakeOrderStateChange] exit");
        }
    }
}
