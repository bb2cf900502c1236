/*
 * Opens a CAD/CAM case in an editor, but only when no one else holds a write-level lock on it. It
 * builds the model, view model and view, swaps the current workspace and bottom dock view for the
 * editor view, and disables the workflow. The caller's processing-token callbacks are wrapped, so
 * cancellation, success or error first runs the caller's callback and then a stored cleanup action
 * that restores the saved layout and re-enables the workflow. A default start path for volume 3D
 * media frames supplies its own callbacks; its success handler takes exclusive write locks and
 * writes the editor result back into the frame's meshes and case. The saved callbacks and cleanup
 * action are per-instance fields, so each Execute overwrites those of the previous one.
 */
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Fundamentals.UI.Controls.OptionsControl;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Business.MediaManagement.Contracts.CadCam;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaAspects;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Resources.Properties;
using Evvovik.CadCamEditor.Models;
using Evvovik.CadCamEditor.Properties;
using Evvovik.CadCamEditor.ViewModels;
using Evvovik.CadCamEditor.Views;
using Evvovik.Sidexis.Business.Common.Contracts.Annotations;
using Evvovik.Sidexis.Business.Common.Contracts.Capabilities;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media.Media3D;
using VelnoLin.Tools;
using VelnoLin.Tools.Callbacks;
using VelnoLin.Tools.Types;
using ILogger = VelnoLin.Fundamentals.Logging.Contracts.ILogger;

namespace Evvovik.CadCamEditor
{
    internal sealed class CadCamEditorCapability : ICadCamEditorCapability, ICapability<ICadCamCaseModel, ICadCamEditorResult>
    {
        #region Fields

        private readonly ILogger _logger;
        private readonly IConfirmMessageController _confirmMessageController;
        private readonly IWorkflowManager _workflowManager;
        private readonly ILayoutManager _layoutManager;
        private readonly ISidexisMediaFrameFactory _sidexisMediaFrameFactory;
        private readonly IMediaFrameViewModelFactory _mediaFrameViewModelFactory;
        private readonly ILocker _locker;
        private readonly IDialogService _dialogService;
        private readonly IHelpManager _helpManager;
        private readonly IOwsEventAggregator _eventAggregator;

        /// <summary>
        /// The caller's callbacks are captured in Execute; each wrapper calls its callback once and
        /// then sets the field to null, so a second call only logs an error.
        /// </summary>
        private Action _originalOnCancel;
        private Action<ICadCamEditorResult> _originalOnSuccess;
        private Action<Exception> _originalOnErrors;

        private bool _isUsedAsTool;

        /// <summary>
        /// Set once in the constructor, so every instance has its own Id.
        /// </summary>
        private readonly Guid _id;

        /// <summary>
        /// Read only in Execute, where it is passed to the view model, so a change affects only
        /// editors opened afterwards.
        /// </summary>
        private bool _isEditorInImportMode;

        /// <summary>
        /// Assigned in Execute and run by StopEditorAndGoBackToSidexis, which then clears it; it is
        /// null before the first Execute and after a finished session.
        /// </summary>
        [CanBeNull]
        private Action<object> _cleanUpModuleAction;

        #endregion

        #region

        /// <summary>
        /// Creates a new instance of <see cref="CadCamEditorCapability"/>
        /// </summary>
        public CadCamEditorCapability(
            [NotNull] ILoggerService loggerService,
            [NotNull] IConfirmMessageController confirmMessageController,
            [NotNull] IWorkflowManager workflowManager,
            [NotNull] ILayoutManager layoutManager,
            [NotNull] ISidexisMediaFrameFactory sidexisMediaFrameFactory,
            [NotNull] IMediaFrameViewModelFactory mediaFrameViewModelFactory,
            [NotNull] ILocker locker,
            [NotNull] IHelpManager helpManager,
            [NotNull] IDialogService dialogService,
            [NotNull] IOwsEventAggregator eventAggregator )
        {
            // The logger is keyed by the runtime type of this instance.
            _logger = loggerService.GetLogger( GetType() );
            _confirmMessageController = confirmMessageController;
            _workflowManager = workflowManager;
            _layoutManager = layoutManager;
            _sidexisMediaFrameFactory = sidexisMediaFrameFactory;
            _mediaFrameViewModelFactory = mediaFrameViewModelFactory;
            _locker = locker;
            _dialogService = dialogService;
            _helpManager = helpManager;
            _eventAggregator = eventAggregator;

            _id = Guid.NewGuid();
        }

