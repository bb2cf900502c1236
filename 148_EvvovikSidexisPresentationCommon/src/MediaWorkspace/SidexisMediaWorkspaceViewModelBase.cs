/*
 * Builds the shared view-model layer for a media workspace. It wires workspace-level commands
 * (zoom, pan, scroll) and measurement removal to the current media frame of the model. The
 * constructor registers callbacks with the frame view-model factory, and each callback adds one
 * context-menu item to each frame view model the factory creates. Retake, print, clipboard,
 * brightness/contrast, panorama-curve, transfer-function and STL-editor actions each pair an
 * execute method with a can-execute check. All dependencies come from one injected argument
 * bundle. Lock checks and exception handlers turn failures into log warnings plus a confirmation
 * message instead of letting them escape.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Business.MediaManagement.Interaction.Extensions;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Common.Contracts.Commands;
using VelnoLin.Presentation.Common.Contracts.ContextMenu;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Resources.Properties;
using VelnoLin.Tools;
using VelnoLin.Tools.Callbacks;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Progress;
using VelnoLin.Tools.Order;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.PatientManagement;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using Evvovik.Sidexis.Business.Common.Tools;
using Evvovik.Sidexis.Common.Resources.Properties;

namespace Evvovik.Sidexis.Presentation.Common.MediaWorkspace
{
    /// <summary>
    /// Represents a base view-model for supporting media views inside a media workspace.
    /// </summary>
    public abstract class SidexisMediaWorkspaceViewModelBase<TModel> : ViewModelBase<TModel>
        where TModel : class, ISidexisMediaWorkspaceModel
    {
        #region Fields

        /// <summary>
        /// Injected dependency bundle; the protected properties below and most private helpers read
        /// their services from it, so it must be set before any callback or command runs.
        /// </summary>
        private readonly SidexisMediaWorkspaceViewModelBaseDIArgs _args;
        /// <summary>
        /// Created once in the constructor and exposed through a read-only property, so bindings
        /// always see the same command instance.
        /// </summary>
        private readonly IOwsUICommand<double> _currentFrameZoomCommand;
        private readonly IOwsUICommand<Vector> _currentFramePanCommand;
        /// <summary>
        /// Enabled only while the current frame is a volume slice projection; for other frame types
        /// the scroll command stays disabled.
        /// </summary>
        private readonly IOwsUICommand<double> _currentFrameScrollCommand;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SidexisMediaWorkspaceViewModelBase{TModel}"/> class.
        /// </summary>
        protected SidexisMediaWorkspaceViewModelBase(SidexisMediaWorkspaceViewModelBaseDIArgs args)
        {
            // Assigned first because the factory registrations on the next lines read
            // MediaFrameViewModelFactory, which is resolved through _args.
            _args = args;

            // Each registration makes the factory call the method for every frame view model it
            // creates afterwards; the generic argument limits the last three to volume-projection
            // frames.
            MediaFrameViewModelFactory.RegisterOnCreated(AddRetakeContextMenuItem);
            MediaFrameViewModelFactory.RegisterOnCreated(AddPrintContextMenuItem);
            MediaFrameViewModelFactory.RegisterOnCreated<IMediaFrameViewModel>(AddCopyToClipboardContextMenuItem);
            MediaFrameViewModelFactory.RegisterOnCreated(AddBrightnessContrastAdjustmentContextMenuItem);
            MediaFrameViewModelFactory.RegisterOnCreated(AddResetBrightnessContrastAdjustmentContextMenuItem);
            MediaFrameViewModelFactory.RegisterOnCreated<IMediaFrameViewModelVolProjection>(AddPanoramaCurveEditorContextMenuItem);
            MediaFrameViewModelFactory.RegisterOnCreated<IMediaFrameViewModelVolProjection>(AddTransferFunctionEditorContextMenuItem);
            MediaFrameViewModelFactory.RegisterOnCreated<IMediaFrameViewModelVolProjection>(AddStlEditorContextMenuItem);
            // Zoom is enabled whenever a current frame exists; ZoomCurrentMediaFrame logs an error
            // if it runs without one.
            _currentFrameZoomCommand = new OwsUICommand<double>(ZoomCurrentMediaFrame, CanZoomCurrentFrame);
            // The execute lambda casts Model to IPanableFrameHost, so a model used with this base
            // class must implement that interface or panning throws.
            _currentFramePanCommand = new OwsUICommand<Vector>(frameDelta => ((IPanableFrameHost) Model).PanCurrentMediaFrame(frameDelta), frameDelta => Model?.CurrentMediaFrame != null);
            // Same pattern as panning: Model must implement IScrollableFrameHost for the delta to
            // reach the current frame.
            _currentFrameScrollCommand =
                new OwsUICommand<double>(
                    delta => ((IScrollableFrameHost) Model).ScrollCurrentMediaFrame(delta),
                    _ => Model?.CurrentMediaFrame is IMediaFrameVolSliceProjection);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Null while no model is set; ModelChanged raises change notifications for this and
        /// InteractionCursor when the model's Interaction changes.
        /// </summary>
        public IInteraction Interaction => Model?.Interaction;

        /// <summary>
        /// Derived from Interaction, so it must be re-queried whenever Interaction changes; the
        /// listener attached in ModelChanged raises both notifications together.
        /// </summary>
        public virtual System.Windows.Input.Cursor InteractionCursor => Interaction.ToCursor();

        public IOwsUICommand<double> CurrentFrameZoomCommand => _currentFrameZoomCommand;

        public IOwsUICommand<Vector> CurrentFramePanCommand => _currentFramePanCommand;

        public IOwsUICommand<double> CurrentFrameScrollCommand => _currentFrameScrollCommand;

        protected ILogger Logger => _args.Logger;

        protected ILocker Locker => _args.Locker;

        protected IConfirmMessageController ConfirmMessageController => _args.ConfirmMessageController;

        protected IMediaFrameViewModelFactory MediaFrameViewModelFactory => _args.ViewModelFactory;

        protected IPrintWorkflow PrintWorkflow => _args.PrintWorkflow;

        #endregion

        #region Methods

        /// <summary>
        /// Print is allowed as soon as the frame's model has a media root; no lock or media-type
        /// check is made here.
        /// </summary>
        private static bool CanPrint(IMediaFrameViewModel frame)
        {
            IMediaBaseModel model = frame?.Model.MediaRoot;
            return model != null;
        }

        /// <summary>
        /// Checks if it is allowed to execute the remove measurement command.
        /// </summary>
        protected bool CanExecuteRemoveMeasurement(OwsSourceContextUICommandArg<SidexisMediaWorkspaceViewModelBase<TModel>> arguments)
        {
            // The comparison with true turns a null model or null current frame into false, so the
            // command is disabled rather than throwing.
            return Model?.CurrentMediaFrame?.Annotations.OfType<IWidgetAnnotationModel>().Any(item => item.IsSelected) == true;
        }

        /// <summary>
        /// Adds a "move media" item to one frame's menu; both lambdas cast their parameter to
        /// IMediaFrameViewModel and hand its media root to the workflow, which decides availability
        /// and does the move.
        /// </summary>
        protected void CreateMoveMediaContextMenu(IMoveMediaWorkflow workflow, IMediaFrameViewModel frame)
        {
            frame.ContextMenuConfig.Children.Add(
                new ContextMenuItem(
                    null,
                    async parameter => await workflow.MoveMediaAsync(((IMediaFrameViewModel) parameter).Model.MediaRoot).ConfigureAwait(false),
                    parameter => workflow.CanMoveMedia(((IMediaFrameViewModel) parameter).Model.MediaRoot),
                    frame)
                {
                    // ConfigureAwait(false) above means the code after the move does not resume on
                    // the captured context.
                    Text = Resources.MoveMediaContextMenu,
                    Tooltip = Resources.MoveMediaContextMenuTooltip,
                    DisabledStateTooltip = Resources.MoveMediaDisabledContextMenuTooltip,
                    IconResourceKey = "pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconMoveMedia.png",
                    IconBrushResourceKey = "UIControls_IconMoveMedia"
                });
        }

        protected void ExecuteRemoveMeasurement(OwsSourceContextUICommandArg<SidexisMediaWorkspaceViewModelBase<TModel>> arguments)
        {
            // Any running interaction is cancelled before the removal, so an in-progress edit does
            // not keep working on an annotation that disappears.
            Model?.Interaction.Cancel();
            // Only the first selected widget annotation is removed, even if several are selected;
            // with none selected nothing happens.
            IWidgetAnnotationModel item = Model?.CurrentMediaFrame.Annotations.OfType<IWidgetAnnotationModel>().FirstOrDefault(item_ => item_.IsSelected);
            if (item != null)
            {
                Model?.CurrentMediaFrame.RemoveAnnotation(item);
            }
        }

        /// <summary>
        /// Hook for subclasses: in this class it always reports no FMX mode, so it never blocks a
        /// standard retake.
        /// </summary>
        protected virtual bool IsFrameInFmxMode(IMediaFrameViewModel frameViewModel, IOrderModel viewsetScanOrder)
        {
            return false;
        }

        /// <summary>
        /// Hook for subclasses: in this class it always returns false, so CanRetakeFmx is false and
        /// retakes go through the standard path only.
        /// </summary>
        protected virtual bool CanFramePerformFmxRetake(IMediaFrameViewModel frameViewModel, IOrderModel viewsetScanOrder)
        {
            return false;
        }

        protected override void ModelChanged(TModel oldModel, TModel newModel)
        {
            base.ModelChanged(oldModel, newModel);

            if (oldModel != null)
            {
                // The old model is detached first so it can no longer raise Interaction
                // notifications on this view model after being replaced.
                _args.NpcListener.Detach(oldModel);
            }

            if (newModel != null)
            {
                // Watches only the Interaction property of the new model and re-raises it plus
                // InteractionCursor, keeping the bound cursor in step with the active interaction.
                _args.NpcListener.Attach(newModel, model => model.Interaction, () =>
                {
                    RaisePropertyChanged(nameof(Interaction));
                    RaisePropertyChanged(nameof(InteractionCursor));
                });
            }
        }

        /// <summary>
        /// Returns the parent order of the order found in the frame's image tree, or null when the
        /// media root is not a raster image, no order is found, or that order has no parent.
        /// </summary>
        protected IOrderModel TryGetOrderModelByFrame(IMediaFrameViewModel mediaFrameViewModel)
        {
            IRasterImageModel imageModel = mediaFrameViewModel.Model.MediaRoot as IRasterImageModel;
            // The first lookup only checks that a parent id exists; the order is looked up again
            // below and its Parent re-read before it is used.
            Guid? possibleParentOrderId = imageModel?.TryGetOrderFromTree()?.Parent;
            if (possibleParentOrderId == null)
            {
                return null;
            }

            IOrderModel curOrder = imageModel.TryGetOrderFromTree();
            possibleParentOrderId = curOrder?.Parent;
            if (possibleParentOrderId == null)
            {
                return null;
            }

            // Resolves the parent id through the order manager, so the result is the parent order
            // model, not the order attached to the image.
            return _args.OrderManager.GetOrderModel(possibleParentOrderId.Value);
        }

        private static bool CanResetBrightnessAndContrastAdjustment(IMediaFrameViewModel frame)
        {
            // Enabled when either value differs from its range default beyond the AlmostEqual
            // tolerance; if both already match their defaults, reset is disabled.
            return !frame.Brightness.AlmostEqual(frame.BrightnessRange.DefaultValue) || !frame.Contrast.AlmostEqual(frame.ContrastRange.DefaultValue);
        }

        private static bool CanRetakeStandard(IMediaFrameViewModel frame)
        {
            // Media of these classifications can never be retaken in the standard way, whatever
            // their logical name.
            switch (frame.Model.MediaRoot.MediaDescriptor.Classification)
            {
                case MediaClassification.RadiographyXA:
                case MediaClassification.Radiography:
                case MediaClassification.AuxRawCurve:
                case MediaClassification.VolumeLopoShot:
                case MediaClassification.CalDataFoil:
                    {
                        return false;
                    }
            }

            // Other media qualify unless the logical name contains "Projection" (case-sensitive
            // substring), e.g. a name containing "PanoramaProjection" is rejected, one without
            // that text is accepted.
            return !frame.Model.MediaRoot.MediaDescriptor.LogicalName.Contains("Projection");
        }

        private static bool CanCopyToClipboard(IMediaFrameViewModel frame)
        {
            // Copying needs only a frame model; the content itself is not checked here.
            IMediaFrameModel mediaFrameModel = frame?.Model;
            return mediaFrameModel != null;
        }

        private static void ResetBrightnessAndContrastAdjustment(IMediaFrameViewModel frame)
        {
            frame.Brightness = frame.BrightnessRange.DefaultValue;
            frame.Contrast = frame.ContrastRange.DefaultValue;
        }

        /// <summary>
        /// Asks the locker for locks that other owners hold on the object's Guid and returns the
        /// first Write or InUseByWriter lock; read-level locks are ignored, and a null object gives
        /// null.
        /// </summary>
        private static ILockInfo TryGetWriteLockHeldByOthers(ILocker locker, IIdentifyable identifiableObject)
        {
            if (identifiableObject != null)
            {
                var lockInfo = locker.GetHeldLocks(
                    new List<Guid>
                    {
                        identifiableObject.Guid,
                    },
                    LockOwnerScope.Others);

                return lockInfo.FirstOrDefault(lockInfo_ => lockInfo_.Level == LockLevel.Write || lockInfo_.Level == LockLevel.InUseByWriter);
            }

            return null;
        }

        private void CopyToClipboard(IMediaFrameViewModel frame)
        {
            IMediaFrameModel frameModel = frame.Model;

            // The frame model is copied first and the clone is rendered, at the original frame's
            // ContentSize, and placed on the clipboard.
            IMediaFrameModel frameClone = _args.MediaFrameFactory.Copy(frameModel);

            ClipboardHelper.CopyToClipboard(_args.RenderService.Render(frameClone, frameModel.ContentSize));
        }

        /// <summary>
        /// Cancellation callback for the panorama editor token: cancelling needs no follow-up.
        /// </summary>
        private void EmptyAction()
        {
        }

        /// <summary>
        /// Error callback for the panorama editor token: editor errors are only logged as warnings,
        /// with no message shown to the user.
        /// </summary>
        private void DefaultLoggingOnErrors(Exception e)
        {
            Logger.Warn(e);
        }

        /// <summary>
        /// Panorama editing needs a volume model, no write-level lock held by another owner, and a
        /// registered capability that accepts the volume; missing any of these gives false.
        /// </summary>
        private bool CanOpenPanoramaCurveEditor(IMediaFrameViewModelVolProjection frame)
        {
            var volume = frame?.Model;
            if (volume == null)
            {
                return false;
            }

            if (TryGetWriteLockHeldByOthers(Locker, frame.Model) != null)
            {
                return false;
            }

            var capability = _args.PanoramaRegionEditorCapability;
            if (capability != null)
            {
                return capability.CanExecute(frame.Model.Volume);
            }

            return false;
        }

        /// <summary>
        /// An FMX retake is checked first; only if it is not possible does a standard retake count,
        /// and then only when the frame is not in FMX mode. Any exception while checking is logged
        /// and treated as "cannot retake", so the menu item is disabled instead of failing.
        /// </summary>
        private bool CanRetake(IMediaFrameViewModel frame)
        {
            bool returnValue;

            try
            {
                // This return inside try skips the shared assignment and returns directly.
                if (frame == null)
                {
                    return false;
                }

                var medium = frame.Model?.MediaRoot;
                if (medium != null)
                {
                    returnValue = CanRetakeFmx(frame);

                    if (!returnValue && CanRetakeStandard(frame))
                    {
                        // Example with this class's defaults: a Radiography frame gives false at
                        // both checks; a frame whose classification is not excluded and whose name
                        // lacks "Projection" gives true, because IsFrameInFmxMode returns false.
                        returnValue = !IsFrameInFmxMode(frame, TryGetOrderModelByFrame(frame));
                    }
                }
                else
                {
                    returnValue = false;
                }
            }
            catch (Exception e)
            {
                Logger.Warn("An exception occurred upon execution of the method CanRetake.", e);
                returnValue = false;
            }

            return returnValue;
        }

        /// <summary>
        /// Passes the frame's parent order to the subclass hook, so an FMX retake decision can
        /// depend on the scan order the image belongs to.
        /// </summary>
        private bool CanRetakeFmx(IMediaFrameViewModel mediaFrameViewModel)
        {
            return CanFramePerformFmxRetake(mediaFrameViewModel, TryGetOrderModelByFrame(mediaFrameViewModel));
        }

        private bool CanShowTransferFunctionEditor()
        {
            // Acts on the whole workspace model, cast to IMediaWorkspaceModel, not on any single
            // frame; a missing capability yields null and thus false.
            return this._args.TransferFunctionEditorModuleCapability?.CanEditorHandleInputWorkspace((VelnoLin.Business.MediaManagement.Contracts.MediaSession.IMediaWorkspaceModel)Model) == true;
        }

        /// <summary>
        /// The delta is not considered; only the presence of a current frame matters.
        /// </summary>
        private bool CanZoomCurrentFrame(double deltaZoom)
        {
            return Model?.CurrentMediaFrame != null;
        }

        /// <summary>
        /// Starts the panorama-region editor on the frame's volume; completion is reported through
        /// the token, and success triggers saving in OnPanoramaEditorSuccess.
        /// </summary>
        private void OpenPanoramaCurveEditor(IMediaFrameVolProjection frame)
        {
            _args.PanoramaRegionEditorCapability.Execute(
                frame.Volume,
                new ProcessingToken<IVolumeModel>
                {
                   OnSuccess = OnPanoramaEditorSuccess,
                   OnCancellation = EmptyAction,
                   OnError = DefaultLoggingOnErrors,
                });
        }

        /// <summary>
        /// Returns false and shows the user a lock-failure message when the medium is write-locked;
        /// callers skip the update in that case.
        /// </summary>
        private bool CanMediumBeSavelyUpdatedWithErrorMessage(IMediaBaseModel mediaBaseModel)
        {
            // The lock info returned here supplies the instance, owner and level for the
            // blocking-lock entry shown to the user.
            var (isWriteLocked, lockInfo) = Locker.IsMediumWriteLocked(mediaBaseModel.Guid);
            if (isWriteLocked)
            {
                var blockingLockInfos = new List<BlockingLockInfo>
                {
                    new BlockingLockInfo(lockInfo.InstanceId, lockInfo.Owner, lockInfo.Level),
                };

                TraceExecutionException(
                    BasicResources.InfoMessageTitle,
                    LockerDefinitions.CreateLockFailedMessage(LockerValidationState.MediumWriteLocked, mediaBaseModel?.Guid ?? Guid.Empty, blockingLockInfos),
                    new LockException("Volume can not be saved, since it is write locked on another station!"));
                return false;
            }

            return true;
        }

        private void OnPanoramaEditorSuccess(IVolumeModel volume)
        {
            try
            {
                // Update runs before the preview refresh so the preview is built from the saved
                // volume; nothing is saved if the lock check fails.
                if (CanMediumBeSavelyUpdatedWithErrorMessage(volume))
                {
                    volume.Update();
                    volume.CreateOrRefreshPreviewImage();
                }
            }
            catch (LockException lockException)
            {
                // A LockException thrown directly is reported with the lock state and blocking
                // locks it carries.
                TraceExecutionException(BasicResources.InfoMessageTitle,
                    LockerDefinitions.CreateLockFailedMessage(lockException.LockerValidationState, volume?.Guid ?? Guid.Empty, lockException.BlockingLockInfos), lockException);
            }
            catch (Exception e)
            {
                // Other exceptions are checked for a wrapped LockException; if one is found its
                // lock details are shown, while the outer exception is logged.
                LockException lockException = e.InnerException as LockException;
                if (lockException != null)
                {
                    TraceExecutionException(BasicResources.InfoMessageTitle,
                        LockerDefinitions.CreateLockFailedMessage(lockException.LockerValidationState, volume?.Guid ?? Guid.Empty, lockException.BlockingLockInfos), e);
                }
                else
                {
                    // Any other failure shows a generic warning that includes the exception
                    // message.
                    TraceExecutionException(e);
                }
            }
        }

        /// <summary>
        /// Hands the frame's model to the print workflow, which does the actual printing.
        /// </summary>
        private void Print(IMediaFrameViewModel frame)
        {
            PrintWorkflow.Start(frame.Model);
        }

        /// <summary>
        /// Uses the same decision order as CanRetake: FMX first, then standard. If neither applies,
        /// nothing happens.
        /// </summary>
        private void Retake(IMediaFrameViewModel frame)
        {
            try
            {
                if (CanRetakeFmx(frame))
                {
                    RetakeFmx(frame);
                }
                else if (CanRetakeStandard(frame) && !IsFrameInFmxMode(frame, TryGetOrderModelByFrame(frame)))
                {
                    RetakeStandard(frame);
                }
            }
            catch (LockException e)
            {
                // Lock failures get a dedicated message listing the blocking locks; all other
                // exceptions, including those thrown by RetakeFmx, show a generic retake-failed
                // message.
                Logger.Warn("An exception occurred upon execution of the method Retake: Medium might be opened on other stations", e);
                ConfirmMessageController.Show(new ConfirmMessage(LockerDefinitions.CreateLockFailedMessage(e.LockerValidationState, e.BlockingLockInfos), BasicResources.InfoMessageTitle));
            }
            catch (Exception e)
            {
                var confirmationMessage = new ConfirmMessage(Resources.Viewset_Message_Retake_Failed);
                Logger.Warn("Retake failed", e);
                ConfirmMessageController.Show(confirmationMessage);
            }
        }

        /// <summary>
        /// Resolves frame → parent order → scan medium → viewset metadata → viewbox holding this
        /// image, then resumes the viewset at that viewbox's position; every missing link throws,
        /// and Retake catches it.
        /// </summary>
        private void RetakeFmx(IMediaFrameViewModel frame)
        {
            IOrderModel scan = TryGetOrderModelByFrame(frame);
            // The parent order must expose a key, because the scan medium is looked up by that key
            // and not by the order object itself.
            if (!(scan is IAccessOrderModelKey accessOrderModelKey))
            {
                throw new Exception("No accessible order model found!");
            }

            var scanId = accessOrderModelKey.Key;
            IScanModel viewsetScan = _args.MediaManager.TryGetMediaByOrderId(scanId);
            if (viewsetScan == null)
            {
                throw new Exception("No viewset scan found!");
            }

            ViewsetDto viewset = _args.ViewsetRepository.LoadMetadata(viewsetScan);
            if (viewset == null)
            {
                throw new Exception("No matching viewbox found!");
            }

            // SingleOrDefault throws if more than one viewbox refers to this image; no match gives
            // null and leads to the exception below.
            ViewBoxDto viewbox = viewset.ViewBoxes.SingleOrDefault(viewBox => viewBox.AssociatedImageGuid == frame.Model.MediaRoot.Guid);
            if (viewbox != null)
            {
                _args.OrderProcessor.ResumeViewsetSafe(viewsetScan, viewbox.OrderPosition, true);
            }
            else
            {
                throw new Exception("No matching viewbox found!");
            }
        }

        /// <summary>
        /// Creates a new queued order for the registered patient that reuses the frame's media
        /// descriptor, so the new acquisition has the same kind of media.
        /// </summary>
        private void RetakeStandard(IMediaFrameViewModel frame)
        {
            IOrderModel orderModel = _args.OrderManager.CreateOrderModel(
                _args.PatientRegistrationManager.RegisteredPatient,
                frame.Model.MediaRoot.MediaDescriptor,
                OrderExecutionMode.Queue);
            // The order is saved before processing starts, so the processor works on a stored
            // order.
            _args.OrderManager.SaveOrder(orderModel);
            _args.OrderProcessor.ProcessOrderSafe(orderModel, true);
        }

        private void ShowTransferFunctionEditor()
        {
            // Like the can-check, this starts the editor for the whole workspace model, not for
            // the frame whose menu was used.
            this._args.TransferFunctionEditorModuleCapability?.TryStartUpEditorOnDefaultBehavior((VelnoLin.Business.MediaManagement.Contracts.MediaSession.IMediaWorkspaceModel)Model);
        }

        private bool CanShowSTLEditor()
        {
            // Uses the workspace's current frame, not the frame whose menu was opened; a null
            // capability or null model gives false.
            return _args.CadCamEditorCapability?.CanEditorHandleInputMediaFrame(Model?.CurrentMediaFrame) == true;
        }

        private void ShowSTLEditor()
        {
            if (_args.CadCamEditorCapability != null)
            {
                // Import mode is switched off before startup so that the editor opened from this
                // menu starts in its non-import mode.
                _args.CadCamEditorCapability.IsEditorInImportMode = false;
            }
            _args.CadCamEditorCapability?.TryStartUpEditorOnDefaultBehavior(Model?.CurrentMediaFrame);
        }

        private void ZoomCurrentMediaFrame(double delta)
        {
            // Base of the exponential step: each unit of scrollCount scales by this value.
            const double zoomFactor = 0.975;

            TModel model = Model;
            IMediaFrameModel frame = model?.CurrentMediaFrame;

            if (frame != null)
            {
                var currentZoomFactor = frame.Zoom;
                // Both branches below work out to zoom·(1 − 0.975^scrollCount). With zoom 2.0 and
                // delta 1, scrollCount is 2 and the value is 2·(1 − 0.950625) = 0.09875; with
                // delta −1 it is about −0.1039.
                var scrollCount = 2 * delta;
                double newZoomFactor;
                if (scrollCount > 0)
                {
                    newZoomFactor = currentZoomFactor - currentZoomFactor * Math.Pow(1 / zoomFactor, -scrollCount);
                }
                else
                {
                    newZoomFactor = currentZoomFactor - currentZoomFactor * Math.Pow(zoomFactor, scrollCount);
                }

                ((IZoomableFrameHost)model)?.ZoomCurrentMediaFrame(newZoomFactor);
                
            }
            else
            {
                // Reached only if the command ran without a current frame despite
                // CanZoomCurrentFrame, so this is logged as an error instead of being ignored.
                _args.Logger.Error("Called while model or current media frame was null, caller did not check if zoom can be performed or one has multi-threading issues!");
            }
        }

        #region Exception handling

        /// <summary>
        /// CallerMemberName fills in the calling method's name, e.g. a call from
        /// OnPanoramaEditorSuccess logs "…the method OnPanoramaEditorSuccess."
        /// </summary>
        private void TraceExecutionException(string caption, string message, Exception exception, [CallerMemberName] string commandMethodName = null)
        {
            Logger.Warn(@"An exception occurred upon execution of the method " + commandMethodName + ".", exception);
            ConfirmMessageController.Show(new ConfirmMessage(message, caption));
        }

        private void TraceExecutionException(Exception exception, [CallerMemberName] string commandMethodName = null)
        {
            // The caller's name is passed on explicitly, so the log names the original method and
            // not this overload.
            TraceExecutionException(BasicResources.WarningMessageTitle, string.Format(BasicResources.WarningMessageOnError, exception.Message), exception, commandMethodName);
        }

        #endregion

        /// <summary>
        /// The same frame is given as the command parameter, and both lambdas cast that parameter
        /// back to reach the frame.
        /// </summary>
        private void AddRetakeContextMenuItem(IMediaFrameViewModel frame)
        {
            frame.ContextMenuConfig.Children.Add(
                new ContextMenuItem(
                    null,
                    param => Retake((IMediaFrameViewModel) param),
                    param => CanRetake((IMediaFrameViewModel) param),
                    frame)
                {
                    Text = Resources.Viewset_Tooltip_Button_Retake_Enabled,
                    Tooltip = Resources.Viewset_Tooltip_Button_Retake_Enabled,
                    DisabledStateTooltip = Resources.DisabledSwapImagesMultipleUsagesContextMenuTooltip,
                    IconResourceKey = "VelnoLin.Resources;component/Icons/IconRetake.png",
                    IconBrushResourceKey = "UIControls_IconRetake"
                });
        }

        /// <summary>
        /// The print item has no disabled-state tooltip; CanPrint only disables it when there is no
        /// media root.
        /// </summary>
        private void AddPrintContextMenuItem(IMediaFrameViewModel frame)
        {
            frame.ContextMenuConfig.Children.Add(
                new ContextMenuItem(
                    null,
                    param => Print((IMediaFrameViewModel) param),
                    param => CanPrint((IMediaFrameViewModel) param),
                    frame)
                {
                    Text = BasicResources.PrintFrameCommand,
                    Tooltip = BasicResources.PrintFrameCommandToolTip,
                    IconResourceKey = "VelnoLin.Resources;component/Icons/IconPrinter.png",
                    IconBrushResourceKey = "UIControls_IconPrinter"
                });
        }

        private void AddCopyToClipboardContextMenuItem(IMediaFrameViewModel frame)
        {
            frame.ContextMenuConfig.Children.Add(
                new ContextMenuItem(
                    null,
                    param => CopyToClipboard((IMediaFrameViewModel) param),
                    param => CanCopyToClipboard((IMediaFrameViewModel) param),
                    frame)
                {
                    Text = Resources.ContextMenu_CopyToClipboard,
                    Tooltip = Resources.ToolTip_CopyToClipboard,
                    IconResourceKey = "Evvovik.Sidexis.Common.Resources;component/Resources/IconCopy.png",
                    IconBrushResourceKey = "UIControls_IconCopy"
                });
        }

        /// <summary>
        /// The toggle and its checked state are kept on the workspace model, so the mode is shared
        /// by all frames. The item is enabled only if the workspace can toggle the mode and the
        /// clicked frame's model, as an interaction host, accepts a new adjustment interaction.
        /// </summary>
        private void AddBrightnessContrastAdjustmentContextMenuItem(IMediaFrameViewModel frame)
        {
            frame.ContextMenuConfig.Children.Add(
                new ContextMenuItem(
                    null,
                    param => ((IInteractionHost) Model).Toggle<BrightnessContrastAdjustmentInteraction>(),
                    param => ((IInteractionHost) Model).CanToggle<BrightnessContrastAdjustmentInteraction>()
                             && ((IInteractionHost) ((IMediaFrameViewModel) param).Model).CanHandleInteraction(new BrightnessContrastAdjustmentInteraction()),
                    frame,
                    param => ((IInteractionHost) Model).IsSetTo<BrightnessContrastAdjustmentInteraction>())
                {
                    Text = BasicResources.FrameAdjustModeCommand,
                    Tooltip = BasicResources.FrameAdjustModeCommandTooltip,
                    IconResourceKey = "VelnoLin.Resources;component/Icons/IconContrast.png",
                    IconBrushResourceKey = "UIControls_IconContrast_Brightness",
                    CheckedStateIconBrushResourceKey = "UIControls_IconContrast_Brightness_Checked",
                    CheckedStateIconResourceKey = "VelnoLin.Resources;component/Icons/IconContrast_Checked.png",
                });
        }

        /// <summary>
        /// Static because reset touches only the given frame: both values go back to their range
        /// defaults.
        /// </summary>
        private static void AddResetBrightnessContrastAdjustmentContextMenuItem(IMediaFrameViewModel frame)
        {
            frame.ContextMenuConfig.Children.Add(
                new ContextMenuItem(
                    null,
                    param => ResetBrightnessAndContrastAdjustment((IMediaFrameViewModel) param),
                    param => CanResetBrightnessAndContrastAdjustment((IMediaFrameViewModel) param),
                    frame)
                {
                    Text = BasicResources.FrameResetAdjustmentCommand,
                    Tooltip = BasicResources.FrameResetAdjustmentCommandTooltip,
                    IconResourceKey = "VelnoLin.Resources;component/Icons/IconContrast_Reset.png",
                    IconBrushResourceKey = "UIControls_IconContrast_Reset"
                });
        }

        /// <summary>
        /// Registered only for volume-projection frames; the action passes the frame's
        /// volume-projection model to the editor.
        /// </summary>
        private void AddPanoramaCurveEditorContextMenuItem(IMediaFrameViewModelVolProjection frame)
        {
            frame.ContextMenuConfig.Children.Add(
                new ContextMenuItem(
                    null,
                    param => OpenPanoramaCurveEditor(((IMediaFrameViewModelVolProjection) param).Model),
                    param => CanOpenPanoramaCurveEditor((IMediaFrameViewModelVolProjection) param),
                    frame)
                {
                    Text = Resources.ContextMenu_3DAdjust,
                    Tooltip = Resources.ContextMenu_3DAdjust,
                    IconResourceKey = "Evvovik.Sidexis.Common.Resources;component/Resources/IconPanoramaCurve.png",
                    IconBrushResourceKey = "UIControls_IconPanoramaCurve"
                });
        }

        /// <summary>
        /// The parameter is ignored; both the action and its check use the workspace model.
        /// </summary>
        private void AddTransferFunctionEditorContextMenuItem(IMediaFrameViewModelVolProjection frame)
        {
            frame.ContextMenuConfig.Children.Add(
                new ContextMenuItem(
                    null,
                    param => ShowTransferFunctionEditor(),
                    param => CanShowTransferFunctionEditor(),
                    frame)
                {
                    Text = Resources.ContextMenu_TransferFunctionEditor,
                    Tooltip = Resources.ToolTip_TransferFunctionEditor,
                    DisabledStateTooltip = Resources.ToolTip_TransferFunctionEditor_Disabled,
                    IconResourceKey = "Evvovik.Sidexis.Common.Resources;component/Resources/IconTransferCurve.png",
                    IconBrushResourceKey = "UIControls_IconTransferCurve"
                });
        }

        /// <summary>
        /// The parameter is ignored; the editor opens for the workspace's current frame, which can
        /// differ from the frame whose menu was used.
        /// </summary>
        private void AddStlEditorContextMenuItem(IMediaFrameViewModelVolProjection frame)
        {
            frame.ContextMenuConfig.Children.Add(
                new ContextMenuItem(
                    null,
                    param => ShowSTLEditor(),
                    param => CanShowSTLEditor(),
                    frame)
                {
                    Text = Resources.ContextMenu_CadCamEditor,
                    Tooltip = Resources.ToolTip_CadCamEditor,
                    DisabledStateTooltip = Resources.ToolTip_CadCamEditor_Disabled,
                    IconResourceKey = "Evvovik.Sidexis.Common.Resources;component/Resources/IconSTLEditor.png",
                    IconBrushResourceKey = "UIControls_IconSTLEditor"
                });
        }

        #endregion
    }
}
