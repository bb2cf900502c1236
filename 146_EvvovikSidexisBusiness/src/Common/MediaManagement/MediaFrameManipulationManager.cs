using VelnoLin.Business.MediaManagement.Contracts.Events.MediaFrameEvents;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Fundamentals.UI.Controls.OptionsControl;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Presentation.Printing.Contracts;
using VelnoLin.Resources.Properties;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaManagement;

namespace Evvovik.Sidexis.Business.Common.MediaManagement
{
    public sealed class MediaFrameManipulationManager : IMediaFrameManipulationManager
    {
        #region Fields

        private readonly ILocker _locker;

        private readonly ILogger _logger;

        private readonly IDialogService _dialogService;

        private readonly IMediaFrameManipulationDialogHelper _dialogHelper;

        private readonly IUIDispatcherContext _dispatcherContext;

        private readonly BitmapRenderingHelper _bitmapRenderingHelper;

        private readonly IOwsEventAggregator _eventAggregator;

        private readonly double singleClockwiseRotationStep = 90d;

        private readonly double singleCounterClockwiseRotationStep = -90d;

        private readonly string iconResourceKeyRotateClockwise = "VelnoLin.Resources;component/Icons/IconRotate_cw.png";

        private readonly string iconBrushResourceKeyRotateClockwise = "UIControls_IconRotate_cw";

        private readonly string iconResourceKeyRotateCounterClockwise = "VelnoLin.Resources;component/Icons/IconRotate_ccw.png";

        private readonly string iconBrushResourceKeyRotateCounterClockwise = "UIControls_IconRotate_ccw";

        private readonly string iconResourceKeyMirrorHorizontal = "VelnoLin.Resources;component/Icons/IconFlipHorizontal.png";

        private readonly string iconBrushResourceKeyMirrorHorizontal = "UIControls_IconFlipHorizontal";

        private readonly string iconResourceKeyMirrorVertical = "VelnoLin.Resources;component/Icons/IconFlipVertical.png";

        private readonly string iconBrushResourceKeyMirrorVertical = "UIControls_IconFlipVertical";

        #endregion

        #region Constructors