        #endregion
        #region Properties


        #region ICadCamEditorCapability

        /// <summary>
        /// Is IsUsedAsTool.
        /// </summary>
        public bool IsUsedAsTool
        {
            get
            {
                return _isUsedAsTool;
            }
            set
            {
                _isUsedAsTool = value;
            }
        }

        public string Description
        {
            get
            {
                return Resources.Description;
            }
        }

        /// <summary>
        /// Gets the <see cref="Guid"/>.
        /// </summary>
        public Guid Id
        {
            get
            {
                return _id;
            }
        }

        #endregion

        #region ICapability<ICadCamCaseModel, ICadCamEditorResult> implementation

        public bool IsEditorInImportMode
        {
            get
            {
                return _isEditorInImportMode;
            }
            set
            {
                _isEditorInImportMode = value;
            }
        }

        [CanBeNull]
        private Action<object> CleanUpModuleAction
        {
            get
            {
                return _cleanUpModuleAction;
            }
            set
            {
                _cleanUpModuleAction = value;
            }
        }

        #endregion


        #endregion
        #region Public methods & operators

        /// <inheritdoc/>
        public bool CanExecute( ICadCamCaseModel cadCamCaseModel )
        {
            // A null case is rejected. Otherwise only a Write or ReadWrite lock held by others on
            // the case's Guid blocks execution; a plain Read lock by others does not.
            return cadCamCaseModel != null && TryGetWriteLockHeldByOthers( _locker, cadCamCaseModel ) == null;
        }

        /// <inheritdoc/>
        public void Execute( ICadCamCaseModel cadCamCaseModel, ProcessingToken<ICadCamEditorResult> processingToken )
        {
            // When the check fails, Execute returns without calling any of the token's callbacks,
            // so the caller gets no notification.
            if( !CanExecute( cadCamCaseModel ) )
            {
                return;
            }

            //Sidexis-Action
            _originalOnCancel = processingToken.OnCancellation;
            _originalOnSuccess = processingToken.OnSuccess;
            _originalOnErrors = processingToken.OnError;

            // The token now points to the wrappers, and the same token object is handed to
            // CadCamEditorModel below, so any completion raised through it runs the caller's
            // callback first and then the layout cleanup.
            processingToken.OnCancellation   = OnCancellationWithCleanup;
            processingToken.OnSuccess        = OnSuccessWithCleanup;
            processingToken.OnError          = OnErrorWithCleanup;

            try
            {
                // The construction order matters because each layer takes the previous one: the
                // model wraps the token, the view model wraps the model, and the view wraps the
                // view model.
                var cadCamEditorModel    = new CadCamEditorModel( _sidexisMediaFrameFactory, cadCamCaseModel, processingToken );
                var cadCamEditorViewModel = new CadCamEditorViewModel( cadCamEditorModel,
                                                                         _mediaFrameViewModelFactory,
                                                                         cadCamCaseModel, IsEditorInImportMode);
                var cadCamEditorView      = new CadCamEditorView( cadCamEditorViewModel );

                //Create view for Layout
                var layoutableView = new LayoutableView( cadCamEditorView, VelnoLin.Tools.Context.ContextCategory.Editor, _helpManager, null );
                layoutableView.RegisterContextHelp( Sidexis.Business.Common.Contracts.Help.Help.HelpFilename, Resources.MeshListHelpImport, "", Sidexis.Business.Common.Contracts.Help.Help.OnlineHelpUrl );

                // Save current for steps Preview & Editor
                var currentWorkspace = _layoutManager.CurrentWorkspace;
                // Only the first registered Skia-category view is saved and hidden; this is null
                // when none is registered, and the later steps skip it in that case.
                var bottomDockView  = _layoutManager.GetRegisteredViewsByCategory( VelnoLin.Tools.Context.ContextCategory.Skia ).FirstOrDefault();

               // The closure captures the editor view, the bottom dock view and the workspace
               // saved here. It can therefore undo exactly this swap: remove the editor view, put
               // back the dock view and workspace, and re-enable the workflow.
               CleanUpModuleAction = data =>
                                     {
                                         if( _layoutManager != null )
                                         {
                                             _layoutManager.TryUnregisterView( layoutableView );
                                             if( bottomDockView != null )
                                             {
                                                 _layoutManager.RegisterView( bottomDockView );
                                             }
                                             if( currentWorkspace != null )
                                             {
                                                 _layoutManager.TryRegisterView( currentWorkspace );
                                             }

                                             // The workflow is re-enabled whenever it is disabled
                                             // at cleanup, even if it was already disabled before
                                             // Execute started.
                                             if( _workflowManager != null && !_workflowManager.IsWorkflowEnabled )
                                             {
                                                 _workflowManager.EnableWorkflow();
                                             }
                                         }
                                     };

                try
                {
                    // The workflow stays disabled for as long as the editor view is registered.
                    if( _workflowManager.IsWorkflowEnabled )
                    {
                        _workflowManager.DisableWorkflow();
                    }

                    _layoutManager.TryUnregisterView( currentWorkspace );
                    if( bottomDockView != null )
                    {
                        _layoutManager.UnregisterView( bottomDockView );
                    }
                    // The editor view is registered only after the workspace and dock view are
                    // removed, so it replaces them rather than sitting beside them.
                    _layoutManager.TryRegisterView( layoutableView );
                }
                catch 
                {
                    // A failure part-way through the swap restores the saved layout at once and
                    // then rethrows to the outer catch. The cleanup action stays assigned
                    // afterwards.
                    CleanUpModuleAction.Invoke( null );
                    throw;
                }
            }
            catch( Exception exception )
            {
                // The outer catch does not rethrow: any failure from construction or the layout
                // swap is logged and shown as a confirm message, and none of the token's callbacks
                // is invoked.
                _logger.ErrorFormat( "While executing the capability of type {0} an error occurred: {1}", GetType().FullName, exception );
                _confirmMessageController.Show( new ConfirmMessage( "CadCamEditor: Error in Execute", null, false ) );
            }
        }

