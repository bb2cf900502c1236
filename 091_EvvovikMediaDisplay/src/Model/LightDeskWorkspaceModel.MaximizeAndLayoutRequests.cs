/*
 * Maximizes frames in the light desk workspace, runs a small layout-request state machine and
 * finds the tree node that holds a frame. Maximize and layout requests both end in
 * UpdateLayoutState or TryToFulfillPendingLayoutRequest, which share ProtectedLayoutState and call
 * each other until the state stops changing. Layout requests are ignored while a frame is
 * maximized unless enforced. A static helper renders viewset previews on a separate STA thread,
 * and the mapper initializer registers four map definitions.
 */
using System;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using Evvovik.Sidexis.Business.Common;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.LightDesk;
using Evvovik.Sidexis.Business.Common.Contracts.Media;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Business.Common.MediaWorkspace;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;

namespace Evvovik.MediaDisplay.Model
{
    /// <summary>
    ///  Provides the light desk workspace model.
    /// </summary>
    public partial class LightDeskWorkspaceModel : DynamicMediaWorkspaceBase, ILightDeskWorkspaceModel
    {
        /// <summary>
        /// Passing the already maximized frame returns at once and raises no interaction change;
        /// passing null when nothing is maximized only raises the interaction change.
        /// </summary>
        protected void PerformMaximizeFrame(IMediaFrameModel frame)
        {
            if (ProtectedMaximizedFrame == null)
            {
                if (frame != null)
                {
                    // Only frames in this workspace's MediaFrames can be maximized, so an unknown
                    // frame throws before any state changes.
                    if (!MediaFrames.Contains(frame))
                    {
                        throw new OwsInvalidArgumentException("The frame must belong to the Workspaces frame collection");
                    }

                    DoMaximizeFrame(frame);
                }
            }
            else if (frame == null)
            {
                ResetMaximizeFrame(true);
            }
            else
            {
                if (ProtectedMaximizedFrame == frame)
                {
                    return;
                }

                // The old frame's listeners are detached first so they do not stay attached once a
                // different frame takes the maximized slot.
                DetachMaximizedFrameListeners();
                DoMaximizeFrame(frame);
            }

            // Reached in every branch except the early return for the same frame.
            InteractionContextChanged(new NoSpecificInteraction(), InstanceInteraction);
        }

        protected void PerformRequestLayout(bool enforceLayout)
        {
            // With a maximized frame and no enforcement nothing happens; otherwise the state is
            // moved to the request state only when enforced or auto-requesting, and fulfilment is
            // tried either way.
            if ((enforceLayout) || (ProtectedMaximizedFrame == null))
            {
                if ((enforceLayout) || (ProtectedAutoRequestLayout))
                {
                    UpdateLayoutState(state => state.TransitionRequest());
                }

                TryToFulfillPendingLayoutRequest();
            }
        }

        protected IScanModel PerformTryGetViewsetScanModel(IMediaFrameModel frame)
        {
            var node = TryGetTreeNodeByFrame(frame);

            // The frame counts as part of a viewset when its node's parent data represents one; a
            // missing node, parent or data gives null, which the comparison with true treats as
            // false.
            var isViewset = node?.Parent?.Data?.RepresentsViewset();
            if (isViewset == true)
            {
                return node.Parent.Data.MediaScanModel;
            }

            return null;
        }

        protected override WorkspaceRestorationResult RestoreFrames(IEnumerable<FrameRestorationResult> restoreInfos)
        {
            var result = base.RestoreFrames(restoreInfos);
            // With no issues, a new successful result with an empty issue list replaces the base
            // result; otherwise the base result is returned unchanged.
            if (!result.Issues.Any())
            {
                return new WorkspaceRestorationResult(true, Enumerable.Empty<WorkspaceRestorationIssue>());
            }

            return result;
        }

        protected TreeNode<LightDeskMediaData> TryGetTreeNodeByFrame(IMediaFrameModel frame)
        {
            // Without this check a null frame would match every node whose Data is null, because
            // the null-conditional comparison yields null == null.
            if (frame == null)
                return null;

            var nodes = new List<TreeNode<LightDeskMediaData>>();
            RepresentationTree.Traverse(CollectNodesFromTreeNode, nodes, nodes);
            // SingleOrDefault returns null when no node holds the frame and throws if more than
            // one does.
            return nodes.SingleOrDefault();

            void CollectNodesFromTreeNode(TreeNode<LightDeskMediaData> node, List<TreeNode<LightDeskMediaData>> collection, List<TreeNode<LightDeskMediaData>> state)
            {
                if (node.Data?.Frame == frame)
                {
                    collection.Add(node);
                }
            }
        }

