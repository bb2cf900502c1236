using System;
using System.Collections.Generic;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Business.Common.MediaSession;

namespace Evvovik.PatientManagement.Model
{
  public partial class PatientManagementModel
  {
    /// <summary>
    /// Takes the managers and workflows the screen model acts through; the edit models begun
    /// through it are kept with the locks taken for them until EndEdit.
    /// </summary>
    public PatientManagementModel(
      IPatientManager patientManager,
      IPatientRegistrationManager patientRegistrationManager,
      IOrderManager orderManager,
      IOrderProcessor orderProcessor,
      IWorkflowManager workflowManager,
      ILocker locker,
      IDeviceManager deviceManager,
      IMediaBaseDescriptorManager mediaBaseDescriptorManager,
      IViewsetQueryService viewsetQueryService,
      IOwsCategorizedConfiguration owsConfiguration,
      IConfirmMessageController confirmMessageController,
      OpenPatientAndShowMediaWorkflow openPatientAndShowMediaWorkflow,
      RestoreSessionClientWorkflow restoreSessionClientWorkflow,
      PatientManagementUiInteractionService uiInteractionService)
    {
      // The first null argument throws here, before s_registered is set, so a failed construction
      // leaves the earlier registration in place.
      _patientManager = patientManager ?? throw new ArgumentNullException(nameof(patientManager));
      _patientRegistrationManager = patientRegistrationManager ?? throw new ArgumentNullException(nameof(patientRegistrationManager));
      _orderManager = orderManager ?? throw new ArgumentNullException(nameof(orderManager));
      _orderProcessor = orderProcessor ?? throw new ArgumentNullException(nameof(orderProcessor));
      _workflowManager = workflowManager ?? throw new ArgumentNullException(nameof(workflowManager));
      _locker = locker ?? throw new ArgumentNullException(nameof(locker));
      _deviceManager = deviceManager ?? throw new ArgumentNullException(nameof(deviceManager));
      _mediaBaseDescriptorManager = mediaBaseDescriptorManager ?? throw new ArgumentNullException(nameof(mediaBaseDescriptorManager));
      _viewsetQueryService = viewsetQueryService ?? throw new ArgumentNullException(nameof(viewsetQueryService));
      _owsConfiguration = owsConfiguration ?? throw new ArgumentNullException(nameof(owsConfiguration));
      _confirmMessageController = confirmMessageController ?? throw new ArgumentNullException(nameof(confirmMessageController));
      _openPatientAndShowMediaWorkflow = openPatientAndShowMediaWorkflow ?? throw new ArgumentNullException(nameof(openPatientAndShowMediaWorkflow));
      _restoreSessionClientWorkflow = restoreSessionClientWorkflow ?? throw new ArgumentNullException(nameof(restoreSessionClientWorkflow));
      _uiInteractionService = uiInteractionService ?? throw new ArgumentNullException(nameof(uiInteractionService));
      // This maps each edit model to the locks taken for it. Keys compare by the edit model's
      // equality, which is by reference unless it overrides Equals.
      _patientEditModelLocks = new Dictionary<IPatientEditModel, List<IDisposable>>();
      // This is set last, so the static field only ever points at an instance with every
      // dependency set. Each new instance replaces the one before.
      s_registered = this;
    }
  }
}