        public MediaFrameManipulationManager(ILocker locker,
                                             IDialogService dialogService,
                                             IMediaFrameManipulationDialogHelper dialogHelper,
                                             IUIDispatcherContext dispatcherContext,
                                             IFilterLocator filterLocator,
                                             ILoggerService loggerService,
                                             IOwsEventAggregator eventAggregator)
        {
            _locker = locker;
            _dialogService = dialogService;
            // The logger is named after the runtime type of this class.
            _logger = loggerService.GetLogger(GetType());
            _dialogHelper = dialogHelper;
            _dispatcherContext = dispatcherContext;
            // The rendering helper is created here rather than injected, so it always shares this
            // manager's filter locator and logger service.
            _bitmapRenderingHelper = new BitmapRenderingHelper(filterLocator, loggerService);
            _eventAggregator = eventAggregator;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the value of a single clockwise rotation step.
        /// </summary>
        public double SingleClockwiseRotationStep => singleClockwiseRotationStep;

        /// <summary>
        /// Gets the value of a single counter-clockwise rotation step.
        /// </summary>
        public double SingleCounterClockwiseRotationStep => singleCounterClockwiseRotationStep;

        /// <summary>
        /// Gets the icon resource key to display a clockwise rotation.
        /// </summary>
        public string IconResourceKeyRotateClockwise => iconResourceKeyRotateClockwise;

        /// <summary>
        /// Gets the icon brush resource key to display a clockwise rotation.
        /// </summary>
        public string IconBrushResourceKeyRotateClockwise => iconBrushResourceKeyRotateClockwise;

        /// <summary>
        /// Gets the icon resource key to display a counter-clockwise rotation.
        /// </summary>
        public string IconResourceKeyRotateCounterClockwise => iconResourceKeyRotateCounterClockwise;

        /// <summary>
        /// Gets the icon brush resource key to display a counter-clockwise rotation.
        /// </summary>
        public string IconBrushResourceKeyRotateCounterClockwise => iconBrushResourceKeyRotateCounterClockwise;

        /// <summary>
        /// Gets the icon resource key for a horizontal flip transformation.
        /// </summary>
        public string IconResourceKeyMirrorHorizontal => iconResourceKeyMirrorHorizontal;

        /// <summary>
        /// Gets the icon brush resource key for a horizontal flip transformation.
        /// </summary>
        public string IconBrushResourceKeyMirrorHorizontal => iconBrushResourceKeyMirrorHorizontal;

        /// <summary>
        /// Gets the icon resource key for a vertical flip transformation.
        /// </summary>
        public string IconResourceKeyMirrorVertical => iconResourceKeyMirrorVertical;

        /// <summary>
        /// Gets the icon brush resource key for a vertical flip transformation.
        /// </summary>
        public string IconBrushResourceKeyMirrorVertical => iconBrushResourceKeyMirrorVertical;

        #endregion

        #region Methods

        /// <summary>
        /// Determines whether the rotation based on the given specification can be executed on an
        /// <see cref="IMediaFrameModel"/> instance implementation or not.
        /// </summary>
        /// <param name="frame">The <see cref="IMediaFrameModel"/> as operation source object.</param>
        /// <param name="canExecute">The predicate to evaluate whether a rotation is executable under
        /// the given set of parameters or not.</param>
        /// <param name="degrees">The degrees defining the rotation.</param>
        /// <returns>True if the rotation can be executed, otherwise false.</returns>
        public bool CanRotateFrame(IMediaFrameModel frame,
                                   Func<double, bool> canExecute,
                                   double degrees)
        {
            // A null predicate makes rotation impossible, so callers must always pass one.
            if (canExecute == null || (frame == null))
            {
                return false;
            }

            // The null check here is always false at this point because the earlier return already
            // handled null, so the result is just the predicate's answer.
            return canExecute == null || canExecute(degrees);
        }

        /// <summary>
        /// Performs the rotation of the specified <see cref="IMediaFrameModel"/> instance implementation.
        /// </summary>
        /// <param name="frame">The <see cref="IMediaFrameModel"/> to be rotated.</param>
        /// <param name="execute">The method to be executed to perform the actual rotation.</param>
        /// <param name="canExecute">The predicate to evaluate whether the rotation is executable under
        /// the given set of parameters or not.</param>
        /// <param name="degrees">The degrees defining the rotation to be performed.</param>
        /// <param name="suppressConfirmationDialog">If set to <c>true</c>, no confirmation dialog will be
        /// displayed to the user.</param>
        public void RotateFrame(IMediaFrameModel frame,
                                Action<double> execute,
                                Func<double, bool> canExecute,
                                double degrees,
                                bool suppressConfirmationDialog)
        {
            // Assert.
            Assertion.NotNull(frame, () => frame);
            Assertion.NotNull(execute, () => execute);
            // Reuses the public check so RotateFrame and CanRotateFrame cannot disagree. Rotation
            // never shows a confirmation, whatever suppressConfirmationDialog says.
            Assertion.IsTrue(CanRotateFrame(frame, canExecute, degrees),
                           $"Rotation cannot be executed on the given frame ({frame}) " +
                           $"with the specified degrees ({degrees}).");

            // Perform the rotation.
            ExecuteSafeAction(ExecuteRotationWithLock, frame, execute, degrees);
        }

        /// <summary>
        /// Determines whether the mirroring based on the given specification can be executed on an
        /// <see cref="IMediaFrameModel"/> instance implementation or not.
        /// </summary>
        /// <param name="frame">The <see cref="IMediaFrameModel"/> as operation source object.</param>
        /// <param name="canExecute">The predicate to evaluate whether a mirroring is executable under
        /// the given set of parameters or not.</param>
        /// <param name="mirroring">The mirroring kind to be performed.</param>
        /// <returns>True if the mirroring can be executed, otherwise false.</returns>
        public bool CanMirrorFrame(IMediaFrameModel frame,
                                   Func<AxisAligned2DMirroring, bool> canExecute,
                                   AxisAligned2DMirroring mirroring)
        {
            // A supplied predicate can only veto; a null predicate does not block mirroring,
            // unlike CanRotateFrame where a null predicate returns false.
            if (canExecute != null && (canExecute(mirroring) == false))
            {
                return false;
            }

            // Frames without general acquisition info are never mirrorable, even if their
            // descriptor would qualify below.
            var acquisitionInfo = frame?.MediaRoot?.AcquisitionInfo?.General;
            if (acquisitionInfo == null)
            {
                return false;
            }

            // Operations are enabled for X-IOS intra-oral images regardless of their media descriptor.
            var hardware = acquisitionInfo.Hardware?.ToLower() ?? string.Empty;
            // The XIOS check happens before the descriptor is read, so these images pass even with
            // no logical name or when the frame is not a raster image model.
            var isXiosImage = hardware.StartsWith("XIOS Scan".ToLower(), StringComparison.Ordinal);
            if (isXiosImage)
            {
                return true;
            }

            // Frames that are not IMediaFrameRasterImageModel end up with a null logical name and
            // are rejected below, unless the hardware check above already allowed them.
            var media = (frame as IMediaFrameRasterImageModel)?.MediaRoot;
            var descriptor = media?.MediaDescriptor;
            var logicalName = descriptor?.LogicalName;
            if (string.IsNullOrWhiteSpace(logicalName))
            {
                return false;
            }

            // Operations are enabled for intra-oral X-ray media of this producer.
            var acquisitionProducer = acquisitionInfo.Producer?.ToLower() ?? string.Empty;
            // Contains, not StartsWith, so the producer text may carry other words around the
            // name. The producer test ignores case, but the logical name comparison is ordinal and
            // case-sensitive.
            var isDuerrDentalXRay = acquisitionProducer.Contains("DUERR DENTAL".ToLower()) &&
                logicalName.StartsWith("XRay2D.Intraoral", StringComparison.Ordinal);
            if (isDuerrDentalXRay)
            {
                return true;
            }

            // Otherwise operations are enabled for media of the logical type 'Image2D', 'Photo' or 'Image' only.
            return logicalName.StartsWith("Image2D", StringComparison.Ordinal) ||
                   (logicalName == "Photo") ||
                   (logicalName == "Image");
        }

        /// <summary>
        /// Performs the mirroring of the specified <see cref="IMediaFrameModel"/> instance implementation.
        /// </summary>
        /// <param name="frame">The <see cref="IMediaFrameModel"/> to be mirrored.</param>
        /// <param name="execute">The method to be executed to perform the actual mirroring.</param>
        /// <param name="canExecute">The predicate to evaluate whether the mirroring is executable under
        /// the given set of parameters or not.</param>
        /// <param name="mirroring">The mirroring kind to be performed.</param>
        /// <param name="suppressConfirmationDialog">If set to <c>true</c>, no confirmation dialog will be
        /// displayed to the user.</param>
        public void MirrorFrame(IMediaFrameModel frame,
                                Action<AxisAligned2DMirroring> execute,
                                Func<AxisAligned2DMirroring, bool> canExecute,
                                AxisAligned2DMirroring mirroring,
                                bool suppressConfirmationDialog)
        {
            // Assert.
            Assertion.NotNull(frame, () => frame);
            Assertion.NotNull(execute, () => execute);
            // Validated before the branch, so both the direct and the dialog paths start from a
            // frame that passed the check.
            Assertion.IsTrue(CanMirrorFrame(frame, canExecute, mirroring),
                           $"Mirroring cannot be executed on the given frame ({frame}) " +
                           $"using the specified mirror ({mirroring}).");

            // Ask the user for confirmation first if this has not been suppressed.
            if (suppressConfirmationDialog)
            {
                // With the dialog suppressed, mirroring runs synchronously on the calling thread,
                // and failures are reported before this method returns.
                ExecuteSafeAction(ExecuteMirroringWithLock, frame, execute, mirroring);
            }
            else
            {
                // Local copies keep the lambda bound to the values passed in, independent of later
                // reassignment of the parameters.
                var capturedFrame = frame;
                var capturedExecute = execute;
                // Deferred through the UI dispatcher so the confirmation dialog is opened on the
                // UI thread after the current call returns. Only the local copies of frame and
                // execute are captured here; canExecute and mirroring are captured directly.
                _dispatcherContext.BeginInvoke(() => PerformMirrorFrame(capturedFrame, capturedExecute, canExecute, mirroring));
            }
        }

        /// <summary>
        /// Performs the mirroring operation for the specified frame with the given operation settings.
        /// </summary>
        /// <param name="frame">The <see cref="IMediaFrameModel"/> instance to be mirrored.</param>
        /// <param name="execute">The method to be executed to perform the actual mirroring.</param>
        /// <param name="canExecute">The predicate to evaluate whether the mirroring is executable under
        /// the given set of parameters or not.</param>
        /// <param name="mirroring">The mirroring kind to be performed.</param>
        private void OnApplyMirroring(IMediaFrameModel frame,
                                      Action<AxisAligned2DMirroring> execute,
                                      Func<AxisAligned2DMirroring, bool> canExecute,
                                      AxisAligned2DMirroring mirroring)
        {
            // Assert.
            Assertion.IsTrue(CanMirrorFrame(frame, canExecute, mirroring),
                $"Confirmed mirroring cannot be executed on the given frame ({frame}) " +
                $"using the specified mirror ({mirroring}).");

            // Perform the mirroring operation.
            ExecuteSafeAction(ExecuteMirroringWithLock, frame, execute, mirroring);
        }

        /// <summary>
        /// Performs the complete mirroring operation for the specified frame with the given operation
        /// settings including the user confirmation in form of a pop-up dialog.
        /// </summary>
        /// <param name="frame">The <see cref="IMediaFrameModel"/> instance to be mirrored.</param>
        /// <param name="execute">The method to be executed to perform the actual mirroring.</param>
        /// <param name="canExecute">The predicate to evaluate whether the mirroring is executable under
        /// the given set of parameters or not.</param>
        /// <param name="mirroring">The mirroring kind to be performed.</param>
        private void PerformMirrorFrame(IMediaFrameModel frame,
                                        Action<AxisAligned2DMirroring> execute,
                                        Func<AxisAligned2DMirroring, bool> canExecute,
                                        AxisAligned2DMirroring mirroring)
        {
            // The preview is requested before the dialog opens so the user sees the mirrored
            // result while deciding; the dialog receives the pending data, not a finished bitmap.
            var previewImageData = _bitmapRenderingHelper.GetMirroringPreviewImageDataAsync(frame, mirroring);
            Action acceptMirroringConfirmation = () =>
            {
                // Runs only when the user accepts. CanMirrorFrame is checked again here because
                // the frame may have changed between opening the dialog and confirming.
                OnApplyMirroring(frame, execute, canExecute, mirroring);
            };

            // Cancelling does nothing: no lock is taken and the frame is left unchanged.
            Action cancelMirroringConfirmation = () => { };
            _dialogHelper.ShowMirroringConfirmationDialog(acceptMirroringConfirmation, cancelMirroringConfirmation, previewImageData);
        }

        private void ExecuteRotationWithLock(IMediaFrameModel frame,
                                             Action<double> execute,
                                             double degrees)
        {
            // An exclusive entity lock on the media, scoped by the patient Guid, is held only
            // while execute runs and is released by the using block even when execute throws. If
            // the lock cannot be acquired, Acquire's LockException is handled in ExecuteSafeAction
            // and execute never runs.
            using (_locker.Acquire(new LockRequest(
                           frame.MediaRoot.Guid,
                           LockLevel.Entity,
                           LockType.Exclusive,
                           frame.MediaRoot.RootNode.Patient.Guid)))
            {
                execute(degrees);
                _eventAggregator.GetEvent<MediaFrameRotatedEvent>().Publish(new MediaFrameChangedEventArgs(frame.MediaRoot.Guid));
            }
        }

        private void ExecuteMirroringWithLock(IMediaFrameModel frame,
                                              Action<AxisAligned2DMirroring> execute,
                                              AxisAligned2DMirroring mirroring)
        {
            // Same locking rule as rotation; keep the two in step so rotation and mirroring cannot
            // change the same media concurrently.
            using (_locker.Acquire(new LockRequest(
                frame.MediaRoot.Guid,
                LockLevel.Entity,
                LockType.Exclusive,
                frame.MediaRoot.RootNode.Patient.Guid)))
            {
                execute(mirroring);
                _eventAggregator.GetEvent<MediaFrameMirroredEvent>().Publish(new MediaFrameChangedEventArgs(frame.MediaRoot.Guid));
            }
        }

        private void TraceExecutionException(string caption,
                                             string message,
                                             Exception exception,
                                             [CallerMemberName] string commandMethodName = null)
        {
            // Every handled failure is both logged and shown to the user; the dialog is modal only
            // as far as IDialogService makes it.
            _logger.Warn($"An exception occurred upon execution of the method {commandMethodName}.", exception);
            _dialogService.ShowUserMessage(caption, message, OptionsIcon.Warning);
        }

        private void TraceExecutionException(Exception exception,
                                             [CallerMemberName] string commandMethodName = null)
        {
            // The generic path embeds only exception.Message in the user text; the full exception
            // goes to the log.
            TraceExecutionException(BasicResources.WarningMessageTitle,
                                    string.Format(BasicResources.WarningMessageOnError, exception.Message),
                                    exception,
                                    commandMethodName);
        }

        /// <summary>
        /// The generic wrapper lets rotation (double) and mirroring (AxisAligned2DMirroring) share
        /// one error path. Exceptions are logged and shown, never rethrown, so callers cannot tell
        /// from here whether the operation failed.
        /// </summary>
        private void ExecuteSafeAction<T>(Action<IMediaFrameModel, Action<T>, T> action,
                                          IMediaFrameModel frame,
                                          Action<T> wrappedAction,
                                          T parameter,
                                          [CallerMemberName] string callingMethodName = null)
        {
            try
            {
                action(frame, wrappedAction, parameter);
            }
            catch (LockException lockException)
            {
                // A lock conflict is shown under the info title with the blocking lock details,
                // but it is still logged as a warning.
                TraceExecutionException(BasicResources.InfoMessageTitle,
                                        LockerDefinitions.CreateLockFailedMessage(lockException.LockerValidationState, lockException.BlockingLockInfos),
                                        lockException,
                                        callingMethodName);
            }
            catch (Exception exception)
            {
                TraceExecutionException(exception, callingMethodName);
            }
        }

        #endregion
    }
}
