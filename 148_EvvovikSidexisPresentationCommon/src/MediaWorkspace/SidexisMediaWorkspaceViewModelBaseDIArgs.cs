/*
 * Gathers the services a media workspace view model base depends on into one object, so they can
 * be passed as a single constructor argument. The constructor stores each injected service in a
 * get-only property, except the logger service, which is used once to create a logger for this
 * type and is not kept. Three services are public and the rest are internal, so only code in this
 * assembly can read them.
 */
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Extensions.Rendering;
using Evvovik.Sidexis.Business.Common.Contracts.Capabilities;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Presentation.Common.Contracts;

namespace Evvovik.Sidexis.Presentation.Common.MediaWorkspace
{
    public class SidexisMediaWorkspaceViewModelBaseDIArgs
    {
        /// <summary>
        /// No argument is checked for null; a null loggerService throws at the first statement,
        /// while any other null is stored as is and surfaces only when that property is used.
        /// </summary>
        public SidexisMediaWorkspaceViewModelBaseDIArgs(ILoggerService loggerService, ILocker locker, IPrintWorkflow printWorkflow, 
            IPanoramaRegionEditorCapability panoramaRegionEditorCapability, ITransferFunctionAdjusterCapability transferFunctionEditorModuleCapability,
            ICadCamEditorCapability cadCamEditorCapability, IOrderManager orderManager, IPatientManager patientManager, 
            IPatientRegistrationManager patientRegistrationManager, IWorkflowManager workflowManager, INotifyPropertyChangedListener npcListener, 
            IMediaFrameViewModelFactory viewModelFactory, IMediaFrameFactory mediaFrameFactory, IRenderService renderService,
            IOrderProcessor orderProcessor, IMediaManager mediaManager, IViewsetRepository viewsetRepository, IConfirmMessageController confirmMessageController)
        {
            // GetType returns the runtime type, so a subclass of this args class gets a logger for
            // the subclass rather than for this class.
            Logger = loggerService.GetLogger(this.GetType());
            Locker = locker;
            PrintWorkflow = printWorkflow;
            PanoramaRegionEditorCapability = panoramaRegionEditorCapability;
            TransferFunctionEditorModuleCapability = transferFunctionEditorModuleCapability;
            CadCamEditorCapability = cadCamEditorCapability;
            OrderManager = orderManager;
            PatientManager = patientManager;
            PatientRegistrationManager = patientRegistrationManager;
            WorkflowManager = workflowManager;
            NpcListener = npcListener;
            ViewModelFactory = viewModelFactory;
            MediaFrameFactory = mediaFrameFactory;
            RenderService = renderService;
            OrderProcessor = orderProcessor;
            MediaManager = mediaManager;
            ViewsetRepository = viewsetRepository;
            ConfirmMessageController = confirmMessageController;
        }

        /// <summary>
        /// The properties have no setters, so each reference is fixed after construction, though
        /// the services themselves may still change state.
        /// </summary>
        public IMediaManager MediaManager { get; }

        public IViewsetRepository ViewsetRepository { get; }

        public IConfirmMessageController ConfirmMessageController { get; }

        /// <summary>
        /// From here down every property is internal, visible only inside this assembly, unlike the
        /// three public ones above.
        /// </summary>
        internal IOrderManager OrderManager { get; }

        internal IPrintWorkflow PrintWorkflow { get; }

        internal IPanoramaRegionEditorCapability PanoramaRegionEditorCapability { get; }
        
        /// <summary>
        /// The property name says editor module while its type is the transfer function adjuster
        /// capability; it is filled from the transferFunctionEditorModuleCapability parameter.
        /// </summary>
        internal ITransferFunctionAdjusterCapability TransferFunctionEditorModuleCapability { get; }
        
        internal ICadCamEditorCapability CadCamEditorCapability { get; }

        internal ILogger Logger { get; }

        internal ILocker Locker { get; }

        internal IPatientManager PatientManager { get; }

        internal IPatientRegistrationManager PatientRegistrationManager { get; }

        internal IWorkflowManager WorkflowManager { get; }

        internal INotifyPropertyChangedListener NpcListener { get; }

        internal IMediaFrameViewModelFactory ViewModelFactory { get; }

        internal IMediaFrameFactory MediaFrameFactory { get; }
        
        internal IRenderService RenderService { get; }

        internal IOrderProcessor OrderProcessor { get; }
    }
}