        /// <inheritdoc />
        public bool CanEditorHandleInputMediaFrame( IMediaFrameModel mediaFrame )
        {
            // Only volume 3D frames are eligible; for a null or any other frame type the cast
            // yields null and the method returns false.
            var mediaFrameVol3D = mediaFrame as IMediaFrameVol3DModel;
            if (mediaFrameVol3D != null)
            {
                return CanExecute(mediaFrameVol3D.CadCamCaseModel);
            }
            
            return false;
        }

        /// <inheritdoc />
        public void TryStartUpEditorOnDefaultBehavior( IMediaFrameModel mediaFrame )
        {
            var mediaFrameVol3D  = mediaFrame as IMediaFrameVol3DModel;
            if(mediaFrameVol3D != null)
            {
                var cadCamCaseModel = mediaFrameVol3D.CadCamCaseModel;
                // With the default token, success writes the editor result back into this same
                // frame, via DefaultOnCadCamEditorSuccess.
                var processingToken = new ProcessingToken< ICadCamEditorResult > { OnSuccess = result => DefaultOnCadCamEditorSuccess( mediaFrameVol3D, result ) };

                // Cancelling the default session does nothing beyond the layout cleanup that the
                // wrapper adds.
                processingToken.OnCancellation = EmptyAction;

                // Errors in the default session are only logged as warnings; the user sees no
                // message.
                processingToken.OnError = DefaultLoggingOnErrors;

                // If the case is write-locked by others, Execute returns silently and the editor
                // does not start.
                Execute( cadCamCaseModel, processingToken );
            }
        }

        #endregion
        #region Methods

