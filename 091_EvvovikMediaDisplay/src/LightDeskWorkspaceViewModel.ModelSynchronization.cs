/*
 * Keeps the light desk workspace view model in step with its model and lets a frame be swapped
 * with the current media. SwapImages blocks a second swap with a flag held under a lock, checks
 * that the swap is allowed, then locks user input and takes a write lock on the scan before
 * handing both to the swapping task chain. On any failure it resets state through CleanUpSwapping.
 * Synchronize, UpdateCurrentElementByModel and UpdateMaximizedFrame copy the model's items,
 * current element and maximized frame onto the element view models. Mirror and rotate events
 * refresh the viewset preview only when they concern the current frame.
 */
using System;
using System.Windows;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using System.Linq;
using VelnoLin.Tools;
using VelnoLin.Tools.Types;
using Evvovik.MediaDisplay.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.Events.MediaFrameEvents;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Tools.Extensions.Threading;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Model.Contracts;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Model.Contracts.PrioritizedItems;
using VelnoLin.Presentation.Model.Interaction;
using Evvovik.Sidexis.Presentation.Common.MediaWorkspace;
using VelnoLin.Presentation.Common;
using VelnoLin.Business.MediaManagement.MediaBase.Memory;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace Evvovik.MediaDisplay
{
    public partial class LightDeskWorkspaceViewModel :
        DynamicMediaWorkspaceViewModelBase<ILightDeskWorkspaceModel>,
        IDataTarget<IMediaSummaryContainer>
    {
        /// <summary>
        /// Allows to set a frame as current media after it was swapped with the
        /// current media
        /// </summary>
        /// <param name="frame">The media frame to be swapped</param>
        private void SwapImages(IMediaFrameViewModel frame)
        {
            // The flag is tested and set inside one lock, so only one of two concurrent calls can
            // start a swap; the other returns at once.
            lock (IsSwapOngoingLock)
            {
                if (IsSwapOngoing)
                {
                    return;
                }
                IsSwapOngoing = true;
            }

            // No cleanup runs on this path, so the flag has to be reset here; otherwise every
            // later swap would stop at the guard above.
            if (!CanSwapImages(frame, true, out IScanModel scanModel, null))
            {
                lock (IsSwapOngoingLock)
                {
                    IsSwapOngoing = false;
                }
                return;
            }

            try
            {
                base.Model.IsOverlayInUse = true;
                // The input lock handle goes into the task chain together with the scan lock. It
                // is disposed here only when taking the scan lock or starting the chain throws,
                // and the exception is then rethrown to the outer handlers.
                IDisposable input = UserInputController.Lock();
                try
                {
                    // The write lock is keyed by the scan's guid and the guid of the patient on
                    // the scan's root node. If it cannot be granted, a LockException is raised and
                    // caught below.
                    _swappingLock = Locker.Acquire(new LockRequest(scanModel.Guid, LockLevel.Write, LockType.Write, scanModel.RootNode.Patient.Guid));
                    PerformSwappingTaskChain(frame, scanModel, input);
                }
                catch
                {
                    input?.Dispose();
                    throw;
                }
            }
            catch (VelnoLin.Business.Model.Contracts.Locking.LockException exception)
            {
                // Lock failures are not rethrown. After cleanup the user gets a confirm message
                // built from the validation state and the blocking locks. scanModel is set at this
                // point, because CanSwapImages must have succeeded to reach the try block.
                CleanUpSwapping(null);
                Logger.Error("An exception occurred upon execution of the method SwapImages.", exception);
                EventAggregator.GetEvent<ConfirmMessageEvent>().Publish(
                    new ConfirmMessage(
                        VelnoLin.Business.Model.Contracts.Locking.LockerDefinitions.CreateLockFailedMessage(exception.LockerValidationState, scanModel, exception.BlockingLockInfos),
                        Evvovik.MediaDisplay.Resources.Properties.Resources.SwapImagesContextMenu,
                        false));
            }
            catch (Exception exception)
            {
                // Any other failure is cleaned up and logged, then rethrown to the caller.
                CleanUpSwapping(null);
                Logger.Error("While creating and loading the swapping interface, an exception occurred. See exception for details.", exception);
                throw;
            }
        }

        private void Synchronize(ILightDeskWorkspaceModel model)
        {
            // The collection synchronizer runs inside the UI dispatcher context, so this method
            // can be called from a non-UI thread.
            new UIDispatcherContext().Invoke(
                () =>
                {
                    _mediaFrameViewModelCollectionSynchronizer.Synchronize(model.GetItems());
                });
        }

        /// <summary>
        /// Try to do the action that deals with adding a media frame view model in a try-catch block. If a exception occurs it will be handled by publishing the
        /// corresponding events.
        /// </summary>
        /// <remarks>
        /// This action may publish a <see cref="NotEnoughMemoryToOpenMediaMessage"/> by <see cref="ConfirmMessageEvent"/> if there is not enough memory to open a media.
        /// </remarks>
        /// <param name="addAction">The add action that wants to add the media frames.</param>
        private void TryDoAdd(Action addAction)
        {
            // A memory shortage shows a dedicated message. A lock failure is only logged. Any
            // other OwsBaseException shows its message inside a generic could-not-add text.
            // Exceptions of any other type propagate to the caller.
            try
            {
                addAction();
            }
            catch (OwsInsufficientMemoryException e)
            {
                Logger.Error("Not enough memory available to display the selected media item(s).", e);
                EventAggregator
                    .GetEvent<ConfirmMessageEvent>()
                    .Publish(new NotEnoughMemoryToOpenMediaMessage());
                return;
            }
            catch (LockException e)
            {
                Logger.Error("Could not lock media.", e);
                return;
            }
            catch (OwsBaseException e)
            {
                Logger.Error("Couldn't construct media frames for media base models.", e);
                EventAggregator.GetEvent<ConfirmMessageEvent>().Publish(
                    new ConfirmMessage(
                        string.Format(VelnoLin.Resources.Properties.BasicResources.CouldNotAddMediaToWorkspace, e.Message),
                        null,
                        false));
            }
        }

        private void UpdateCurrentElementByModel(IIdentifyable current)
        {
            // Takes a snapshot of the elements so that updating the z-indices and searching for
            // the candidate both work on the same list.
            var elementViewModel = MediaWorkspaceElementViewModels.ToList();

            UpdateZIndices(elementViewModel);

            // The current element is cleared only when neither the argument nor the model names a
            // current frame or placeholder.
            if (current == null
                && Model?.CurrentMediaFrame == null
                && Model?.CurrentPlaceholder == null)
            {
                PerformUpdateCurrentElementByModel(null);
                return;
            }

            // Matches by reference against the model of either a frame view model or a
            // placeholder. When nothing matches, the current element is left unchanged.
            var candidate = elementViewModel.FirstOrDefault(s => ReferenceEquals((s as ILightDeskMediaFrameViewModel)?.Model ?? (object)(s as PlaceholderViewModel)?.Model, current));
            if (candidate != null)
            {
                PerformUpdateCurrentElementByModel(candidate);
            }
        }

        private void UpdateMaximizedFrame()
        {
            var maximizedModel = Model?.MaximizedFrame;

            // When the model has no maximized frame, the old frame's IsMaximized flag is cleared
            // before the reference to it is dropped.
            if (maximizedModel == null)
            {
                if (MaximizedFrame != null) MaximizedFrame.IsMaximized = false;
                MaximizedFrame = null;
                return;
            }

            // If the same model is already maximized, nothing changes.
            if (maximizedModel == MaximizedFrame?.InnerViewModel?.Model)
            {
                return;
            }

            // Looks for the element that wraps the model's maximized frame. If no element wraps
            // it, MaximizedFrame becomes null.
            MaximizedFrame = MediaWorkspaceElementViewModels
                .ToList()
                .OfType<ILightDeskMediaFrameViewModel>()
                .FirstOrDefault(f => f.InnerViewModel?.Model == maximizedModel);
        }

        private void UpdateMaximizedFrameOnVisibleSizeChanged(ILightDeskWorkspaceModel model)
        {
            if (MaximizedFrame == null)
            {
                return;
            }
            // Resizes the maximized frame's model to fill the workspace's visible size.
            var frame = MaximizedFrame.InnerViewModel.Model;
            frame.Height = model.VisibleSize.Height;
            frame.Width = model.VisibleSize.Width;
            var viewportRoi = frame.TryGetVisualizationInfo()?.Roi ?? Rect.Empty;
            // For example, with a visible size of 800x600 and a ROI of 400x300, both sides are
            // smaller, so the frame adapts to its content. A missing visualization info gives
            // Rect.Empty, whose width and height are negative infinity, so adapting also happens
            // in that case.
            if (viewportRoi.Width < model.VisibleSize.Width
                && viewportRoi.Height < model.VisibleSize.Height)
            {
                frame.Adapt(FrameAdaptMode.CurrentSizeToContent);
            }
        }
        /// <summary>
        /// Mirroring and rotating are handled the same way, through the current-frame preview
        /// refresh.
        /// </summary>
        private void OnMediaFrameMirrored(MediaFrameChangedEventArgs obj)
        {
            TryUpdateViewsetPreviewByCurrentFrame(obj.MediaGuid);
        }
        private void OnMediaFrameRotated(MediaFrameChangedEventArgs obj)
        {
            TryUpdateViewsetPreviewByCurrentFrame(obj.MediaGuid);
        }

        private void TryUpdateViewsetPreviewByCurrentFrame(Guid mediaGuid)
        {
            // Only a change to the current frame's media refreshes the preview; events for other
            // frames, or while no frame is current, are ignored.
            var frame = CurrentMediaFrame?.InnerViewModel.Model;
            if (frame == null || frame.MediaRoot.Guid != mediaGuid)
            {
                return;
            }

            // If the model yields no viewset scan for the frame, no signal is sent.
            var viewsetScan = Model.TryGetViewsetScanModel(frame);
            if (viewsetScan is null)
            {
                return;
            }

            // Notifies the viewset broker with the guid of the viewset scan that contains the
            // current frame.
            ViewsetChangedBroker.Signal(new ViewsetChangedPayload(true, viewsetScan.Guid, 0, false, true));
        }

        private void RaiseHasMaximizedFrameChanged()
        {
            // Notifies bindings that HasMaximizedFrame may have changed.
            RaisePropertyChanged(nameof(HasMaximizedFrame));
        }

        private IInteractor CreateInteractorZoom(IMediaFrameModel frame)
        {
            // Creates a zoom interactor at ZoomPriority for the given frame, passing null as the
            // third argument.
            return new InteractorZoom(new PriorityInfo(ZoomPriority), frame, null);
        }

        private void ShowSwappingView()
        {
            // Creates the swapping view through UserInputController.Lock, with CreateSwappingView
            // as the callback.
            UserInputController.Lock(CreateSwappingView, true, false);
        }
    }
}
