// ReSharper disable once CheckNamespace
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Evvovik.Sidexis.Business.Common.Contracts.Capabilities;
using Evvovik.TransferFunctionEditor.Models;
using Evvovik.TransferFunctionEditor.Resources.Properties;
using Evvovik.TransferFunctionEditor.ViewModels;
using Evvovik.TransferFunctionEditor.Views;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.TransferFunction;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools.Callbacks;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Rendering;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Business.Common.Contracts.Help;


namespace Evvovik.TransferFunctionEditor
{
    /// <summary>
    /// Implementation of ITransferFunctionAdjusterCapability
    /// to give TransferFunctionEditor module access through capability system
    /// </summary>
    internal sealed class TransferFunctionAdjusterCapability
        : ITransferFunctionAdjusterCapability, ICapability<IVolumeModel, ITransferFunctionModel>
    {
        #region Private Members

        private readonly ILoggerService _loggerService;
        private readonly ILogger _logger;
        private readonly IHelpManager _helpManager;
        private readonly IConfirmMessageController _confirmMessageController;
        private readonly IWorkflowManager _workflowManager;
        private readonly ILayoutManager _layoutManager;
        private readonly ISidexisMediaFrameFactory _sidexisMediaFrameFactory;
        private readonly IMediaFrameViewModelFactory _mediaFrameViewModelFactory;
        private readonly IRenderService _renderService;
        private readonly IOwsCategorizedConfiguration _configuration;
        private readonly IUIDispatcherContext _dispatcherContext;
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly IUserInputController _userInputController;

        private Action _originalOnCancel;
        private Action<ITransferFunctionModel> _originalOnSuccess;
        private Action<Exception> _originalOnErrors;

        private bool _isInteractive;

        private ITransferFunctionModel _inputTransferFunctionModel;

        private double _boneValueShift;

        private readonly Guid _id;

        private Action<object> _cleanUpModuleAction;

        #endregion
        #region Public Properties


        /// <summary>
        /// Simple get/set property for IsInteractive.
        /// Sets if module uses TransferFunction Editor as a tool
        /// to manipulate VolumeModels
        /// </summary>
        public bool IsUsedAsTool
        {
            get => _isInteractive;
            set => _isInteractive = value;
        }

        /// <summary>
        /// Propertygetter for Currently set TransferFunction, which will be used
        /// as a starting point in the Editor
        /// </summary>
        public ITransferFunctionModel InitialTF
        {
            get => _inputTransferFunctionModel;
            private set => _inputTransferFunctionModel = value;
        }

        /// <summary>
        /// Bone value shift given to the editor model with the volume. It is taken from the media
        /// frame in the default start-up.
        /// </summary>
        public double BoneValueShift
        {
            get => _boneValueShift;
            private set => _boneValueShift = value;
        }

        /// <summary>
        /// Implementation of ITransferFunctionAdjusterCapabilities
        /// Gets Status Text from resource file
        /// </summary>
        public string Description => Resources.Properties.Resources.Description1;

        /// <summary>
        /// Implementation of ITransferFunctionAdjusterCapabilities
        /// Getter for Guid
        /// </summary>
        public Guid Id => _id;

        /// <summary>
        /// Action that restores the layout as it was before the editor was opened.
        /// </summary>
        private Action<object> CleanUpModuleAction
        {
            get => _cleanUpModuleAction;
            set => _cleanUpModuleAction = value;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Standard Constructor for TransferFunctionAdjusterCapability,
        /// Since TransferFunction adjustment is not an isolated procedure and almost always require
        /// attention of user, this function is not called from outside of Module
        /// after setup in Module initialization. Instead it should be called from other more
        /// detailed capability of this module to implement some actual function
        /// 
        /// All standard dependencies are required for working with the Editor.
        /// </summary>
        /// <param name="loggerService">Used to throw errors</param>
        /// <param name="helpManager">Used in the Editor only when using Fallback-Help</param>
        /// <param name="confirmMessageController">Used to display errors of the editor</param>
        /// <param name="layoutManager">Used to create tabpages</param>
        /// <param name="sidexisMediaFrameFactory">required to create volumemodel and TFunctionModel</param>
        /// <param name="mediaFrameViewModelFactory">Needed for Histogram display used in Editor currently</param>
        /// <param name="renderService">Creates HST-Data from volumeModel</param>
        /// <param name="configuration">Needed to be passed to Editor. Editor seems to load HistogramEditor from ContextConfiguration (see HistogramEditorViewModel)</param>
        /// <param name="dispatcherContext">Needed for Histogram display executed on another thread</param>
        /// <param name="eventAggregator">Possibly used to access Eventbus of Sidexis</param>
        /// <param name="userInputController">Currently only used to get BusyIndicator</param>
        /// <param name="workflowManager">Used to disable the workflow while the editor is shown</param>
        public TransferFunctionAdjusterCapability(ILoggerService loggerService,
            IHelpManager helpManager,
            IConfirmMessageController confirmMessageController,
            ILayoutManager layoutManager,
            ISidexisMediaFrameFactory sidexisMediaFrameFactory,
            IMediaFrameViewModelFactory mediaFrameViewModelFactory,
            IRenderService renderService,
            IOwsCategorizedConfiguration configuration,
            IUIDispatcherContext dispatcherContext,
            IOwsEventAggregator eventAggregator,
            IUserInputController userInputController,
            IWorkflowManager workflowManager)
        {
            _loggerService = loggerService;
            _logger = loggerService.GetLogger(GetType().Namespace);
            _helpManager = helpManager;
            _confirmMessageController = confirmMessageController;
            _layoutManager = layoutManager;
            _sidexisMediaFrameFactory = sidexisMediaFrameFactory;
            _mediaFrameViewModelFactory = mediaFrameViewModelFactory;
            _renderService = renderService;
            _configuration = configuration;
            _dispatcherContext = dispatcherContext;
            _eventAggregator = eventAggregator;
            _userInputController = userInputController;
            _workflowManager = workflowManager;
            // A new Guid is made for each instance, so Id is the same only within the lifetime of
            // this object.
            _id = Guid.NewGuid();
        }
        #endregion

        #region Public Members

        /// <summary>
        /// Used to set the Currently used Transferfunction of a selected Volume.
        /// This should be called before <see cref="Execute"/> (or an function that calls it like
        /// <see cref="TryStartUpEditorOnDefaultBehavior"/>) as this TF will be set to the editor and can be modified.
        /// If no initial TF should be used, set this to NULL.
        /// </summary>
        /// <param name="initialTF">
        /// Set this to NULL if no starting TF should be used.
        /// </param>
        public void SetInitialTransferFunction(ITransferFunctionModel initialTF)
        {
            InitialTF = initialTF;
        }

        public void SetBoneShiftValues(double boneValueShift)
        {
            BoneValueShift = boneValueShift;
        }

        /// <summary>
        /// Implementation of ITransferFunctionAdjusterCapability
        /// Can be used from external source to determine if a Workspace contains a VolumeModel
        /// that could theoretically be passed to the capabilitys <see cref="Execute"/> method.
        /// This may be called from Capability / Module that enabled this feature without knowing
        /// if implementation exists.
        /// Therefore it is recommended to use the more detailed "TryStartUp..." methods in this
        /// capability
        /// </summary>
        /// <param name="mediaWorkspace">The workspace that will be searched for VolumeModels.
        /// If only a MediaFrame is available, simply add it to a MediaWorkspace and leave the rest empty</param>
        /// <returns>True if a suitable input value was found.</returns>
        public bool CanEditorHandleInputWorkspace(IMediaWorkspaceModel mediaWorkspace)
        {
            var mediaFrameVol3D = TryGetFittingMediaFrameFromWorkspace(mediaWorkspace);
            // Returns false when no suitable 3D frame is found, because a null frame gives a null
            // volume.
            return CanExecute(mediaFrameVol3D?.Volume);
        }

        /// <summary>
        /// Default behavior of TransferFunction-Editor is to replace the actual value
        /// of the mediaframe with the adjusted one.
        /// </summary>
        /// <param name="mediaWorkspace">The workspace that will be searched for VolumeModels.
        /// If only a MediaFrame is available, simply add it to a MediaWorkspace and leave the rest empty</param>
        public void TryStartUpEditorOnDefaultBehavior(IMediaWorkspaceModel mediaWorkspace)
        {
            var mediaFrameVol3D = TryGetFittingMediaFrameFromWorkspace(mediaWorkspace);

            if (mediaFrameVol3D != null)
            {
                // The initial TF and bone shift are read from the frame now, at start-up. They go
                // into the editor model when the view model is built, so they must be set before
                // Execute is called.
                SetInitialTransferFunction(mediaFrameVol3D.TransferFunction);
                SetBoneShiftValues(mediaFrameVol3D.BoneValueShift);
                var processingToken = new ProcessingToken<ITransferFunctionModel>()
                {
                    OnSuccess = (result) => DefaultOnTransferFunctionEditorSuccess(result, mediaFrameVol3D),
                    OnCancellation = EmptyAction,
                    OnError = DefaultLoggingOnErrors
                };
                Execute(mediaFrameVol3D.Volume, processingToken);
            }
        }

        /// <summary>
        /// Implementation of ITransferFunctionAdjusterCapability
        /// This is the general way how to use the transfer-function adjust capability
        /// </summary>
        /// <param name="inputValue"> Volume tozbe modified with a processingToken for results of adjustment.
        /// Is only checked for null</param>
        /// <returns>True if the executable is executable</returns>
        public bool CanExecute(IVolumeModel inputValue)
        {
            return inputValue != null;
        }

        /// <summary>
        /// This is the general way to use the transfer-Function adjust capability
        /// Should be used when no active workspace contains a volume model
        /// but a hidden volumeModel is present in another source e.g. the MediFrames.
        /// </summary>
        /// <param name="inputVolume"> Volume tozbe modified with a processingToken for results of adjustment.
        /// Is only checked for null</param>
        /// <param name="processingToken" >
        /// This is the structure returning the results (success and error) to the caller.
        /// This should always be a non-default instance. Since there is a default behavior
        /// on what happens when the editor is canceled it is left blank to display "nothing happens".
        /// ProcessingToken is generally used to return the resulting transferfunction. 
        /// Since the adjustment is modified on the VolumeModel itself, it returns implicitly, so result
        /// is used to return additional outputs or the end error.
        /// This capability is meant for interaction in case of correctly implemented method
        /// so there is also an default error-logging Handler ("DefaultLoggingOnErrors")
        /// </param>
        public void Execute(IVolumeModel inputVolume, ProcessingToken<ITransferFunctionModel> processingToken)
        {
            // The caller's callbacks are kept in fields and the token is rewired to the cleanup
            // wrappers, so every way the editor ends also restores the layout. The fields hold one
            // session at a time: a second Execute before the first ends overwrites the first
            // caller's callbacks.
            _originalOnCancel = processingToken.OnCancellation;
            _originalOnSuccess = processingToken.OnSuccess;
            _originalOnErrors = processingToken.OnError;
            processingToken.OnCancellation = OnCancellationWithCleanup;
            processingToken.OnSuccess = OnSuccessWithCleanup;
            processingToken.OnError = OnErrorWithCleanup;
            
            try
            {
                // LoadEditorAsync is async void, so this call returns at its first await and its
                // own failures never reach this catch; they are handled inside LoadEditorAsync.
                // This catch only covers exceptions thrown before that first await.
                LoadEditorAsync(inputVolume, processingToken);
            }
            catch (Exception e)
            {
                HandleEditorException(e);
            }
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Search through a Workspace for a Mediaframe of the interface IMediaframeVol3DModel.
        /// If there is a Mediaframe then all IMediaframeVol3DModel are searched and a single
        /// Mediaframe is returned if the Vol is identical to one in any other frame.
        /// </summary>
        /// <param name="mediaWorkspace">Instance for searching the MediaframeVol3D</param>
        /// <returns>Instance of the MediaframeVol3D or null of not matching mediaframe is found</returns>
        private static IMediaFrameVol3DModel TryGetFittingMediaFrameFromWorkspace(IMediaWorkspaceModel mediaWorkspace)
        {
            // Find e.g. VR MediaFrames
            var mediaFrameVol3D = mediaWorkspace.CurrentMediaFrame as IMediaFrameVol3DModel;

            // If not in current frame search the possible frames and search for a frame with a valid volume
            if (mediaFrameVol3D == null)
            {
                // The current frame is not a 3D frame, so its projected volume is used to find a
                // 3D frame showing the same volume. Matching is by volume Guid, not by reference.
                // If the current frame has no volume, the result is null.
                if ((mediaWorkspace.CurrentMediaFrame as IMediaFrameVolProjection)?.Volume is {} currentVolume)
                {
                    // Frames that are 3D models but not projections are skipped by the filter
                    // below. If there are several matches, the first one in MediaFrames order
                    // wins.
                    var mediaFrameVol3Ds = mediaWorkspace.MediaFrames.OfType<IMediaFrameVol3DModel>()
                        .ToArray();

                    if (mediaFrameVol3Ds.Length > 0)
                    {
                        var volumeGuid = currentVolume.Guid;

                        mediaFrameVol3D =
                            mediaFrameVol3Ds.FirstOrDefault(frame =>
                                frame is IMediaFrameVolProjection projection && projection.Volume != null &&
                                projection.Volume.Guid.Equals(volumeGuid));
                    }
                }
            }

            return mediaFrameVol3D;
        }

        /// <summary>
        /// Capability in Module Context implement actual view of TransferFunction display
        /// This will pass the result of the resulting Modification of the editor
        /// or log an exception.
        /// </summary>
        /// <param name="inputVolume"> Volume tozbe modified with a processingToken for results of adjustment.
        /// Is only checked for null</param>
        /// <param name="processingToken" >
        /// This is the structure returning the results (success and error) to the caller.
        /// This should always be a non-default instance. Since there is a default behavior
        /// on what happens when the editor is canceled it is left blank to display "nothing happens".
        /// ProcessingToken is generally used to return the resulting transferfunction. 
        /// Since the adjustment is modified on the VolumeModel itself, it returns implicitly, so result
        /// is used to return additional outputs or the end error.
        /// This capability is meant for interaction in case of correctly implemented method
        /// so there is also an default error-logging Handler ("DefaultLoggingOnErrors")
        /// </param>
        private async void LoadEditorAsync(IVolumeModel inputVolume, ProcessingToken<ITransferFunctionModel> processingToken)
        {
            try
            {
                TransferFunctionEditorView editorView;
                // The input lock is held only while the view model is built on a worker thread and
                // the view is created. It is released before the layout is changed, so any layout
                // step that fails happens with input already unlocked.
                using (_userInputController.LockWithProgress())
                {
                    editorView = new TransferFunctionEditorView(
                        await Task.Run(() => CreateTransferFunctionEditorViewModel(inputVolume, processingToken)));
                }

                var layoutableView = new LayoutableView(editorView, ContextCategory.Transferfunction, _helpManager);
                layoutableView.RegisterContextHelp(Evvovik.Sidexis.Business.Common.Contracts.Help.Help.HelpFilename, Resources.Properties.Resources.HelpTitle, "", "");
                // The current workspace and the first bottom dock view are captured before
                // anything is unregistered, because OnCleanUp has to put back exactly these views.
                // If no Pages view exists, bottomDockView is null and cleanup logs an error
                // instead of registering it.
                var currentWorkspace = _layoutManager.CurrentWorkspace;
                var bottomDockView = _layoutManager.GetRegisteredViewsByCategory(ContextCategory.Pages).FirstOrDefault();
                var cleanupModuleAction = new Action<object>(obj => OnCleanUp(layoutableView, bottomDockView, currentWorkspace));

                // The cleanup is stored before the layout is touched, so a cancel, success or
                // error from the editor can undo the swap even if only part of it has run.
                CleanUpModuleAction = cleanupModuleAction;
                try
                {
                    // The workflow is only disabled when it is enabled. OnCleanUp enables it again
                    // whenever it is disabled, even if it was already disabled before the editor
                    // opened.
                    if (_workflowManager.IsWorkflowEnabled)
                    {
                        _workflowManager.DisableWorkflow();
                    }

                    _layoutManager.TryUnregisterView(currentWorkspace);
                    if (bottomDockView != null)
                    {
                        _layoutManager.UnregisterView(bottomDockView);
                    }

                    _layoutManager.TryRegisterView(layoutableView);
                }
                catch
                {
                    // If any layout step throws, the partial swap is rolled back at once and the
                    // exception is rethrown to the outer catch, which logs it and shows a message.
                    // CleanUpModuleAction stays set, so a later callback would run the same
                    // cleanup a second time.
                    cleanupModuleAction(null);
                    throw;
                }
            }
            catch (Exception e)
            {
                HandleEditorException(e);
            }
        }

        /// <summary>
        /// Used onErrors to communicate what error happened
        /// with the editor.
        /// </summary>
        /// <param name="exception">Exception that will be logged</param>
        private void HandleEditorException(Exception exception)
        {
            _logger.ErrorFormat("While executing the capability of type {0} an error occurred: {1}", GetType().FullName,
                exception);
            // The user sees a generic message. The exception details go only to the log written
            // above.
            _confirmMessageController.Show(new ConfirmMessage("TransferFunctionAdjusterCapability: Error in Execute",
                Resources.Properties.Resources.HelpTitle, false));
        }

        /// <summary>
        /// Helper Method used to curate editor creation with dependencies
        /// </summary>
        /// <param name="inputVolume">Expected volume to be adjusted</param>
        /// <param name="processingToken" >
        /// This is the structure returning the results (success and error) to the caller.
        /// This should always be a non-default instance. Since there is a default behavior
        /// on what happens when the editor is canceled it is left blank to display "nothing happens".
        /// ProcessingToken is generally used to return the resulting transferfunction. 
        /// Since the adjustment is modified on the VolumeModel itself, it returns implicitly, so result
        /// is used to return additional outputs or the end error.
        /// This capability is meant for interaction in case of correctly implemented method
        /// so there is also an default error-logging Handler ("DefaultLoggingOnErrors")
        /// </param>
        private TransferFunctionEditorViewModel CreateTransferFunctionEditorViewModel(IVolumeModel inputVolume, ProcessingToken<ITransferFunctionModel> processingToken)
        {
            var transferFunctionEditor =
                new TransferFunctionEditorViewModel(new TransferFunctionEditorModel(_sidexisMediaFrameFactory,
                        inputVolume, processingToken, _configuration, InitialTF,
                        BoneValueShift, _loggerService),
                    _mediaFrameViewModelFactory,
                    inputVolume,
                    _renderService,
                    _sidexisMediaFrameFactory,
                    _dispatcherContext
                );
            
            return transferFunctionEditor;

        }

        /// <summary>
        /// Used for cleanup actions after editor workflow is done.
        /// This needs to reconstruct what happened before the editor was activated.
        /// </summary>
        /// <param name="layoutableView">The view of type TransferFunctionEditorView which
        /// was set by this Module-Capability and should be unregistered in the LayoutManager</param>
        /// <param name="bottomDockView">A View that should be reactivated that was existing
        /// before the start of the module and was disabled because the editor needed a layout
        /// change</param>
        /// <param name="currentWorkspace">Workspace that was the current workspace when the
        /// module was enabled</param>
        private void OnCleanUp(LayoutableView layoutableView, LayoutableView bottomDockView, LayoutableView currentWorkspace)
        {
            if (_layoutManager != null)
            {
                _logger.Info("CleanupModuleAction: Attempting to Cleanup!");
                // Views are restored in reverse order of removal: first the editor is
                // unregistered, then the bottom dock view comes back, then the workspace.
                _layoutManager.TryUnregisterView(layoutableView);
                if (bottomDockView != null)
                {
                    _layoutManager.RegisterView(bottomDockView);
                }
                else
                {
                    _logger.Error("CleanupModuleAction: bottomDockView can't be registered as it is null!");
                }
                if (currentWorkspace != null)
                {
                    _layoutManager.TryRegisterView(currentWorkspace);
                }
                else
                {
                    _logger.Error("CleanupModuleAction: Current Workspace view can't be registered as it is null!");
                }
                // This test is true only when the manager exists and the workflow is disabled. The
                // error is logged both when the manager is null and when the workflow is already
                // enabled.
                if (_workflowManager != null && !_workflowManager.IsWorkflowEnabled)
                {
                    _workflowManager.EnableWorkflow();
                }
                else
                {
                    _logger.Error("CleanupModuleAction: Workflow cannot be enabled!");
                }

                _logger.Info("CleanupModuleAction: Cleanup finished!");
            }
            else
            {
                _logger.Error("CleanupModuleAction: LayoutManager is null!");
            }

            // The stored callbacks are cleared so that the wrappers log "callback is null" instead
            // of calling an old caller's callback again if the token fires a second time.
            _originalOnCancel = null;
            _originalOnSuccess = null;
            _originalOnErrors = null;
        }

        /// <summary>
        /// Used for cleanup actions after editor workflow is done.
        /// This needs to reconstruct what happened before the editor was activated.
        /// Wrapper for the References to the Controller of the Editor.
        /// </summary>
        private void StopEditorAndGoBackToSidexis()
        {
            // The action is cleared after it is invoked, so cleanup runs at most once per session.
            // A second end signal only logs an error.
            if (CleanUpModuleAction != null)
            {
                CleanUpModuleAction?.Invoke(null);
                CleanUpModuleAction = null;
            }
            else
            {
                _logger.Error("CleanUpModuleAction: is null -> Editor can't be stopped!");
            }

            // Clearing InitialTF means the next session starts without a transfer function unless
            // SetInitialTransferFunction is called again. BoneValueShift is not cleared here, so
            // it carries over to the next session.
            InitialTF = null;
        }

        /// <summary>
        /// Called when :
        /// "OnCancel" is called from the Editor
        /// This Action can be given from outside of the Module to be called (and is
        /// then replaced with a wrapper to include clean up)
        /// This Method if also the default behavior if no Cancel Action is designated
        /// from outside
        /// </summary>
        private void OnCancellationWithCleanup()
        {
            if (_originalOnCancel != null)
            {
                // The caller's callback runs before cleanup, so it still sees the editor layout.
                // If it throws, cleanup is skipped and the layout stays swapped.
                _originalOnCancel();
            }
            else
            {
                _logger.Error("OnCancellation: Input cancellation callback is null!");
            }

            StopEditorAndGoBackToSidexis();
        }


        /// <summary>Wrapper of OnSuccess-Callback.
        /// Called when :
        /// a default behavior has happened (transfer-function adjust has finished)
        /// and a transferfunction is available here. Is called before outside
        /// Action is called and terminates editor-Session.
        /// 
        /// This Action is set in the ProcessingToken given from outside.
        /// </summary>
        private void OnSuccessWithCleanup(ITransferFunctionModel transferFunction)
        {
            if (_originalOnSuccess != null)
            {
                // The caller's success callback runs first, for example to apply the new TF to the
                // frame. The layout is restored only after it returns, and is skipped if it
                // throws.
                _originalOnSuccess(transferFunction);
            }
            else
            {
                _logger.Error("OnSuccess: Input success callback is null!");
            }

            StopEditorAndGoBackToSidexis();
        }

        /// <summary>
        /// Wrapper of OnError-Callback.
        /// This is passing the OnErrorActions and is called when an
        /// error inside the EditorSession has occured and this session
        /// will not complete.
        /// </summary>
        /// <param name="exception">Exception is given to callback</param>
        private void OnErrorWithCleanup(Exception exception)
        {
            if (_originalOnErrors != null)
            {
                // Same order as success: the caller is notified before cleanup, and an exception
                // from the callback leaves the editor layout in place.
                _originalOnErrors(exception);
            }
            else
            {
                _logger.Error("OnError: error callback is null!");
            }

            StopEditorAndGoBackToSidexis();
        }

        /// <summary>
        /// Default-Behavior for OnSuccess-Action of the Editor.
        /// 
        /// This is the actual modification of the VolumeModel,
        /// and called between success and actually quitting the
        /// Editor-Session.
        /// </summary>
        /// <param name="resultTF">The new TransferFunction that is given by
        /// the Editor after the Editor is finished</param>
        /// <param name="mediaFrameVol3D">The Mediaframe that contained the
        /// volume to be modified</param>
        private void DefaultOnTransferFunctionEditorSuccess(ITransferFunctionModel resultTF,
            IMediaFrameVol3DModel mediaFrameVol3D)
        {
            // A null frame is ignored without a message, and the edited TF is then thrown away.
            if (mediaFrameVol3D == null)
                return;
            mediaFrameVol3D.TransferFunction = resultTF;
        }

        /// <summary>
        /// Placeholder for default action of Editor.
        /// When editor is cancelled by using the 
        /// top-right cancel Button
        /// </summary>
        private void EmptyAction()
        {

        }

        /// <summary>
        /// Logging of error that is defined in the
        /// "processingToken" of an Execution-Method
        /// </summary>
        /// <param name="exception">Exception to be logged</param>
        private void DefaultLoggingOnErrors(Exception exception)
        {
            // Only logs. The user gets no message for errors raised through the default token.
            _logger?.Error(exception);
        }
        #endregion
    }
}