        /// <summary>
        /// Asks the locker for locks held by others on this single Guid and returns the first one
        /// at Write or ReadWrite level. It returns null when there is no such lock or when the
        /// object is null.
        /// </summary>
        private static ILockInfo TryGetWriteLockHeldByOthers( [NotNull] ILocker locker, [CanBeNull] IIdentifyable identifiableObject )
        {
            if( identifiableObject != null )
            {
                return locker.GetHeldLocks( new List< Guid > { identifiableObject.Guid }, LockOwnerScope.Others ).FirstOrDefault( lockInfo =>
                                                                                                                                   {
                                                                                                                                       return lockInfo.Level == LockLevel.Write || lockInfo.Level == LockLevel.ReadWrite;
                                                                                                                                   } );
            }

            return null;
        }

        /// <summary>
        /// Runs the cleanup at most once per session: it is cleared afterwards, so a repeated call
        /// only logs an error instead of restoring the layout twice.
        /// </summary>
        private void StopEditorAndGoBackToSidexis()
        {
            if (CleanUpModuleAction != null)
            {
                CleanUpModuleAction.Invoke(null);
            }
            else
            {
                _logger.Error("CleanUpModuleAction: is null -> Editor can't be stopped!");
            }
            CleanUpModuleAction = null;
        }

        /// <summary>
        /// The caller's cancellation callback runs before the layout is restored, so it still sees
        /// the editor layout active.
        /// </summary>
        private void OnCancellationWithCleanup()
        {
            if( _originalOnCancel != null )
            {
                _originalOnCancel();
            }
            else
            {
                _logger.Error( "OnCancellation: Input cancellation callback is null!" );
            }

            _originalOnCancel = null;

            StopEditorAndGoBackToSidexis();
        }

        /// <summary>
        /// Same order as the cancellation path: the caller's success callback, which for the
        /// default path writes the results back, runs before the editor view is removed.
        /// </summary>
        private void OnSuccessWithCleanup( ICadCamEditorResult cadCamEditorResult )
        {
            if( _originalOnSuccess != null )
            {
                _originalOnSuccess( cadCamEditorResult );
            }
            else
            {
                _logger.Error( "OnSuccess: Input success callback is null!" );
            }

            _originalOnSuccess = null;

            StopEditorAndGoBackToSidexis();
        }

        /// <summary>
        /// Same order again: the caller's error callback runs, then the editor is shut down and the
        /// previous layout is restored.
        /// </summary>
        private void OnErrorWithCleanup( Exception exception )
        {
            if( _originalOnErrors != null )
            {
                _originalOnErrors( exception );
            }
            else
            {
                _logger.Error( "OnError: error callback is null!" );
            }

            _originalOnErrors = null;

            StopEditorAndGoBackToSidexis();
        }

        /// <summary>
        /// Used as the default cancellation callback so the wrapper finds a non-null callback and
        /// logs no error.
        /// </summary>
        private void EmptyAction()
        {
        }

        private void DefaultLoggingOnErrors( Exception exception )
        {
            _logger.Warn( exception );
        }

