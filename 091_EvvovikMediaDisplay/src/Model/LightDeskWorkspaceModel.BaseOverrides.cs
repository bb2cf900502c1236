/*
 * Extends the light desk workspace with the base-class hooks that add, replace and change media
 * frames, keeping any maximized frame and automatic layout consistent across those changes. It
 * also finds the current element's grid position, looks up a frame's scan model through the
 * workspace view, and reacts to viewset changes by refreshing preview images.
 * ExecuteWithProcessLock provides a reentrant, time-limited guard around the shared ProcessLock,
 * which several of these methods run under. Restoration and serialization hooks reset the layout
 * state, correct raster frame rotation and undo maximization before persisting.
 */
using System;
using System.Threading;
using VelnoLin.Business.MediaManagement.MediaBase;
using VelnoLin.Business.MediaManagement.MediaBase.Memory;
using VelnoLin.Business.MediaManagement.MediaSession;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using Evvovik.Sidexis.Business.Common.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Exceptions;
using System.Windows.Media.Media3D;
using System.Collections.Concurrent;
using VelnoLin.Tools;
using System.Security.Claims;
using VelnoLin.Tools.Extensions.Progress;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaAspects;

namespace Evvovik.MediaDisplay.Model
{
    public partial class LightDeskWorkspaceModel : DynamicMediaWorkspaceBase, ILightDeskWorkspaceModel
    {
        /// <summary>
        /// Returns the grid position of the current frame or, when there is no current frame, of
        /// the current placeholder; 0 is returned when neither is set or the item is not among the
        /// representation tree's leaves.
        /// </summary>
        public int TryGetOrderPositionOfCurrentElement()
        {
            var placeholder = CurrentPlaceholder;
            var mediaFrame = CurrentMediaFrame;
            var leaves = RepresentationTree.GetLeaves();

            // A current frame takes precedence: when it is set but missing from the leaves, the
            // result is 0 and the placeholder is not consulted.
            if (mediaFrame is not null)
            {
                var currentChild = leaves.FirstOrDefault(leaf => leaf.Data.MediaFrame == mediaFrame);
                if (currentChild is null)
                {
                    return 0;
                }

                return currentChild.Data.GridPosition;
            }

            if (placeholder is null)
            {
                return 0;
            }

            // Placeholders are found by comparing each leaf's ModalityData with the current
            // placeholder.
            var placeholderTreeElement = leaves.FirstOrDefault(leaf => leaf.Data.ModalityData == placeholder);
            if (placeholderTreeElement is null)
            {
                return 0;
            }

            return placeholderTreeElement.Data.GridPosition;
        }

        /// <summary>
        /// Gibt zum angegebenen media frame das scan model zurück, falls das media frame nicht maximiert ist, und sofern
        /// es in jener Viewset angezeigt wird.
        /// </summary>
        public IScanModel TryGetViewsetScanModel(IMediaFrameModel frame)
        {
            // The delegate's object result is cast back to IScanModel; the null passed as data is
            // not read by the delegate.
            return (IScanModel)ExecuteWithProcessLock(_ =>
            {
                // A maximized frame yields no viewset scan model, matching the summary's
                // condition.
                var isMaximized = frame == ProtectedMaximizedFrame;
                if (isMaximized)
                {
                    return null;
                }

                // Only the first presenter implementing IMediaWorkspaceView is used, and its
                // view's DataContext must itself be an IMediaWorkspaceView.
                var dynamicWorkspacePresenter = DynamicWorkspaceModelPresenters.OfType<IMediaWorkspaceView>().FirstOrDefault();
                var datacontext = dynamicWorkspacePresenter?.View?.DataContext;

                if (datacontext is not IMediaWorkspaceView mediaWorkspaceView)
                {
                    return null;
                }

                // Returns null when no frame view shows this frame or its media model is not an
                // IScanModel.
                return mediaWorkspaceView.Frames.OfType<IMediaFrameView>().FirstOrDefault(frm => frm.MediaFrame == frame)?.MediaFrame?.MediaModel as IScanModel;

            }, null);
        }