        protected virtual void TryToFulfillPendingLayoutRequest()
        {
            // The buffer is computed before the state changes; the transition still happens when
            // the buffer is null, but no layout is applied.
            var autoLayoutBuffer = CalculateAutoLayoutBuffer();

            var applyLayout = false;
            this.UpdateLayoutState(state =>
            {
                var newState = state.RequestedBecomesInavtive();
                // Layout is applied only when a buffer exists and the transition changed the
                // state, e.g. visible 1000x800 with buffer 20x10 gives ApplyLayout(980x790).
                applyLayout = autoLayoutBuffer != null && newState != state;
                return newState;
            });
            if (applyLayout)
            {
                Logger.DebugF("Perform pending layout request");
                ApplyLayout(new Size(
                    ProtectedVisibleSize.Width - autoLayoutBuffer.Width,
                    ProtectedVisibleSize.Height - autoLayoutBuffer.Height));
            }
        }

        protected void UpdateLayoutState(Func<LayoutState, LayoutState> transition)
        {
            var previousState = ProtectedLayoutState;
            var newState = transition(ProtectedLayoutState);
            // The result is stored even when unchanged, but only a real change logs, notifies or
            // triggers follow-up work.
            ProtectedLayoutState = newState;
            if (newState == previousState)
            {
                return;
            }

            Logger.DebugFormat($"Changing layout state from {previousState} to {newState}");
            IsLayoutOngoing = LayoutState.InProgress == newState || LayoutState.InProgressAndRequestedAgain == newState;
            // The property change is raised on a task, so listeners run asynchronously and not on
            // the caller's thread.
            Task.Factory.StartNew(() => RaisePropertyChanged(PropertyName.LayoutState));

            if (newState == LayoutState.Requested)
            {
                // This re-enters TryToFulfillPendingLayoutRequest, which calls back here; the
                // recursion ends once a transition leaves the state unchanged.
                TryToFulfillPendingLayoutRequest();
            }

            if (newState == LayoutState.Idle)
            {
                ProtectedInstanceExternalDependency?.PostLayoutCompleted();
            }
        }

        private static void CreateViewsetPreviewImageAsync(object logger, object scanModel, object locker, Func<IProgressSequence> progressSequenceFactory, object workflowManager)
        {
            try
            {
                // Rendering starts only if the scan model's Guid can be locked at ReadAndEvaluate;
                // otherwise the method returns silently.
                if (((ILocker)locker).CanAcquire(((IIdentifyable)scanModel).Guid, LockLevel.ReadAndEvaluate))
                {
                    ((ILogger)logger).Info("######### STARTING ASYNC PREVIEW RENDERING THREAD!");
                    var renderThread = new System.Threading.Thread(PerformViewsetPreviewImageRendering)
                    {
                        Name = "ForegroundIconRenderingThread"
                    };
                    // The apartment state must be set before Start, as the thread API requires.
                    renderThread.SetApartmentState(System.Threading.ApartmentState.STA);
                    // The tuple carries all five arguments through the single object parameter of
                    // the parameterized thread start.
                    renderThread.Start(
                        new Tuple<ILogger, IScanModel, ILocker, Func<IProgressSequence>, IWorkflowManager>((ILogger)logger, (IScanModel)scanModel, (ILocker) locker, progressSequenceFactory, (IWorkflowManager) workflowManager));
                }
            }
            catch (Exception ex)
            {
                ((ILogger) logger).Error($"CreateViewsetPreviewImageAsync failed due to an error: {ex.Message}");
            }
        }

        /// <summary>
        /// The attribute marks this method for mapper initialization; the four map definitions are
        /// registered in order V1 to V4.
        /// </summary>
        [global::VelnoLin.Tools.TypeMapping.MapperInitializationAttribute]
        private static void InitializeMapper()
        {
            DefineMapV1();
            DefineMapV2();
            DefineMapV3();
            DefineMapV4();
        }
    }
}