        /// <summary>
        /// Locks the case and all its meshes, then applies the edited mesh settings, normal
        /// flipping and transformation to the frame. Lock failures and other errors are reported to
        /// the user and not rethrown.
        /// </summary>
        private void DefaultOnCadCamEditorSuccess( IMediaFrameVol3DModel mediaFrame, ICadCamEditorResult cadCamEditorResult )
        {
            try
            {
                // Collects the case Guid and every mesh Guid without duplicates; for example, case
                // G1 with meshes G2, G2 and G3 yields G1, G2, G3.
                var distinctIds = new List< Guid > { mediaFrame.CadCamCaseModel.Guid }.Concat( mediaFrame.CadCamMeshList.Select( meshModel => meshModel.MeshModel.Guid ) ).Distinct();
                // Guid.Empty is skipped, so an unsaved case or mesh gets no lock request; each
                // remaining Guid gets an exclusive write request tagged with the patient's Guid.
                var lockRequests = from guid in distinctIds
                                   where guid != Guid.Empty
                                   select new LockRequest( guid,
                                                           LockLevel.Write,
                                                           LockType.Exclusive,
                                                           mediaFrame.MediaRoot.RootNode.Patient.Guid );
                // All requests are acquired in a single call, and disposing the container at the
                // end of the using block releases them. A failure to acquire surfaces as an
                // exception that is caught below.
                using( ILockContainer lockContainer = _locker.Acquire( lockRequests ) )
                {
                    // For each setting the inner loop updates the first mesh whose Guid equals the
                    // setting's Id, then breaks. A setting with no matching mesh is ignored; for
                    // example, settings {A, X} against meshes {A, B} change only A.
                    for( int calibrationInfoCounter = 0; calibrationInfoCounter < cadCamEditorResult.MeshSettings.Count; calibrationInfoCounter++ )
                    {
                        ICadCamMeshSetting cadCamMeshSetting = cadCamEditorResult.MeshSettings[ calibrationInfoCounter ];
                        for( int i = 0; i < mediaFrame.CadCamMeshList.Count; i++ )
                        {
                            IMeshAnnotationModel meshAnnotationModel = mediaFrame.CadCamMeshList[ i ];
                            Guid meshModelGuid = meshAnnotationModel.MeshModel.Guid;

                            // Update & refresh saved Meshes
                            if( meshModelGuid.Equals( cadCamMeshSetting.Id ) ) 
                            {
                                meshAnnotationModel.ModelType = cadCamMeshSetting.CadCamModelType;
                                meshAnnotationModel.Name = cadCamMeshSetting.Name;

                                // The mesh model is refreshed after its annotation's type and name
                                // are set; FlipNormal comes from the single result-wide flag, so
                                // every matched mesh gets the same value.
                                meshAnnotationModel.MeshModel.Update( );

                                meshAnnotationModel.FlipNormal = cadCamEditorResult.FlipNormals;
                                break;
                            }
                        }
                    }

                    // Update & refresh the restored Meshes in Case and Frame
                    mediaFrame.CadCamCaseModel.MeshNormalsFlipped = cadCamEditorResult.FlipNormals;
                    ((ITransformationCapability)mediaFrame.CadCamCaseModel).SetTransform(cadCamEditorResult.MeshTransformation);
                    // The case is refreshed after the flip flag and the transform are set, and its
                    // preview image is rebuilt after that refresh.
                    mediaFrame.CadCamCaseModel.Update( );

                    mediaFrame.CadCamCaseModel.CreateOrRefreshPreviewImage( );
                    // The frame's meshes case receives the same transformation that was set on the
                    // case model, which keeps the two in step.
                    mediaFrame.CadCamMeshesCase.MeshesTransformation = cadCamEditorResult.MeshTransformation;
                }
            }
            catch( LockException lockException )
            {
                // A direct lock failure shows an info-titled message built from the validation
                // state and the blocking locks.
                TraceExecutionException( VelnoLin.Resources.Properties.BasicResources.InfoMessageTitle, LockerDefinitions.CreateLockFailedMessage( lockException.LockerValidationState, lockException.BlockingLockInfos ), lockException );
            }
            catch( Exception exception )
            {
                // A lock failure wrapped one level deep as an inner exception gets the same
                // message; deeper nesting falls through to the generic warning.
                var lockException = exception.InnerException as LockException;
                if( lockException != null )
                {
                    TraceExecutionException( VelnoLin.Resources.Properties.BasicResources.InfoMessageTitle, LockerDefinitions.CreateLockFailedMessage( lockException.LockerValidationState, lockException.BlockingLockInfos ), exception );
                }
                else
                {
                    TraceExecutionException( exception );
                }
            }
        }

        /// <summary>
        /// CallerMemberName fills in the calling method's name, for example
        /// DefaultOnCadCamEditorSuccess, for the log entry, and the user then sees an error dialog.
        /// </summary>
        private void TraceExecutionException( string caption, string message, Exception exception, [CallerMemberName] string commandMethodName = null )
        {
            _logger.Warn( "An exception occurred upon execution of the method " + commandMethodName + ".", exception );
            _dialogService.ShowUserMessage( caption, message, OptionsIcon.Error );
        }

        private void TraceExecutionException( Exception exception, [CallerMemberName] string commandMethodName = null )
        {
            // The caller name is passed on explicitly, so the log shows the original caller rather
            // than this overload; the message embeds the exception's Message text.
            TraceExecutionException( BasicResources.WarningMessageTitle, string.Format( BasicResources.WarningMessageOnError, exception.Message ), exception, commandMethodName );
        }

        #endregion
    }
}
