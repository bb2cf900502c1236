/*
 * Command widget that sends the volume behind the current media frame to a grayscale-adjuster
 * capability and saves the adjusted volume afterwards. The command is enabled only when the frame
 * is a volume projection, no write or exclusive lock is held on its volume, the media root's
 * logical name matches a fixed string, and the capability accepts the volume. Execution repeats
 * that check and hands the capability a processing token that calls OnGrayscaleEditingSuccess on
 * success. That callback refuses to save a write-locked medium, then updates the volume and
 * refreshes its preview. Each failure is logged as a warning and also shown to the user in a
 * warning dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Resources.Properties;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Tools.Callbacks;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Fundamentals.UI.Controls;
using OptionsControl = VelnoLin.Fundamentals.UI.Controls.OptionsControl;
using Evvovik.Sidexis.Business.Common.Contracts.Capabilities;
using VelnoLin.Tools;

namespace Evvovik.GrayScaleEditor.Widgets
{
    public sealed partial class OpenGrayscaleEditorWidget : CommandWidgetModelBase<IMediaFrameModel>
    {
        private readonly IGrayScaleAdjusterCapability _grayScaleAdjusterCapability;
        private readonly ILogger _logger;
        /// <summary>
        /// The lock service is used twice: to enable the command and to block saving after the
        /// edit.
        /// </summary>
        private readonly ILocker _locker;
        private readonly IDialogService _dialogService;

        protected override bool CanExecuteCommand()
        {
            return CanExecuteCommand(Context, _grayScaleAdjusterCapability);
        }

        protected override void ExecuteCommand()
        {
            // The gate is checked again at execution time, so a volume that became locked after
            // the last CanExecute query is not passed on.
            if (CanExecuteCommand(Context, _grayScaleAdjusterCapability))
            {
                // The check above guarantees a volume projection, so this cast yields its volume.
                IVolumeModel volumeToEdit = (Context as IMediaFrameVolProjection)?.Volume;

                // Only the success callback does further work; cancellation and errors end here
                // with no action.
                _grayScaleAdjusterCapability.Execute(
                    volumeToEdit, 
                    new ProcessingToken<IVolumeModel>()
                    {
                        OnSuccess = OnGrayscaleEditingSuccess,
                        OnCancellation = () => { },
                        OnError = (exception) => { }
                    });
            }
        }

        /// <summary>
        /// Returns the first write or exclusive lock held on the object's Guid within instance
        /// scope, or null when the object is null or no such lock exists.
        /// </summary>
        private static ILockInfo TryGetWriteLockHeldByOthers(ILocker locker, IIdentifyable identifiableObject)
        {
            if (identifiableObject != null)
            {
                // GetHeldLocks takes a collection, so the single Guid is wrapped in a list;
                // read-level locks are ignored.
                return locker.GetHeldLocks(new List<Guid> { identifiableObject.Guid }, LockOwnerScope.Instance)
                    .FirstOrDefault(lockInfo => lockInfo.Level == LockLevel.Write || lockInfo.Level == LockLevel.Exclusive);
            }

            return null;
        }
        
        private bool CanExecuteCommand(IMediaFrameModel mediaFrame, IGrayScaleAdjusterCapability grayScaleAdjusterCapability)
        {
            var frameModel = mediaFrame as IMediaFrameVolProjection;

            // Because of short-circuiting, the media descriptor and the capability's CanExecute
            // are consulted only when no write or exclusive lock was found.
            if (frameModel != null && TryGetWriteLockHeldByOthers(_locker, frameModel.Volume) == null)
            {
                // The logical name is compared ordinally and case-sensitively against the fixed
                // identifier.
                return "XRay3D.Volume.3rdParty".Equals(frameModel.MediaRoot.MediaDescriptor.LogicalName) && grayScaleAdjusterCapability.CanExecute(frameModel.Volume);
            }

            return false;
        }

        private void OnGrayscaleEditingSuccess(IVolumeModel volumeModel)
        {
            // When the medium is locked, writeLockInfo supplies the instance id, owner and level
            // of the blocking lock.
            var (isMediumWriteLocked, writeLockInfo) = _locker.IsMediumWriteLocked(volumeModel.Guid);

            IReadOnlyList<BlockingLockInfo> blockingLockInfos = null;
            if (isMediumWriteLocked)
            {
                // The single write lock is wrapped in the list form that CreateLockFailedMessage
                // takes.
                blockingLockInfos = new List<BlockingLockInfo> { new BlockingLockInfo(writeLockInfo.InstanceId, writeLockInfo.Owner, writeLockInfo.Level) };
            }

            if (blockingLockInfos != null)
            {
                // A LockException is created here only for logging; returning leaves the volume
                // neither updated nor given a refreshed preview.
                TraceExecutionException(BasicResources.InfoMessageTitle,
                    LockerDefinitions.CreateLockFailedMessage(LockerValidationState.Success, volumeModel?.Guid ?? Guid.Empty, blockingLockInfos),
                    new LockException("Volume can not be saved, since it is write locked on another station!"),
                    "OnGrayscaleEditingSuccess");

                return;
            }

            try
            {
                // Update runs first, so if it throws, the preview is not refreshed.
                volumeModel.Update();

                volumeModel?.CreateOrRefreshPreviewImage();
            }
            catch (LockException le)
            {
                // A LockException thrown directly supplies its own validation state and blocking
                // locks for the message.
                TraceExecutionException(BasicResources.InfoMessageTitle,
                    LockerDefinitions.CreateLockFailedMessage(le.LockerValidationState, volumeModel?.Guid ?? Guid.Empty, le.BlockingLockInfos),
                    le,
                    "OnGrayscaleEditingSuccess");
            }
            catch (Exception e)
            {
                // Other exceptions may wrap a LockException; its details build the message, while
                // the outer exception is logged.
                LockException lockException = e.InnerException as LockException;
                if (lockException != null)
                {
                    TraceExecutionException(BasicResources.InfoMessageTitle,
                        LockerDefinitions.CreateLockFailedMessage(lockException.LockerValidationState, volumeModel?.Guid ?? Guid.Empty, lockException.BlockingLockInfos),
                        e,
                        "OnGrayscaleEditingSuccess");
                }
                else
                {
                    // Any other failure gets the generic warning title and a message built from
                    // the exception's Message.
                    TraceExecutionException(e, "OnGrayscaleEditingSuccess");
                }
            }
        }

        /// <summary>
        /// Every path logs a warning with the exception and then shows a dialog with the Warning
        /// icon, whatever the caption.
        /// </summary>
        private void TraceExecutionException(string caption, string message, Exception exception, [CallerMemberName] string commandMethodName = null)
        {
            _logger.Warn("An exception occurred upon execution of the method " + commandMethodName + ".", exception);
            _dialogService.ShowUserMessage(caption, message, OptionsControl.OptionsIcon.Warning);
        }

        private void TraceExecutionException(Exception exception, [CallerMemberName] string commandMethodName = null)
        {
            // commandMethodName is passed on explicitly; otherwise CallerMemberName would record
            // this overload's own name.
            TraceExecutionException(BasicResources.WarningMessageTitle,
                string.Format(BasicResources.WarningMessageOnError, exception.Message),
                exception,
                commandMethodName);
        }
    }
}
