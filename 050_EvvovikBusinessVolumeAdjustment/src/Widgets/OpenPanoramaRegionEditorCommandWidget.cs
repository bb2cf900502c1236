/*
 * Opens the panorama region editor for the volume behind a volume-projection frame and writes the
 * edited result back to that volume. Through the base class, the command is offered only for such
 * frames. It can run only when the frame has a volume and no other owner holds a write or
 * parent-write lock on the frame's media root. On success, the panorama curve and patient pose are
 * copied onto the volume, which is then updated and gets a refreshed preview. Any failure while
 * applying the result is logged and shown to the user, with a lock-specific message when a lock
 * caused it.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Resources.Properties;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools;
using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Capabilities;
using Evvovik.Sidexis.Business.Common.Contracts.Widgets;
using VelnoLin.Tools.Callbacks;
using VelnoLin.Tools.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Evvovik.Business.VolumeAdjustment.Widgets
{
    public class OpenPanoramaRegionEditorCommandWidget : CommandWidgetModelBase<IMediaFrameModel>
    {
        private readonly IPanoramaRegionEditorCapability _panoramaRegionEditorCapability;
        private readonly ILogger _logger;
        private readonly ILocker _locker;
        private readonly IDialogService _dialogService;

        public OpenPanoramaRegionEditorCommandWidget(IPanoramaRegionEditorCapability panoramaRegionEditorCapability, WidgetCategoryModel category, ILoggerService loggerService, ILocker locker, IDialogService dialogService) : base(SidexisWidgetIds.OpenPanoramaRegionEditor, category)
        {
            _panoramaRegionEditorCapability = panoramaRegionEditorCapability;
            _logger = loggerService.GetLogger(GetType());
            _locker = locker;
            _dialogService = dialogService;
        }

        /// <summary>
        /// Frames that are not volume projections never get this command, even if the base check
        /// passes.
        /// </summary>
        public override bool IsReadyForContext(IMediaFrameModel context)
        {
            // Should only be available for volumes
            return base.IsReadyForContext(context) && context is IMediaFrameVolProjection;
        }

        protected override bool CanExecuteCommand()
        {
            // When MediaRoot is null, the lock helper returns null, so only the volume check
            // applies.
            return ((Context as IMediaFrameVolProjection)?.Volume != null) &&
                   TryGetWriteLockHeldByOthers(_locker, Context.MediaRoot) == null;
        }

        protected override void ExecuteCommand()
        {
            // Rechecks at run time because the volume or the locks may have changed since the
            // command was enabled.
            if (!CanExecuteCommand()) return;

            var frameModel = (IMediaFrameVolProjection)Context;
            // The volume is captured here so the success callback updates this volume even if
            // Context changes while the editor is open.
            var volume = frameModel.Volume;

            // Only a successful edit changes anything; cancellation and errors from the capability
            // are ignored.
            _panoramaRegionEditorCapability.Execute(volume, new ProcessingToken<PanoramaRegionEditorResult>
            {
                OnSuccess = result => OnPanoramaEditorSuccess(result, volume),
                OnCancellation = () => { },
                OnError = (ex) => { }
            });
        }

        /// <summary>
        /// Asks the locker for locks held by other owners on this one Guid and returns the first
        /// write or parent-write lock, or null if none exists or the object is null.
        /// </summary>
        private static ILockInfo TryGetWriteLockHeldByOthers(ILocker locker, IIdentifyable identifiableObject)
        {
            // There can always only be one write lock at a time, so just use FirstOrDefault
            if (identifiableObject != null)
            {
                return locker.GetHeldLocks(new List<Guid> { identifiableObject.Guid }, LockOwnerScope.AnotherOwner)
                    .FirstOrDefault(lockInfo => lockInfo.Level == LockLevel.WriteLock || lockInfo.Level == LockLevel.ParentWriteLock);
            }
            return null;
        }

        /// <summary>
        /// CallerMemberName fills in the calling method's name for the log; the overload below
        /// passes its own caller's name through, so the log names the real origin.
        /// </summary>
        private void TraceExecutionException(string caption, string message, Exception exception, [System.Runtime.CompilerServices.CallerMemberName] string commandMethodName = null)
        {
            _logger.Warn($"An exception occurred upon execution of the method {commandMethodName}.", exception);
            _dialogService.ShowUserMessage(caption, message);
        }

        private void TraceExecutionException(Exception exception, [System.Runtime.CompilerServices.CallerMemberName] string commandMethodName = null)
        {
            // Wraps the exception text in the generic warning message for exceptions that did not
            // come from a lock.
            TraceExecutionException(BasicResources.WarningMessageTitle,
                string.Format(BasicResources.WarningMessageOnError, exception.Message), exception, commandMethodName);
        }

        private void OnPanoramaEditorSuccess(PanoramaRegionEditorResult result, IVolumeModel volume)
        {
            try
            {
                if (volume == null) return;

                // Both properties are set before Update so they are applied together, and the
                // preview is rebuilt only after the update.
                volume.PanoramaCurve = result.PanRegion;
                volume.PatientPoseRelativeToDevice = result.PatientPose;
                volume.Update();
                volume.CreateOrRefreshPreviewImage();
            }
            catch (LockException lockException)
            {
                // Lock failures are reported under the info title, with a message built from the
                // validation state, the volume's Guid and the blocking locks.
                TraceExecutionException(
                    BasicResources.InfoMessageTitle,
                    LockerDefinitions.CreateLockFailedMessage(lockException.LockerValidationState, volume?.Guid ?? Guid.Empty,
                        lockException.BlockingLockInfos),
                        lockException);
            }
            catch (Exception ex)
            {
                // A lock failure wrapped as an inner exception gets the same lock message, but the
                // outer exception is the one that gets logged.
                if (ex.InnerException is LockException innerException)
                {
                    TraceExecutionException(
                        BasicResources.InfoMessageTitle,
                        LockerDefinitions.CreateLockFailedMessage(innerException.LockerValidationState, volume?.Guid ?? Guid.Empty,
                            innerException.BlockingLockInfos),
                            ex);
                }
                else
                {
                    // Any other failure is logged and shown as a generic warning.
                    TraceExecutionException(ex);
                }
            }
        }
    }
}