        /// <summary>
        /// Undoes maximization before the change, suppresses automatic layout while
        /// DoChangeMediaFrame runs, then requests one layout and re-maximizes the replacement when
        /// a new frame results; the previous auto-layout flag is put back at the end.
        /// </summary>
        protected override void ChangeMediaFrameOverride(IMediaFrameModel frameToChange, MFType mediaFrameChangeType)
        {
            var isCurrentFrameMaximized = frameToChange == ProtectedMaximizedFrame;

            // User input stays locked with progress feedback until the method returns, through the
            // using declaration.
            using var _ = UserInputController.LockWithProgress();

            if (isCurrentFrameMaximized)
            {
                PerformMaximizeFrame(null);
            }

            var previousAutoRequestLayout = ProtectedAutoRequestLayout;
            ProtectedAutoRequestLayout = false;

            // A null result means nothing changed, so no layout is requested and the frame remains
            // un-maximized.
            var newFrameOrNull = DoChangeMediaFrame(frameToChange, mediaFrameChangeType);
            if (newFrameOrNull is not null)
            {
                RequestLayout();

                if (isCurrentFrameMaximized)
                {
                    PerformMaximizeFrame(newFrameOrNull);
                }
            }

            ProtectedAutoRequestLayout = previousAutoRequestLayout;
        }

        protected override void CurrentMediaFrameChanged(IMediaFrameModel oldCurrentMediaFrameModel, IMediaFrameModel newCurrentMediaFrameModel)
        {
            base.CurrentMediaFrameChanged(oldCurrentMediaFrameModel, newCurrentMediaFrameModel);

            // Maximization follows the current frame only while some frame is maximized.
            if (ProtectedMaximizedFrame is null)
            {
                return;
            }

            PerformMaximizeFrame(newCurrentMediaFrameModel);
        }

        protected override void DoReplaceFrame(IMediaFrameModel oldFrame, IMediaFrameModel newFrame)
        {
            // The new frame is told about the frame it replaces while the process lock is held.
            ExecuteWithProcessLock(_ =>
            {
                newFrame.OnChildReplaced(oldFrame);
                return null;
            }, null);

            using (MediaFramesInternal.BatchUpdate())
            {
                // The index is read before removal so the new frame takes the old one's place,
                // e.g. replacing old in [a, b, old, c] gives [a, b, new, c]; the batch update
                // groups removal and insertion.
                var oldIndex = ((IList<IMediaFrameModel>)MediaFramesInternal).IndexOf(oldFrame);

                ((ICollection<IMediaFrameModel>)MediaFramesInternal).Remove(oldFrame);
                ((IList<IMediaFrameModel>)MediaFramesInternal).Insert(oldIndex, newFrame);
            }

            // Slice position is carried over only when both frames are planar slices.
            if (MFTypeExtensions.GetMFType(oldFrame) is MFTypePlanarSlice && newFrame.GetMFType() is MFTypePlanarSlice)
            {
                newFrame.SlicePosition = oldFrame.SlicePosition;
            }
        }

        protected object ExecuteWithProcessLock(Func<object, object> functionToLock, object data)
        {
            // When the calling thread already holds the lock, the function runs directly without a
            // second acquire or release.
            if (Monitor.IsEntered(ProcessLock))
            {
                return functionToLock(data);
            }

            // Other callers wait at most DefaultProcessLockAcquisitionTimeoutInMilliseconds, then
            // get an OwsNotAllowedException instead of blocking indefinitely.
            if (!Monitor.TryEnter(ProcessLock, DefaultProcessLockAcquisitionTimeoutInMilliseconds))
            {
                throw new OwsNotAllowedException($"The lock 'ProcessLock' of this light desk instance is currently held by " +
                                                $"another thread and a wait timeout of {DefaultProcessLockAcquisitionTimeoutInMilliseconds} ms occurred. " +
                                                "Hence, it is likely that there is a deadlock!");
            }

            try
            {
                return functionToLock(data);
            }
            finally
            {
                // Released in finally, so an exception thrown by the function does not leave the
                // lock held.
                Monitor.Exit(ProcessLock);
            }
        }

        protected override string GetLogicalTypeNameForPersistence()
        {
            return "Lightdesk";
        }

