using System;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.MediaDisplay.Model
{
    public partial class LightDeskWorkspaceModel
    {
        #region Methods

        /// <summary>
        ///     Performs the rendering of a preview image for a media scan.
        /// </summary>
        /// <param name="state">A tuple containing the following data:
        /// <br />- An ILogger (maybe null), for logging detail information
        /// <br />- An IScanModel (not null)
        /// <br />- An ILocker (maybe null), for synchronizing the preview image rendering
        /// <br />- A Func&lt;IProgressSequence&gt; (maybe null), for returning a progress sequence for publishing progress information on preview image rendering
        /// <br />- An IWorkflowManager (maybe null), for preventing the closing while the preview image is rendered
        /// <br />
        /// </param>
        /// <remarks>
        ///     When the given media scan is within a viewset, a discrimination between concurrent viewset preview image rendering threads is required, as otherwise a
        ///     .NET CLR crash may occur due to memory problems.
        ///     Thus, in such a viewset preview image scenario, a pessimistic locking technique is used for locking against concurrent viewset preview image rendering for the concerned
        ///     viewset.
        /// </remarks>
        private static void PerformViewsetPreviewImageRendering(object state)
        {
            // A state of any other type gives null here, and the scan check below then ends the
            // method with a warning.
            var stateTuple = state as Tuple<ILogger, IScanModel, ILocker, Func<IProgressSequence>, IWorkflowManager>;
            
            // Logger may be null
            var logger = state is Tuple<ILogger, IScanModel, ILocker, Func<IProgressSequence>, IWorkflowManager> nonNullStateTuple ? nonNullStateTuple.Item1 : null;

            // Scan won't be null
            var scan = stateTuple?.Item2;

            // Locker may be null
            var locker = stateTuple?.Item3;

            // Progress sequence may be null
            var progressSequenceFactory = stateTuple?.Item4;
            
            var workflowManager = stateTuple?.Item5;

            // This returns before LockClosing, so no LockClosingRelease is owed on this path.
            if (scan == null)
            {
                logger?.Warn("Creating/Refreshing of the preview image for the concerned viewset has not been executed, as the given scan model is null.");
                return;
            }

            try
            {
                // Closing stays blocked until the outer finally releases it, whether the render
                // succeeds, is skipped or fails.
                workflowManager?.LockClosing();
                ILockContainer scanLock = null;

                if (locker != null)
                {
                    // It is important to lock on the id of the viewset root node, as multiple viewsets may be displayed simultaneously 
                    // in a light desk for which of course the rendering must not be synchronized at all. All light desk viewsets are placed 
                    // as children onto the LightDeskScanNode (CreatedDateTime = null), thus the id of the LightDeskScanNode 
                    // must not be used for locking.
                    LockRequest lockRequest = new LockRequest(((IIdentifyable) scan).Guid, LockLevel.Preemptive, LockType.Shared, scan.RootNode.GetViewsetContainerNode()?.Guid);
                    // The lock is shared and keyed on the viewset container guid, so only renders
                    // of the same viewset contend. A refused lock surfaces as the LockException
                    // handled below, and the render is then skipped.
                    scanLock = (ILockContainer) locker.ExecuteWithLock(lockRequest);
                }

                try
                {
                    logger?.Finest("Viewset Scan rendering lock acquired: Guid = " + ((IIdentifyable) scan).Guid);
                    var progressSequence = progressSequenceFactory.Invoke();
                    try
                    {
                        progressSequence.PublishStatus("Rendering Viewset Preview...", 0);

                        // The preview state is refreshed first so that the two checks below read
                        // current flags.
                        scan.RefreshPreviewState();
                        if (scan.IsForcePreviewImageUpdate() && scan.IsPreviewRenderingRequired())
                        {
                            progressSequence.PublishStatus(10);
                            scan.RenderPreview();

                            logger?.Finest("Creating/Refreshing of the preview image for the concerned viewset has been finished successfully.");
                        }

                        progressSequence.PublishEnd(100);
                    }
                    finally
                    {
                        progressSequence?.Dispose();
                    }
                }
                finally
                {
                    // The lock is released in finally so that an exception from rendering or from
                    // publishing progress cannot leave the viewset locked.
                    scanLock?.Dispose();
                }
            }
            catch (LockException)
            {
                logger?.Finest("Viewset preview image rendering skipped Due to concurrent rendering attempt!");
            }
            catch (ThreadAbortException tae)
            {
                // Without ResetAbort the abort would be raised again at the end of this catch.
                // With it, the thread continues after logging.
                Thread.ResetAbort();
                logger?.SevereException("Creating/Refreshing of the preview image for the concerned viewset failed due to a thread abort exception. Thread abortion has been reset.", tae);
            }
#pragma warning disable CA1031
            catch (Exception e)
            {
                logger?.SevereException("Creating/Refreshing of the preview image for the concerned viewset failed due to an exception.", e);
#pragma warning restore CA1031
            }
            finally
            {
                workflowManager?.LockClosingRelease();
            }
        }

        /// <summary>
        /// Waits until the given event is signaled and afterwards delays the current thread for a time span which depends on the
        /// number of frames added to the workspace.
        /// </summary>
        /// <param name="frameCount">The number of frames which are added to the workspace (no matter which source).</param>
        /// <param name="viewsetPreviewReadyToRenderEvent">Wait handle which is signaled when the viewset previews can be rendered.</param>
        private static void WaitForExecution(int frameCount, object viewsetPreviewReadyToRenderEvent)
        {
            ((WaitHandle)viewsetPreviewReadyToRenderEvent).WaitOne();

            if (frameCount > 0)
            {
                // Integer division makes the delay grow in steps of four frames. One to three
                // frames wait 4000 ms, and ten frames wait 4000 + 2 * 2000 = 8000 ms.
                System.Threading.Thread.Sleep(4000 + frameCount / 4 * 2000);
            }
            else
            {
                // Zero or a negative count falls back to a fixed 5000 ms wait.
                System.Threading.Thread.Sleep(5000);
            }
        }


        IEnumerable<IMediaFrameModel> AddCopiedFrames(IList<IMediaFrameModel> copiedFrames, bool enforceLayout)
        {
            var treeNodes = copiedFrames.Select(f => f.RootNode).ToList();
            // Distinct passes each parent model only once to PreAdd and to the acquisition check,
            // even when several copied frames share it.
            var newParentModels = copiedFrames.Select(f => f.MediaBaseModel).Distinct().ToList();

            var instanceExtension = InstanceExternalDependency;
            instanceExtension?.PreAdd(newParentModels);

            var additionData = new LightDeskWorkspaceModelAddMediaData
            {
                Frames = copiedFrames,
                ApplyAutoLayout = enforceLayout
            };

            IList<IMediaFrameModel> addedFrames = PerformAddFrames(treeNodes, additionData);
            // The acquisition check runs only after the frames have been added.
            MediaCheck.CheckAcquisitionWasInterrupted(newParentModels);

            instanceExtension?.PostAdd(addedFrames);
            return addedFrames;
        }

        void ApplyLayout(Size workspaceSize)
        {
            // The frames are copied into one list so that Layout and FixIncorrectLayoutSizes work
            // on the same set.
            var frames = MediaFrames.ToList();

            ProtectedLayoutTemplate.Layout(frames, ProtectedPlaceholders.ToList(), LayoutConstraints.ToList(), workspaceSize);
            FixIncorrectLayoutSizes(frames);

            // The with expression builds a new layout state with only LayoutApplied changed and
            // leaves the other values as they were.
            UpdateLayoutState(layoutState => layoutState with { LayoutApplied = true });
        }

        /// <summary>
        ///     Calculates the auto layout buffer size. When a single stack is displayed without placeholders, the buffer
        ///     depends on the visible size and the current zoom level; in all cases it is at least the default buffer
        ///     of the corresponding direction.
        /// </summary>
        Size CalculateAutoLayoutBuffer()
        {
            // The buffered Size to return
            var bufferSize = new Size(0, 0);

            // The count check guarantees that index 0 exists before the stack media type is read.
            if (base.MediaFrames.Count() == 1 &&
                Placeholders.Count == 0 &&
                MediaTypeUtil.IsStack(base.MediaFrames[0].ScanModel.MediaType))
            {
                // The buffer shrinks as zoom grows. At zoom 50 the factor is 0.9 * 0.5 = 0.45, so
                // a visible width of 1000 gives 450. At zoom 100 or more the factor is 0, so the
                // defaults below apply.
                double factor = 0.9 * Math.Max(0, 1 - ZoomControl.CurrentZoomLevel / 100d);
                bufferSize.Width = ProtectedVisibleSize.Width * factor;
                bufferSize.Height = ProtectedVisibleSize.Height * factor;
            }

            // Whatever the zoom gives, each direction is never smaller than its default buffer.
            bufferSize.Width = Math.Max(DefaultAutoLayoutBufferXDirection, bufferSize.Width);

            bufferSize.Height = Math.Max(DefaultAutoLayoutBufferYDirection, bufferSize.Height);

            return bufferSize;
        }

        /// <summary>
        ///     Adds the specified node to the output list when it represents the viewset
        ///     described by the given payload.
        /// </summary>
        /// <param name="treeNode">Candidate root node to be checked as root of the viewset scan subtree.</param>
        /// <param name="outputViewsetContainers">Collects corresponding viewset subtree root nodes.</param>
        /// <param name="payload">Describes the viewset changed event payload data.</param>
        void CollectViewsetScanNode(TreeNode<LightDeskMediaData> treeNode, List<TreeNode<LightDeskMediaData>> outputViewsetContainers, ViewsetChangedPayload payload)
        {
            // A node is collected only when it represents a viewset and its model guid equals the
            // guid in the payload.
            if (treeNode.Data.RepresentsViewset() && ((IIdentifyable)treeNode.Data.Model).Guid == payload.ViewsetScanGuid)
            {
                outputViewsetContainers.Add(treeNode);
            }
        }
        #endregion
    }

}
