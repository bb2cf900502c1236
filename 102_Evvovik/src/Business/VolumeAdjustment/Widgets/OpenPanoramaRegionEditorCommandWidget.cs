/*
 * Hands the volume of a volume-projection media frame to a panorama region editor capability and
 * reacts to the result. Readiness depends only on the frame type. Running the command also needs a
 * volume and no write or save lock held by another owner on the media root. On success it stops
 * asynchronous rendering, checks the volume's write lock again, then updates the volume, refreshes
 * its preview and shuts the editor down. Cancellation stops rendering and shuts down; lock
 * failures, direct or wrapped, get a lock message, and other exceptions a generic warning.
 */
#region using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Fundamentals.UI.Controls;
using OptionsControl = VelnoLin.Fundamentals.UI.Controls.OptionsControl;
using VelnoLin.Resources.Properties;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Callbacks;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts.Capabilities;
using Evvovik.Sidexis.Business.Common.Contracts.Widgets;

#endregion

namespace Evvovik.Business.VolumeAdjustment.Widgets
{
    public partial class OpenPanoramaRegionEditorCommandWidget : CommandWidgetModelBase<IMediaFrameModel>
    {
        private readonly IPanoramaRegionEditorCapability _panoramaRegionEditorCapability;
        private readonly ILogger _logger;
        private readonly ILocker _locker;
        private readonly IDialogService _dialogService;

        public OpenPanoramaRegionEditorCommandWidget(IPanoramaRegionEditorCapability panoramaRegionEditorCapability, WidgetCategoryModel category, ILoggerService loggerService, ILocker locker, IDialogService dialogService) : base(SidexisWidgetIds.OpenPanoramaRegionEditor, category)
        {
            _panoramaRegionEditorCapability = panoramaRegionEditorCapability;
            // The logger is keyed to the runtime type of this instance.
            _logger = loggerService.GetLogger(GetType());
            _locker = locker;
            _dialogService = dialogService;
        }

        public override bool IsReadyForContext(IMediaFrameModel context)
        {
            // Only the frame type is checked here; whether a volume exists and is unlocked is left
            // to CanExecuteCommand.
            return base.IsReadyForContext(context) && context is IMediaFrameVolProjection;
        }

        protected override bool CanExecuteCommand()
        {
            // A null MediaRoot makes the lock lookup return null, so it does not block the
            // command.
            return (Context is IMediaFrameVolProjection { Volume: not null }) &&
                   TryGetWriteLockHeldByOthers(_locker, Context?.MediaRoot) == null;
        }

        protected override void ExecuteCommand()
        {
            // The check runs again at invocation, so a lock taken after the command was enabled
            // stops the call here.
            if (!CanExecuteCommand()) return;

            var volumeModel = (IVolumeModel)((IMediaFrameVolProjection)Context).Volume;
            // Success and cancellation go to the handlers below; errors reported through the token
            // reach an empty handler and show no message.
            _panoramaRegionEditorCapability.Execute(volumeModel,
                                                    new ProcessingToken<IVolumeModel>
                                                    {
                                                        OnSuccess = OnPanoramaEditorSuccess,
                                                        OnCancellation = OnCancellation,
                                                        OnError = _ => { }
                                                    });
        }

        private static ILockInfo TryGetWriteLockHeldByOthers(ILocker locker, IIdentifyable? identifiableObject)
        {
            if (identifiableObject == null) return null;
            // Only locks held by owners other than this one are returned, for the single Guid
            // given.
            var lockInfos    = locker.GetHeldLocks(new List<Guid> { identifiableObject.Guid }, LockOwnerScope.AnyOther);
            // Read-level locks are ignored; the first write or save lock is returned, or null if
            // none.
            return lockInfos.FirstOrDefault(lockInfo => lockInfo.Level is LockLevel.WriteLock or LockLevel.Save);
        }

        private void OnCancellation()
        {
            // Rendering is cancelled before the editor is shut down.
            _panoramaRegionEditorCapability.CancelAsynchronousRendering();
            _panoramaRegionEditorCapability.Shutdown();
        }

        private void TraceExecutionException(string caption,
                                             string message,
                                             Exception exception,
                                             [CallerMemberName] string commandMethodName = null)
        {
            // When no name is passed, the compiler fills in the caller's member name; the callers
            // below pass it explicitly.
            _logger.Warn("An exception occurred upon execution of the method " + commandMethodName + ".", exception);
            _dialogService.ShowUserMessage(caption, message, OptionsControl.OptionsIcon.Warning);
        }

        private void TraceExecutionException(Exception exception, [CallerMemberName] string commandMethodName = null)
        {
            // The exception text is put into the localized warning format.
            TraceExecutionException(BasicResources.WarningMessageTitle, string.Format(BasicResources.WarningMessageOnError, exception.Message), exception, commandMethodName);
        }

        private void OnPanoramaEditorSuccess(IVolumeModel volume)
        {
            try
            {
                // Rendering is cancelled first, even when the volume is null or locked, while
                // Shutdown runs only after a successful save.
                _panoramaRegionEditorCapability.CancelAsynchronousRendering();

                if (volume != null)
                {
                    // Item1 tells whether the medium is write locked; Item2 carries that lock's
                    // instance, owner and level.
                    var lockInfos = _locker.IsMediumWriteLocked(volume.Guid);
                    if (lockInfos.Item1)
                    {
                        List<BlockingLockInfo> blockingLockInfos = new List<BlockingLockInfo>();
                        // The message is built from one blocking entry describing the lock found.
                        blockingLockInfos.Add(new BlockingLockInfo(lockInfos.Item2.InstanceId, lockInfos.Item2.Owner, lockInfos.Item2.Level));

                        TraceExecutionException(BasicResources.InfoMessageTitle,
                                                LockerDefinitions.CreateLockFailedMessage(LockerValidationState.WriteLocked, volume?.Guid ?? Guid.Empty, blockingLockInfos),
                                                new LockException("Volume can not be saved, since it is write locked on another station!"),
                                                "OnPanoramaEditorSuccess");
                        // Returning here skips Update, the preview refresh and Shutdown.
                        return;
                    }
                    // Update runs before the preview refresh, and Shutdown comes last, so it
                    // happens only if both succeed.
                    volume.Update();
                    volume.CreateOrRefreshPreviewImage();
                    _panoramaRegionEditorCapability.Shutdown();
                }
            }
            catch (LockException lockException)
            {
                // A LockException brings its own validation state and blocking locks into the
                // message.
                TraceExecutionException(BasicResources.InfoMessageTitle,
                                        LockerDefinitions.CreateLockFailedMessage(lockException.LockerValidationState, volume?.Guid ?? Guid.Empty, lockException.BlockingLockInfos),
                                        lockException,
                                        "OnPanoramaEditorSuccess");
            }
            catch (Exception ex)
            {
                // A LockException wrapped in another exception also yields the lock message, but
                // the outer exception is the one logged.
                if (ex.InnerException is LockException innerException)
                {
                    TraceExecutionException(BasicResources.InfoMessageTitle,
                                            LockerDefinitions.CreateLockFailedMessage(innerException.LockerValidationState, volume?.Guid ?? Guid.Empty, innerException.BlockingLockInfos),
                                            ex,
                                            "OnPanoramaEditorSuccess");
                    return;
                }
                // Any other failure shows the generic warning with the exception's message.
                TraceExecutionException(ex, "OnPanoramaEditorSuccess");
            }
        }
    }
}