        protected virtual void HandleViewsetChanged(ViewsetChangedPayload payload)
        {
            if (payload is null)
                return;

            if (!payload.SenderInstanceId.Equals(ProtectedInstanceId))
            {
                // Changes sent by another instance are handled on a new foreground thread that
                // receives the payload; execution here continues with the preview refresh for any
                // sender.
                new Thread(PerformHandleViewsetChanged) { Name = "ForegroundViewsetUpdateThread" }.Start(payload);
            }

            var refreshedScan = MediaManager.GetMediaModel<IScanModel>(payload.RefreshedMediaSummary.MediaUuid);
            if (refreshedScan is null)
                return;

            if (payload.PreviewUpdateNecessary)
            {
                refreshedScan.InvalidatePreviewImage();
            }

            // Preview rendering is skipped when any lock on the scan is held by a different
            // application context.
            if (LockManager.GetHeldLocks(new List<Guid> { refreshedScan.Uuid }).Any(inf => inf.HolderId != ApplicationContextId))
            {
                Logger.Warn("HandleViewsetChanged: Viewset is open on another station, preview image rendering is skipped!");
                return;
            }
            // The preview is only rendered after this instance confirms that no other station
            // holds the scan.
            CreateViewsetPreviewImageAsync(this, refreshedScan, LockManager, ProgressSequenceFactory, _workflowManager);
        }

        protected override void InteractionContextChanged(IInteraction oldInteraction, IInteraction newInteraction)
        {
            base.InteractionContextChanged(oldInteraction, newInteraction);
            var maximizedFrame = ProtectedMaximizedFrame;
            // Only a maximized frame receives the new interaction here, after the base handling.
            maximizedFrame?.SupplyInteraction(newInteraction);
        }

        protected override void OnBeforeRestoringFrames(IReadOnlyCollection<FrameRestorationResult> infosList)
        {
            // The layout state becomes Restored regardless of its previous value.
            UpdateLayoutState(state => LayoutState.Restored);
        }

        protected override void OnBeforeToDto()
        {
            // Before serialization, interaction frames are excluded and maximization is undone, so
            // the persisted state is not maximized.
            SkipPersistanceOfInteractionFrames();
            PerformMaximizeFrame(null);
        }

        protected override void OnPostActivated()
        {
            if (ProtectedInstanceExternalDependency is { } dependency)
            {
                dependency.OnActivated();
            }
        }

        /// <param name="validFrames">Gültige Frames des Media-Sessions-Predecessor</param>
        protected override void OnRestoredFramesAdded(IReadOnlyCollection<IMediaFrameModel> validFrames)
        {
            // Only raster image frames are realigned. The difference is normalized into a positive
            // angle, e.g. Rotation 0 and FrameRotation 90 give -90, then 270; equal angles give 0
            // and no rotation.
            foreach (var frameModel in validFrames.OfType<IMediaFrameRasterImageModel>())
            {
                var diffAngle = frameModel.Rotation - frameModel.FrameRotation;
                if (diffAngle < 0)
                {
                    // Case: Rotation < Framerotation : e.g. RawData = 0°,   FrameRotation = 90°
                    //                                       RawData = -0°,  FrameRotation = 90° 
                    diffAngle = 360 + diffAngle;
                }


                // The 0.001 threshold ignores floating-point noise; a rotated frame is then
                // refitted so the image fills it.
                if (diffAngle > 0.001)
                {
                    frameModel.RotateMediaFrameByAngle(diffAngle);
                    frameModel.Adapt(FrameAdaptMode.AdaptImageFillFrame);
                }
            }
        }

        /// <exception cref="OwsInvalidDataException"></exception>
        /// <exception cref="OwsInsufficientMemoryException"></exception>
        protected IEnumerable<IMediaFrameModel> PerformAdd(AddFramesContext addFramesContext)
        {
            using var _ = UserInputController.LockWithProgress();

            // This turns AutoRequestLayout off for the workspace without restoring it here, and
            // the value read next is passed on to AddCopiedFrames.
            if (addFramesContext.TryDisableAutoLayout)
                AutoRequestLayout = false;

            var currentAutoRequestLayout = AutoRequestLayout;
            // Frames are materialized once, so the check, the error message and the copy all work
            // on the same set.
            var list = addFramesContext.Frames.ToList();
            if (!((MediaWorkspaceBase)this).CanAdd(addFramesContext))
            {
                throw new OwsInvalidDataException(
                    "The provided data cannot be added to the workspace (" + LogicalTypeName + "): " + string.Join(", ", list));
            }

            // Distinct counts media shown in several frames once, e.g. three frames over two scans
            // check memory for two models.
            var medias = list.Select(frm => frm.MediaModel).Distinct().ToList();
            if (!IsEnoughMemoryAvailableToOpenMedia(medias))
            {
                throw new OwsInsufficientMemoryException(
                    "Not enough memory available to add media to the workspace (" + LogicalTypeName + "): " + string.Join(", ", medias));
            }

            // The frames are copied first, and the copies are what get added to the workspace.
            return AddCopiedFrames(CopyFrames(list), currentAutoRequestLayout);
        }
    }
}
