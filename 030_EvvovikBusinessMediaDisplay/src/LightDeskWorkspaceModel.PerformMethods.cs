/*
 * Runs the light desk's workspace operations: adding frames or media, reacting to viewset updates,
 * maximizing frames, requesting layout and finding frames in the representation tree. Adding and
 * viewset updates run inside UserInputController.LockWithProgress. Viewset updates that arrive as
 * an untyped callback state also pass through ExecuteWithProcessLock, which serializes them on
 * ProcessLock. A frame counts as part of a viewset when its node's parent in RepresentationTree
 * represents a viewset, and several queries here rely on that parent lookup through
 * TryGetTreeNodeByFrame.
 */
namespace Evvovik.Business.MediaDisplay
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
    using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
    using VelnoLin.Business.MediaManagement.Contracts.Viewset;
    using VelnoLin.Business.MediaManagement.MediaSession;
    using VelnoLin.Business.MediaManagement.Interaction;
    using VelnoLin.Data.Dto.Viewsets;
    using VelnoLin.Tools;
    using VelnoLin.Tools.Exceptions;
    using Sidexis.Business.Common.Contracts.MediaWorkspace;
    using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
    using Evvovik.Sidexis.Business.Common.Viewsets;

    public partial class LightDeskWorkspaceModel
    {
        #region Properties

        #endregion

        #region Protected methods

        /// <summary>
        /// Runs the delegate under ProcessLock and returns its result. If the calling thread
        /// already holds the lock, the delegate runs directly, so nested calls neither acquire nor
        /// release the monitor a second time.
        /// </summary>
        protected object ExecuteWithProcessLock(Func<object, object> functionToLock, object data = null)
        {
            if (Monitor.IsEntered(this.ProcessLock))
            {
                return functionToLock(data);
            }
            
            // Waits at most DefaultProcessLockAcquisitionTimeoutInMilliseconds and then throws
            // OwsNotAllowedException, so a blocked caller fails instead of hanging forever.
            if (!Monitor.TryEnter(this.ProcessLock, DefaultProcessLockAcquisitionTimeoutInMilliseconds))
            {
                throw new OwsNotAllowedException($"The lock '{nameof(ProcessLock)}' of this light desk instance is currently held by " +
                                               $"another thread and a wait timeout of {DefaultProcessLockAcquisitionTimeoutInMilliseconds} ms occurred. " +
                                               $"Hence, it is likely that there is a deadlock!");
            }

            try
            {
                return functionToLock(data);
            }
            finally
            {
                // Released in finally so that an exception from the delegate cannot leave the lock
                // held.
                Monitor.Exit(this.ProcessLock);
            }
        }

        /// <summary>
        /// Performs the add
        /// </summary>
        protected IEnumerable<IMediaFrameModel> PerformAdd(AddFramesContext addFramesContext)
        {
            using (this.UserInputController.LockWithProgress())
            {
                // Auto layout is switched off before enforceLayout is read, so the captured value
                // reflects the property after this possible change.
                if (addFramesContext.TryDisableAutoLayout)
                {
                    this.AutoRequestLayout = false;
                }

                var enforceLayout = this.AutoRequestLayout;

                // The frames are materialized once here and reused for the error message and for
                // copying.
                var framesToAdd = addFramesContext.Frames.ToList();
                if (!this.CanAdd(addFramesContext))
                {
                    throw new OwsInvalidDataException(
                        $"The provided data cannot be added to the workspace ({LogicalTypeName}): {string.Join(", ", framesToAdd)}");
                }

                // Duplicate media roots collapse to one entry, so frames that share a medium are
                // counted once in the memory check; three frames over two media give two entries.
                var mediaToAdd = framesToAdd.Select(frame => frame.MediaRoot).Distinct().ToList();
                if (!this.IsEnoughMemoryAvailableToOpenMedia(mediaToAdd))
                {
                    throw new OwsInsufficientMemoryException($"Not enough memory available to add media to the workspace ({LogicalTypeName}): {string.Join(", ", mediaToAdd)}");
                }

                // The copies are added to the workspace, not the frames from the context.
                var copiedFrames = this.CopyFrames(framesToAdd);
                return this.AddCopiedFrames(copiedFrames, enforceLayout);
            }
        }

        protected IEnumerable<IMediaFrameModel> PerformAdd(IEnumerable<IMediaSummaryContainer> media, Point anchor, bool centeredAnchor, bool enforceLayout)
        {
            using (this.UserInputController.LockWithProgress())
            {
                // Containers that are null, have no Info or carry an empty Guid are dropped
                // silently before the CanAdd check.
                var mediaSummaryContainerList = media.Where(mediaSummaryContainer => mediaSummaryContainer?.Info != null && Guid.Empty != mediaSummaryContainer.Info.Guid).ToList();

                if (!this.CanAdd(mediaSummaryContainerList))
                {
                    throw new OwsInvalidDataException(
                        $"The provided data cannot be added to the workspace ({LogicalTypeName}): {string.Join(", ", mediaSummaryContainerList)}");
                }

                var frameToMedia = this.CreateInitialTreeNodesOnAdd(mediaSummaryContainerList);
                // Nodes whose value is a viewset container are split off. For these, the memory
                // check below covers every medium of the ExpandedViewset stored in the node's
                // AdditionalData, while other nodes contribute their own non-null summary.
                var frameToMediaForViewset = frameToMedia.Where(treeNode => treeNode.Value is IViewsetContainer).ToList();
                var mediaToBeChecked = frameToMedia.Where(treeNode => !(treeNode.Value is IViewsetContainer)).Select(summary => summary.Value).Where(summary => summary != null)
                    .Concat(frameToMediaForViewset.SelectMany(treeNode => ((ExpandedViewset)treeNode.Key.Data.AdditionalData[KeyAdditionalDataExpandedViewset]).Media.Values)).ToList();
                if (!this.IsEnoughMemoryAvailableToOpenMedia(mediaToBeChecked))
                {
                    throw new OwsInsufficientMemoryException($"Not enough memory available to add media to the workspace ({LogicalTypeName}): {string.Join(", ", mediaToBeChecked)}");
                }

                // Scan models are removed from the updated media, so PreAdd and the
                // interrupted-acquisition check only see plain media.
                var plainMedia = this.UpdateAndCreateTreeNodesOnAdd(frameToMediaForViewset, frameToMedia.Where(treeNode => !(treeNode.Value is IViewsetContainer)))
                    .Where(mediaBaseModel => !(mediaBaseModel is IScanModel)).ToList();
                // The dependency is read once, so PreAdd and PostAdd are called on the same
                // instance.
                var instanceExternalDependency = this.InstanceExternalDependency;
                instanceExternalDependency?.PreAdd(plainMedia);
                // Frames are created for every tree node key, viewset nodes included, not only for
                // plainMedia.
                var addedFrames = PerformAddFrames(frameToMedia.Keys, null, anchor, centeredAnchor, true, enforceLayout);
                this.MediaCheck.CheckAcquisitionWasInterrupted(plainMedia);
                instanceExternalDependency?.PostAdd(addedFrames);
                return addedFrames;
            }
        }

        /// <summary>
        /// True only when a current frame with a media root exists and that root equals the model
        /// in the focus info.
        /// </summary>
        protected bool PerformCanSetViewFocus(ViewFocusState info)
        {
            var currentMediaFrame = this.CurrentMediaFrame;
            if (currentMediaFrame?.MediaRoot == null)
            {
                return false;
            }

            if (info?.MediaBaseModel == null)
            {
                return false;
            }

            return currentMediaFrame.MediaRoot == info.MediaBaseModel;
        }

        protected bool PerformHandleViewsetChanged(ViewsetChangedPayload payload)
        {
            // When no viewset container is affected, the method returns false without taking the
            // input lock.
            var viewsetContainersToBeUpdated = this.GetViewsetContainers(payload);

            if (!viewsetContainersToBeUpdated.Any())
            {
                return false;
            }

            using (this.UserInputController.LockWithProgress())
            {
                // The maximized frame is remembered and un-maximized for the update. It is
                // maximized again only if it still belongs to MediaFrames afterwards.
                var frame = this.MaximizedFrame;

                this.PerformMaximizeFrame(null);

                this.UpdateViewsetContainerRelatedData(viewsetContainersToBeUpdated);
                this.UpdateMedia();

                this.SetSelectedElementForViewsetUpdate(viewsetContainersToBeUpdated, payload);

                var enforceLayout = payload.EnforceLayout;
                // Layout is requested while no frame is maximized, because PerformRequestLayout
                // returns early for a maximized frame unless layout is enforced.
                this.PerformRequestLayout(enforceLayout);

                if (frame != null && this.MediaFrames.Contains(frame))
                {
                    this.PerformMaximizeFrame(frame);
                }

                // Critical update, hence always perform layout, though have to check whether flag was enabled.
                if (!this.ProtectedAutoRequestLayout && enforceLayout)
                {
                    this.ProtectedAutoRequestLayout = true;
                    this.Logger?.DebugFormat($"Setting {nameof(AutoRequestLayout)} to {true}.");
                    RaisePropertyChanged(() => AutoRequestLayout);
                }

                // Raised last, after layout and maximization are restored, so listeners see the
                // final frame collection.
                this.RaisePropertyChanged(() => this.MediaFrames);
            }

            return true;
        }

        /// <summary>
        /// Callback entry point taking an untyped state. Every exception is caught and logged
        /// rather than propagated, and a missing payload or an empty scan Guid only produces a
        /// warning.
        /// </summary>
        protected void PerformHandleViewsetChanged(object state)
        {
            var payload = state as ViewsetChangedPayload;
            try
            {
                this.ExecuteWithProcessLock(data =>
                {
                    if (payload != null && Guid.Empty != payload.ViewsetScanGuid)
                    {
                        if (this.PerformHandleViewsetChanged(payload))
                        {
                            this.Logger?.Info($"Updating the viewset data for viewset with Guid {payload.ViewsetScanGuid} has been finished successfully.");
                        }
                    }
                    else
                    {
                        this.Logger?.Warn("Updating the viewset data has not been executed, as the given payload is null or the contained Guid is invalid.");
                    }

                    return null;
                }, null);
            }
            catch (ThreadAbortException threadAbortException)
            {
                // Cancels the pending abort, so the thread continues after logging instead of the
                // abort being raised again at the end of the catch block.
                Thread.ResetAbort();
                this.Logger?.Error("Updating the viewset data failed due to a thread abort exception. Thread abortion has been reset.", threadAbortException);
            }
            catch (Exception exception)
            {
                this.Logger?.Error("Updating the viewset data failed due to an exception.", exception);
            }
        }

        /// <summary>
        /// False for a null frame, for a frame not found in the tree, or for one whose parent node
        /// has no data.
        /// </summary>
        protected bool PerformIsFrameInViewsetMode(IMediaFrameModel frame)
        {
            var frameTreeNode = this.TryGetTreeNodeByFrame(frame);
            return frameTreeNode?.Parent?.Data != null && frameTreeNode.Parent.Data.RepresentsViewset();
        }

        /// <summary>
        /// Allows a retake only for a frame inside a viewset whose template can be found by the
        /// viewset's associated descriptor name.
        /// </summary>
        protected bool PerformCanFramePerformViewsetRetake(IMediaFrameModel frame)
        {
            var frameTreeNode = this.TryGetTreeNodeByFrame(frame);
            if (!(frameTreeNode?.Parent?.Data != null && frameTreeNode.Parent.Data.RepresentsViewset()))
            {
                return false;
            }

            var scanModel = frameTreeNode.Parent.Data.Model as IScanModel;
            var viewsetDto = this.ViewsetRepository.LoadMetadata(scanModel);
            var viewsetTemplateDto = this.ViewsetQueryService.TryGetViewsetTemplateWithLogicalName(viewsetDto.AssociatedMediaDescriptorName);
            if (viewsetTemplateDto == null)
            {
                return false;
            }

            // The scan must have been created at or after the template's last usage; if the
            // template was used again after the scan was created, this returns false.
            return scanModel.CreationTimeStamp >= viewsetTemplateDto.LastUsageTimeStamp;
        }

        /// <summary>
        /// Collects the models of all viewset nodes in the tree and matches by Guid, so an equal
        /// Guid counts even when the model instances differ.
        /// </summary>
        protected bool PerformIsViewsetOpened(IScanModel scanModel)
        {
            if (scanModel == null)
            {
                return false;
            }

            var fittingModels = new List<IMediaBaseModel>();
            this.RepresentationTree.Traverse(
                (treeNode, input, output) =>
                {
                    if (treeNode.Data.RepresentsViewset())
                    {
                        fittingModels.Add(treeNode.Data.Model);
                    }
                },
                fittingModels,
                fittingModels);

            return fittingModels.Any(model => model.Guid == scanModel.Guid);
        }

        /// <summary>
        /// Handles three cases: un-maximize when null is passed, maximize when nothing is maximized
        /// yet, and switch when another frame is maximized. With nothing maximized and a null
        /// frame, no state changes but the interaction notification still follows.
        /// </summary>
        protected void PerformMaximizeFrame(IMediaFrameModel frame = null)
        {
            if (this.ProtectedMaximizedFrame != null && frame == null)
            {
                this.ResetMaximizeFrame();
            }
            else if (this.ProtectedMaximizedFrame == null && frame != null)
            {
                // Membership is checked only when nothing is maximized yet; the switch branch
                // below does not repeat this check.
                if (!this.MediaFrames.Contains(frame))
                {
                    throw new OwsInvalidArgumentException("The frame must belong to the Workspaces frame collection");
                }

                this.DoMaximizeFrame(frame);
            }
            else if (this.ProtectedMaximizedFrame != null && frame != null)
            {
                if (this.ProtectedMaximizedFrame == frame)
                {
                    return;
                }

                // The currently maximized frame is reset first, with false as its argument, before
                // the new frame is maximized.
                this.ResetMaximizeFrame(false);
                this.DoMaximizeFrame(frame);
            }

            // Reached on every path except the early return for re-maximizing the same frame.
            this.InteractionContextChanged(new NoSpecificInteraction(), this.Interaction);
        }

        protected void PerformRequestLayout(bool enforceLayout)
        {
            // While a frame is maximized and layout is not enforced, nothing happens, not even
            // fulfillment of an earlier pending request.
            if (!enforceLayout && this.ProtectedMaximizedFrame != null)
            {
                return;
            }

            if (enforceLayout || ProtectedAutoRequestLayout)
            {
                // A request during a running layout becomes InProgressAndRequestedAgain, and a
                // completed state becomes Requested. Any other state, such as one already
                // requested, is kept unchanged.
                this.UpdateLayoutState(state => state == LayoutState.InProgress
                    ? LayoutState.InProgressAndRequestedAgain
                    : state == LayoutState.Completed
                        ? LayoutState.Requested
                        : state);
            }

            // Called even when no new request was recorded, so an earlier pending request can
            // still be fulfilled.
            this.TryToFulfillPendingLayoutRequest();
        }

        /// <summary>
        /// Returns the parent node's model cast to IScanModel, or null when the frame is unknown or
        /// not inside a viewset.
        /// </summary>
        protected IScanModel PerformTryGetViewsetScanModel(IMediaFrameModel frame)
        {
            var frameTreeNode = this.TryGetTreeNodeByFrame(frame);
            if (frameTreeNode?.Parent?.Data == null || !frameTreeNode.Parent.Data.RepresentsViewset())
            {
                return null;
            }

            return (IScanModel)frameTreeNode.Parent.Data.Model;
        }

        /// <summary>
        /// Returns the first node whose data holds this frame, or null for a null or unknown frame.
        /// </summary>
        protected TreeNode<LightDeskMediaData> TryGetTreeNodeByFrame(IMediaFrameModel frame)
        {
            if (frame == null)
            {
                return null;
            }

            var frameTreeNodes = new List<TreeNode<LightDeskMediaData>>();
            this.RepresentationTree.Traverse(
                (treeNode, input, output) =>
                {
                    // Once a match has been found, later nodes are skipped, so the list holds at
                    // most one node and SingleOrDefault never sees two.
                    if (output.Any())
                    {
                        return;
                    }

                    if (treeNode.Data.Frame == frame)
                    {
                        output.Add(treeNode);
                    }
                },
                frameTreeNodes,
                frameTreeNodes);

            return frameTreeNodes.SingleOrDefault();
        }

        #endregion
    }
}
