/*
 * Turns media summaries into light-desk tree nodes and media frames, adds frames and placeholders
 * to the workspace with progress reporting, and handles maximizing a single frame.
 * CreateInitialTreeNodesOnAdd stores expanded viewset data on new nodes, and CreateFrames later
 * reads that data to build frames and layout constraints and then swaps it for the plain viewset.
 * DoAdd drives the add: it caches the visible size, adds placeholders before frames so one running
 * count covers both, and then selects the last added frame. DoMaximizeFrame records the restore
 * geometry and watches raster frames for rotation changes, which
 * HandleRotationUpdateOfMaximizedFrame reacts to.
 */
namespace Evvovik.Business.MediaDisplay
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Threading;
    using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
    using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
    using VelnoLin.Business.Model.Contracts.Events;
    using VelnoLin.Infrastructure.Core.Exceptions;
    using VelnoLin.Tools;
    using VelnoLin.Tools.Extensions;
    using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
    using VelnoLin.Tools.Extensions.Progress.Contracts;
    using Evvovik.MediaDisplay.Resources.Properties;
    using Evvovik.Sidexis.Business.Common.Contracts;
    using Evvovik.Sidexis.Business.Common.Contracts.LightDesk;
    using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
    using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
    using Evvovik.Sidexis.Business.Common.MediaWorkspace;
    using Evvovik.Sidexis.Common.Resources.Properties;

    using VelnoLin.Tools.Extensions.Events;

    using Evvovik.Presentation.MediaDisplay.Contracts;

    /// <summary>
    /// Provides the base implementation of a Sidexis LightDesk media workspace.
    /// </summary>
    public partial class LightDeskWorkspaceModel : DynamicMediaWorkspaceBase, ILightDeskWorkspaceModel
    {
        #region ILightDeskWorkspaceModel

        /// <summary>
        /// Creates the frames and layout constraints from the specified tree nodes.
        /// </summary>
        /// <param name="treeNodes">The tree nodes.</param>
        /// <param name="expandedViewsets">The expanded viewsets.</param>
        /// <returns>Returns the frames.</returns>
        private List<IMediaFrameModel> CreateFrames(ICollection<TreeNode<LightDeskMediaData>> treeNodes, out IList<ExpandedViewset> expandedViewsets)
        {
            expandedViewsets = new List<ExpandedViewset>();

            var frames = new List<IMediaFrameModel>();

            // The first list holds nodes whose data represents a viewset; these are expanded into
            // several frames below, while the second list gets one frame per node.
            var nonViewsetTreeNodes = treeNodes.Where(treeNode => treeNode.Data.RepresentsViewset()).ToList();
            var viewsetTreeNodes = treeNodes.Where(treeNode => !treeNode.Data.RepresentsViewset()).ToList();

            foreach (var treeNode in nonViewsetTreeNodes)
            {
                // Filter out all temporary "real" media (e.g. created by PlaceholderMedia), so those won't get added to the light desk.
                var leaves = treeNode.GetLeaves().Where(leaf => !leaf.Data.RepresentsPlaceholder() && leaf.Data.Model != null).ToList();
                var frame = CreateFrames(leaves.Select(leaf => leaf.Data.Model).ToList());
                // This entry is put there by CreateInitialTreeNodesOnAdd for viewsets that could
                // be expanded.
                var expandedViewset = (ExpandedViewset)treeNode.Data.AdditionalData[KeyAdditionalDataExpandedViewset];

                expandedViewsets.Add(expandedViewset);

                // Pairs each frame with the viewset constraint whose ItemGuid equals the frame's
                // media root Guid, and re-keys the bounding box to the frame's own Guid. For
                // example, a frame for media G gets the box from the constraint whose ItemGuid is
                // G. Frames without a matching constraint get none.
                var layoutConstraints = frame.Join(expandedViewset.MediaConstraints, f => f.MediaRoot.Guid, constraint => constraint.Value.ItemGuid, (f, constraint) => new LayoutConstraint(f.Guid, constraint.Value.BoundingBox)).ToList();

                foreach (var leaf in leaves)
                {
                    // SingleOrDefault throws if two frames share the leaf's media Guid. Leaves
                    // without a frame also end up with no constraint on the next line.
                    leaf.Data.Frame = frame.SingleOrDefault(f => f?.MediaRoot?.Guid == leaf.Data.Model.Guid);
                    leaf.Data.Constraint = layoutConstraints.SingleOrDefault(constraint => constraint?.ItemGuid == leaf.Data.Frame?.Guid);

                    if (leaf.Data.Frame != null)
                    {
                        frames.Add(leaf.Data.Frame);
                    }
                }

                // Filter out constraint-related placeholder leaves created by temporary "real" media (e.g. PlaceholderMedia).
                leaves.RemoveAll(leaf => leaf.Data.Frame == null);

                // The node keeps only the plain viewset from here on; the expanded form leaves the
                // node and is returned to the caller through expandedViewsets.
                treeNode.Data.AdditionalData[KeyAdditionalDataViewset] = expandedViewset.Viewset;
                treeNode.Data.AdditionalData.Remove(KeyAdditionalDataExpandedViewset);
            }

            foreach (var treeNode in viewsetTreeNodes)
            {
                // Each node gets its own frame from its single model.
                var frame = CreateFrames(new List<IMediaBaseModel> { treeNode.Data.Model });

                treeNode.Data.Frame = frame.SingleOrDefault(f => f?.MediaRoot?.Guid == treeNode.Data.Model.Guid);

                if (treeNode.Data.Frame != null)
                {
                    frames.Add(treeNode.Data.Frame);
                }
            }

            // Filter out constraint-related placeholder leaves created by temporary "real" media (e.g. PlaceholderMedia).
            viewsetTreeNodes.RemoveAll(treeNode => treeNode.Data.Frame == null);

            return frames;
        }

        /// <summary>
        /// Builds one new node per container and maps it back to its source container. A viewset
        /// container whose viewset cannot be expanded is dropped. A container that is not a
        /// viewset, or whose Info is null, is kept as a plain node.
        /// </summary>
        private IDictionary<TreeNode<LightDeskMediaData>, IMediaSummaryContainer> CreateInitialTreeNodesOnAdd(IEnumerable<IMediaSummaryContainer> mediaSummaryContainers)
        {
            var initialTreeNodes = new Dictionary<TreeNode<LightDeskMediaData>, IMediaSummaryContainer>();

            foreach (var container in mediaSummaryContainers)
            {
                var treeNode = new TreeNode<LightDeskMediaData>
                {
                    Data = new LightDeskMediaData()
                };

                var viewsetContainer = container as IViewsetContainer;
                if (viewsetContainer?.Info != null)
                {
                    var expandedViewset = TryExpandViewset(viewsetContainer.Info.Guid);

                    if (expandedViewset != null)
                    {
                        treeNode.Data.AdditionalData[KeyAdditionalDataExpandedViewset] = expandedViewset;
                        initialTreeNodes.Add(treeNode, container);
                    }
                }
                else
                {
                    initialTreeNodes.Add(treeNode, container);
                }
            }

            return initialTreeNodes;
        }

        #region Instance Methods

        /// <summary>
        /// Adds the frames and placeholders and returns only the frames that were actually added.
        /// Layout is applied when the caller asks for it or when AutoRequestLayout is set.
        /// </summary>
        private IList<IMediaFrameModel> DoAdd(
            ICollection<IMediaFrameModel> frames,
            ICollection<IPlaceholderModel> placeholders,
            Point anchor,
            bool centeredAnchor,
            bool setProperties,
            bool enforceLayout)
        {
            Logger.DebugFormat($"{nameof(DoAdd)} called with {frames.Count} frames and {placeholders.Count} placeholders.");

            PerformMaximizeFrame(null);

            var isAutoLayoutRequired = enforceLayout || AutoRequestLayout;

            // Cache the current visible size, which is used in DoPublishedAdd().
            var visibleSize = VisibleSize;

            var addedFrames = DoPublishedAdd(frames, placeholders, visibleSize, anchor, centeredAnchor, isAutoLayoutRequired, false, setProperties);

            // If nothing was added, the current placeholder and current frame stay as they were.
            if (!addedFrames.Any())
            {
                return addedFrames;
            }

            // A successful add moves the selection to the last added frame and clears any
            // placeholder selection.
            CurrentPlaceholder = null;
            CurrentMediaFrame = addedFrames.Last();

            return addedFrames;
        }

        private void DoMaximizeFrame(IMediaFrameModel frame)
        {
            // The restore info is captured before the frame is resized, so it still holds the
            // pre-maximize geometry.
            RestoreMaximizedFrameInfo = new MaximizedFrameInfo(frame);

            if (frame is IMediaFrameRasterImageModel rasterFrame)
            {
                // For raster frames, a change to AccomodatedRotation while maximized triggers
                // HandleRotationUpdateOfMaximizedFrame.
                MaximizedFrameChangeListener.Attach(rasterFrame, item => item.AccomodatedRotation, () =>
                {
                    HandleRotationUpdateOfMaximizedFrame(rasterFrame);
                });
            }

            // The frame fills the whole protected visible area from the origin.
            frame.Width = ProtectedVisibleSize.Width;
            frame.Height = ProtectedVisibleSize.Height;
            frame.X = 0;
            frame.Y = 0;
            frame.Adapt(FrameAdaptMode.MaximizeFrame);
            ProtectedMaximizedFrame = frame;

            // Invoke OnPropertyChanged() on a different thread, so the UI doesn't block.
            Task.Factory.StartNew(() => RaisePropertyChanged("MaximizedFrame"));
        }

        /// <summary>
        /// The progress total is frames plus placeholders. Placeholders are processed first, and
        /// their count carries on into the frames. For example, with 2 placeholders and 3 frames
        /// the total is 5: placeholders report 1 and 2, and frames report 3, 4 and 5.
        /// </summary>
        private IList<IMediaFrameModel> DoPublishedAdd(ICollection<IMediaFrameModel> frames, ICollection<IPlaceholderModel> placeholders, Size visibleSize, Point anchor, bool centeredAnchor, bool applyAutoLayout, bool isViewsetUpate, bool setProperties)
        {
            using (var progress = ProgressSequenceFactory())
            {
                progress.PublishStart(Evvovik.Sidexis.Common.Resources.Properties.Resources.Progress_PreparingDisplay, 0, 0, frames.Count + placeholders.Count);

                var count = DoPublishedAddForPlaceholders(progress, placeholders, visibleSize, anchor, centeredAnchor, applyAutoLayout, isViewsetUpate, setProperties);

                // The placeholder count is also passed to PrepareFrameOnAdd, so frame positioning
                // continues after the placeholders.
                return DoPublishedAddForFrames(progress, frames, visibleSize, anchor, centeredAnchor, applyAutoLayout, isViewsetUpate, setProperties, count);
            }
        }

        private IList<IMediaFrameModel> DoPublishedAddForFrames(IProgressSequence progress, IEnumerable<IMediaFrameModel> frames, Size visibleSize, Point anchor,
            bool centeredAnchor, bool applyAutoLayout, bool isViewsetUpate, bool setProperties, int count)
        {
            // Finalize all media frames that represent "real" media.
            var addedFrames = new List<IMediaFrameModel>();

            // Iterates a snapshot of the sequence rather than the live sequence.
            foreach (var frame in frames.ToList())
            {
                try
                {
                    PrepareFrameOnAdd(frame, visibleSize, anchor, count, centeredAnchor, applyAutoLayout, isViewsetUpate, setProperties);
                    MediaFramesInternal.Add(frame);

                    // A frame counts as added only if MediaFramesInternal actually holds it after
                    // the Add.
                    if (MediaFramesInternal.Contains(frame))
                    {
                        addedFrames.Add(frame);
                    }
                }
                catch (OwsBaseException exception)
                {
                    // Show error dialog.
                    Logger.Error($"Couldn't prepare frame for media root with ID={frame.MediaRoot.Guid}.", exception);

                    // Only OwsBaseException is handled here: the failing frame is logged, reported
                    // to the user and skipped. Other exceptions propagate out of the loop.
                    EventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(string.Format(Evvovik.MediaDisplay.Resources.Properties.Resources.ErrDisplayingMedia,
                                                                            frame.MediaRoot.Name, frame.MediaRoot.MediaDescriptor.Category, exception.Message)));
                }
                finally
                {
                    // Progress advances for every frame, whether it succeeded or failed.
                    progress.PublishProgress(++count);
                }
            }

            return addedFrames;
        }

        private int DoPublishedAddForPlaceholders(IProgressSequence progress, IEnumerable<IPlaceholderModel> placeholders, Size visibleSize, Point anchor, bool centeredAnchor,
            bool applyAutoLayout, bool isViewsetUpate, bool setProperties)
        {
            // The returned count includes placeholders that failed to prepare, so frame progress
            // and positioning still start after all placeholders.
            var count = 0;
            var addedPlaceholders = new List<IPlaceholderModel>();

            // Finalize all media frames that represent placeholders.
            foreach (var placeholder in placeholders)
            {
                try
                {
                    PreparePlaceholderOnAdd(placeholder, visibleSize, anchor, count, centeredAnchor, applyAutoLayout, isViewsetUpate, setProperties);
                    addedPlaceholders.Add(placeholder);
                }
                catch (OwsBaseException exception)
                {
                    Logger.Error($"Couldn't prepare placeholder with identifiable ID={placeholder.Guid}.", exception);
                }
                finally
                {
                    progress.PublishProgress(++count);
                }
            }

            // Ok, internal representation is upToDate now, so actually apply changes.
            if (addedPlaceholders.Any())
            {
                // Successful placeholders are added to ProtectedPlaceholders in one batch after
                // all of them are prepared, never one at a time.
                ProtectedPlaceholders.AddRange(addedPlaceholders);
            }

            return count;
        }

        /// <summary>
        /// Replaces a width or height that is almost zero with the shared minimum, checking each
        /// dimension on its own. For example, a 0 x 120 frame becomes MinMediaFrameWidth x 120.
        /// </summary>
        private void FixIncorrectLayoutSizes(IEnumerable<IMediaFrameModel> frames)
        {
            frames.Where((frame) => FloatingPointExtensions.AlmostEqual(frame.Width, 0) || FloatingPointExtensions.AlmostEqual(frame.Height, 0)).ForEach((frame) =>
            {
                Logger.Error($"Replacing incorrect frame size from light desk auto layout for frame {frame}");

                if (FloatingPointExtensions.AlmostEqual(frame.Width, 0))
                {
                    frame.Width = SharedProperties.MinMediaFrameWidth;
                }

                if (FloatingPointExtensions.AlmostEqual(frame.Height, 0))
                {
                    frame.Height = SharedProperties.MinMediaFrameHeight;
                }
            });
        }

        /// <summary>
        /// Walks the whole RepresentationTree and collects every node that represents a viewset.
        /// </summary>
        private IEnumerable<TreeNode<LightDeskMediaData>> GetViewsetContainers()
        {
            var viewsetContainers = new List<TreeNode<LightDeskMediaData>>();

            RepresentationTree.Traverse((treeNode, input, output) =>
            {
                if (treeNode.Data.RepresentsViewset())
                {
                    viewsetContainers.Add(treeNode);
                }
            }, viewsetContainers, viewsetContainers);

            return viewsetContainers;
        }

        /// <summary>
        /// Same walk as above, but keeps only viewset nodes whose model Guid equals the payload's
        /// ViewsetScanGuid.
        /// </summary>
        private IList<TreeNode<LightDeskMediaData>> GetViewsetContainers(ViewsetChangedPayload payload)
        {
            var viewsetContainers = new List<TreeNode<LightDeskMediaData>>();

            RepresentationTree.Traverse((treeNode, input, output) =>
            {
                if (treeNode.Data.RepresentsViewset() && treeNode.Data.Model.Guid == payload.ViewsetScanGuid)
                {
                    viewsetContainers.Add(treeNode);
                }
            }, viewsetContainers, viewsetContainers);

            return viewsetContainers;
        }

        /// <summary>
        /// Applies the same viewset-and-Guid test to a single node and appends it to the given list
        /// if it matches.
        /// </summary>
        private void CollectViewsetScanNode(TreeNode<LightDeskMediaData> treeNode, List<TreeNode<LightDeskMediaData>> outputViewsetContainers, ViewsetChangedPayload payload)
        {
            if (treeNode.Data.RepresentsViewset() && treeNode.Data.Model.Guid == payload.ViewsetScanGuid)
            {
                outputViewsetContainers.Add(treeNode);
            }
        }

        /// <summary>
        /// Swaps the stored restore width and height so a restored frame follows the new
        /// orientation. The frame is then adapted again and resized to the current VisibleSize.
        /// </summary>
        private void HandleRotationUpdateOfMaximizedFrame(IMediaFrameModel frame)
        {
            var oldWidth = RestoreMaximizedFrameInfo.Width;
            RestoreMaximizedFrameInfo.Width = RestoreMaximizedFrameInfo.Height;
            RestoreMaximizedFrameInfo.Height = oldWidth;
            frame.Adapt(FrameAdaptMode.MaximizeFrame);
            frame.Width = VisibleSize.Width;
            frame.Height = VisibleSize.Height;
        }
        #endregion

        #endregion
    }
}
