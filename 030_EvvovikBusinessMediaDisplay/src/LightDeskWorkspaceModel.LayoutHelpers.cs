/*
 * Resizes, reorders and rebuilds the media frames shown on a light desk. Swapping positions inside
 * an expanded viewset works in three steps: GetUpdateTranspositions maps old positions to new
 * ones, CreateSwapUpdateData turns that map into new layout constraints without changing anything,
 * and ExecuteSwapUpdate writes the result into the leaf nodes and the shared constraint
 * collection. RemoveTreeNodes first collects the nodes that match and only then detaches them, and
 * RemoveEmptyViewsetNodes uses it to drop viewset nodes. The instance methods copy or create
 * frames, add them between the external dependency's pre-add and post-add hooks, and run the
 * layout template before advancing the layout state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Shell.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using Evvovik.MediaDisplay.Resources.Properties;
using Evvovik.Sidexis.Business.Common;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.LightDesk;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.Printing;
using Evvovik.Sidexis.Business.Common.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Tools;
using Size = System.Windows.Size;
using Rect = System.Windows.Rect;

namespace Evvovik.Business.MediaDisplay
{
    /// <summary>
    /// Represents a light desk (common media display of different media) in the media workspace. The light desk allows to view media details
    /// (which are inside the viewsets) but not to send them or to add or remove media. This is because all media messages work on the root
    /// media of a viewset. All workspace actions which shall be triggered on the root media of media inside viewsets are routed to the appropriate
    /// button for that media viewset.
    /// </summary>
    public partial class LightDeskWorkspaceModel : DynamicMediaWorkspaceBase, ILightDeskWorkspaceModel
    {
        #region Static Methods

        private static Size CalculateRescaledSize(Size size, double delta)
        {
            // A delta is a relative change, so a delta of -0.25 gives a factor of 0.75 and a delta
            // of 0.5 gives 1.5.
            var scalingFactor = (1.0 + delta);

            // Clamping only applies in the direction of the change. With 200x100 and a factor of
            // 0.4 the result would be 80x40; if the minimums were 100 and 50, the max of 100/200
            // and 50/100 gives 0.5, so the result is 100x50 and both minimums hold. A frame that
            // is already below a minimum can end up with a factor above 1 here.
            if (scalingFactor < 1.0 &&
                (size.Width * scalingFactor < SharedProperties.MinMediaFrameWidth || size.Height * scalingFactor < SharedProperties.MinMediaFrameHeight))
            {
                scalingFactor = Math.Max(
                    SharedProperties.MinMediaFrameWidth / size.Width,
                    SharedProperties.MinMediaFrameHeight / size.Height);
            }
            else if (scalingFactor > 1.0 &&
                     (size.Width * scalingFactor > SharedProperties.MaxMediaFrameWidth ||
                      size.Height * scalingFactor > SharedProperties.MaxMediaFrameHeight))
            {
                // Min of the two ratios picks the larger scale-back, so neither side exceeds its
                // maximum while the aspect ratio is kept.
                scalingFactor = Math.Min(
                    SharedProperties.MaxMediaFrameWidth / size.Width,
                    SharedProperties.MaxMediaFrameHeight / size.Height);
            }
            else if (double.IsNaN(scalingFactor))
                scalingFactor = 1.0;

            return new Size(size.Width * scalingFactor, size.Height * scalingFactor);
        }

        private static Tuple<IDictionary<int, Tuple<int, LayoutConstraint>>, IList<LayoutConstraint>, IList<LayoutConstraint>> CreateSwapUpdateData(
            ExpandedViewset expandedViewset,
            IDictionary<int, TreeNode<LightDeskMediaData>> leaves,
            IEnumerable<KeyValuePair<int, int>> permutation)
        {
            // Keyed by source position; each value pairs the target position with the new
            // constraint for the element moving there.
            var updateData = new Dictionary<int, Tuple<int, LayoutConstraint>>();
            var removedLayoutConstraints = new List<LayoutConstraint>();
            var addedLayoutConstraints = new List<LayoutConstraint>();

            // Each pair moves the leaf at Key to position Value. Only element1's old constraint is
            // queued for removal; element2's constraint is replaced when element2 appears as a Key
            // in its own pair.
            foreach (var transposition in permutation)
            {
                var element1 = leaves[transposition.Key];
                // The target position may have no leaf, for example an empty slot, so element2 can
                // be null.
                var element2 = leaves.ContainsKey(transposition.Value) ? leaves[transposition.Value] : null;
                var element1Constraint = element1.Data.Constraint;
                var element2Constraint = element2?.Data.Constraint;

                Guid element1Guid;

                if (element1Constraint == null)
                {
                    // A leaf without a constraint is identified by its placeholder or frame Guid,
                    // so the new constraint applies to the same item.
                    element1Guid = element1.Data.RepresentsPlaceholder() ? element1.Data.Placeholder.Guid : element1.Data.Frame.Guid;
                }
                else
                {
                    removedLayoutConstraints.Add(element1Constraint);
                    element1Guid = element1Constraint.ItemGuid;
                }

                // The target box is a copy of element2's box when it has one. Otherwise it comes
                // from the expanded viewset's media constraints for that position, or from its
                // placeholder constraints. If the position is in neither, the indexer throws.
                var element2BoundingBox = element2Constraint == null
                    ? expandedViewset.MediaConstraints.ContainsKey(transposition.Value)
                        ? expandedViewset.MediaConstraints[transposition.Value].BoundingBox
                        : expandedViewset.PlaceholderConstraints[transposition.Value].BoundingBox
                    : new Rect(element2Constraint.BoundingBox.Location, element2Constraint.BoundingBox.Size);

                var layoutConstraint = new LayoutConstraint(element1Guid, element2BoundingBox);

                addedLayoutConstraints.Add(layoutConstraint);
                updateData.Add(transposition.Key, new Tuple<int, LayoutConstraint>(transposition.Value, layoutConstraint));
            }

            // Nothing has been changed yet; ExecuteSwapUpdate applies this tuple.
            return new Tuple<IDictionary<int, Tuple<int, LayoutConstraint>>, IList<LayoutConstraint>, IList<LayoutConstraint>>(updateData, removedLayoutConstraints, addedLayoutConstraints);
        }

        private static void ExecuteSwapUpdate(ICollection<LayoutConstraint> layoutConstraints, IDictionary<int, TreeNode<LightDeskMediaData>> leaves, Tuple<IDictionary<int, Tuple<int, LayoutConstraint>>, IList<LayoutConstraint>, IList<LayoutConstraint>> updateData)
        {
            // The leaves dictionary keeps its old keys. The new position is only recorded in the
            // node data.
            foreach (var updateDataItem in updateData.Item1)
            {
                // The order position in AdditionalData is always updated. Placeholders also carry
                // their own OrderPosition, which is set below so the two match.
                leaves[updateDataItem.Key].Data.AdditionalData[KeyAdditionalDataOrderPosition] = updateDataItem.Value.Item1;

                if (leaves[updateDataItem.Key].Data.RepresentsPlaceholder())
                {
                    leaves[updateDataItem.Key].Data.Placeholder.OrderPosition = updateDataItem.Value.Item1;
                }

                leaves[updateDataItem.Key].Data.Constraint = updateDataItem.Value.Item2;
            }

            // Old constraints are taken out of the shared collection before the new ones go in, so
            // it ends with one constraint per moved item.
            foreach (var removedElement in updateData.Item2)
            {
                layoutConstraints.Remove(removedElement);
            }

            layoutConstraints.AddRange(updateData.Item3);
        }

        private static IDictionary<int, int> GetUpdateTranspositions(TreeNode<LightDeskMediaData> viewsetContainer, ExpandedViewset expandedViewset, IDictionary<int, TreeNode<LightDeskMediaData>> leaves, out IList<TreeNode<LightDeskMediaData>> outdatedTreeNodes)
        {
            // Leaves whose media no longer exists in the expanded viewset are reported through
            // this list; they get no entry in the returned map.
            outdatedTreeNodes = new List<TreeNode<LightDeskMediaData>>();
            var transposition = new Dictionary<int, int>();

            object viewsetObject;
            IDictionary<int, Guid> orderPositionBasedGuids;

            // When the container holds a viewset DTO, its view boxes define the positions. Null
            // boxes and boxes without an image are skipped, and two boxes with the same
            // OrderPosition would make ToDictionary throw.
            if (viewsetContainer.Data.AdditionalData.TryGetValue(KeyAdditionalDataViewset, out viewsetObject))
            {
                orderPositionBasedGuids = ((ViewsetDto) viewsetObject).ViewBoxes
                    .Where(viewBox => viewBox != null && Guid.Empty != viewBox.AssociatedImageGuid)
                    .ToDictionary(viewBox => viewBox.OrderPosition, viewBox => viewBox.AssociatedImageGuid);
            }
            else
            {
                // Without a DTO, the leaf keys serve as positions and only leaves that have a
                // model take part.
                orderPositionBasedGuids = leaves.Where(leaf => leaf.Value.Data?.Model != null).ToDictionary(leaf => leaf.Key, leaf => leaf.Value.Data.Model.Guid);
            }

            foreach (var orderPositionBasedGuid in orderPositionBasedGuids)
            {
                // The media is found by Guid. The map entry runs from the old position to the key
                // of that media in the expanded viewset.
                var mediaSummaryContainers = expandedViewset.Media.Where(item => item.Value.Info.Guid == orderPositionBasedGuid.Value).ToList();

                if (mediaSummaryContainers.Any())
                {
                    var mediaSummaryContainer = mediaSummaryContainers[0];

                    // One Guid occurring twice would make the mapping ambiguous, so this is
                    // rejected as invalid data.
                    if (mediaSummaryContainers.Count > 1)
                    {
                        throw new OwsInvalidDataException($"The viewset with id {expandedViewset.ScanModel.Id} contains the media summary data with id {mediaSummaryContainer.Value.Info.Guid} more than once.");
                    }

                    transposition.Add(orderPositionBasedGuid.Key, mediaSummaryContainer.Key);
                }
                else
                {
                    // No match means the media was removed, so every leaf showing that Guid is
                    // marked outdated.
                    outdatedTreeNodes.AddRange(leaves.Values.Where(leaf => leaf.Data.Model?.Guid == orderPositionBasedGuid.Value));
                }
            }

            return transposition;
        }

        private static void RemoveEmptyViewsetNodes(TreeNode<LightDeskMediaData> rootNode)
        {
            // Matches whose parent is null are removed from the one-element list built here rather
            // than from a tree, so the root node itself stays in place.
            RemoveTreeNodes(new List<TreeNode<LightDeskMediaData>> {rootNode}, treeNode => treeNode.Data.RepresentsViewset() && ViewsetContainsOnlyPlaceHolders(treeNode));
        }

        /// <summary>
        /// Determines whether the given viewset contains only place holders.
        /// </summary>
        /// <param name="viewsetNode">The viewset node.</param>
        /// <returns><value>true</value> if all viewset children in the tree node are place holder, otherwise <value>false</value>.</returns>
        /// <remarks>
        /// If the given viewset has no children <value>true</value> will be returned as well.
        /// </remarks>
        public static bool ViewsetContainsOnlyPlaceHolders(TreeNode<LightDeskMediaData> viewsetNode)
        {
            // No children counts as only placeholders.
            var viewsetContainsOnlyPlaceHolders = true;

            if (viewsetNode.Children.Any())
            {
                // IsPlaceHolderTreeNode returns true for a child whose data is not a placeholder.
                // The result is therefore true when no child carries non-placeholder data, and
                // children with null data do not make it false.
                viewsetContainsOnlyPlaceHolders = !viewsetNode.Children.Where(IsPlaceHolderTreeNode).Any();
            }

            return viewsetContainsOnlyPlaceHolders;
        }

        /// <summary>
        /// Determines whether the specified tree node holds data that does not represent a place holder.
        /// </summary>
        /// <param name="treeNode">The tree node.</param>
        /// <returns><value>true</value> if the node has data which is not a place holder, otherwise <value>false</value>.</returns>
        public static bool IsPlaceHolderTreeNode(TreeNode<LightDeskMediaData> treeNode)
        {
            // Null data gives false, as does placeholder data.
            return treeNode.Data != null && !treeNode.Data.RepresentsPlaceholder();
        }

        private static IEnumerable<TreeNode<LightDeskMediaData>> RemoveTreeNodes(ICollection<TreeNode<LightDeskMediaData>> treeNodes, Predicate<TreeNode<LightDeskMediaData>> predicate)
        {
            // Matches are collected with their parents first and detached afterwards, so the tree
            // is not changed while Traverse walks it. Adding the same node twice would throw.
            var nodesToRemove = new Dictionary<TreeNode<LightDeskMediaData>, TreeNode<LightDeskMediaData>>();

            foreach (var node in treeNodes)
            {
                // The lambda ignores its input and output arguments and writes into nodesToRemove
                // through the closure.
                node.Traverse<Dictionary<TreeNode<LightDeskMediaData>, TreeNode<LightDeskMediaData>>, Dictionary<TreeNode<LightDeskMediaData>, TreeNode<LightDeskMediaData>>>((current, input, output) =>
                {
                    if (predicate(current))
                    {
                        nodesToRemove.Add(current, current.Parent);
                    }
                }, nodesToRemove, nodesToRemove);
            }

            foreach (var nodeWithParent in nodesToRemove)
            {
                // A node without a parent can only be removed from the passed collection itself.
                if (nodeWithParent.Value == null)
                {
                    treeNodes.Remove(nodeWithParent.Key);
                }
                else
                {
                    nodeWithParent.Value.Remove(nodeWithParent.Key);
                }
            }

            return treeNodes;
        }
        #endregion


        #region Methods

        private IEnumerable<IMediaFrameModel> AddCopiedFrames(ICollection<IMediaFrameModel> copiedFrames, bool enforceLayout)
        {
            // Model is set to the frame's media root, so each node refers to the media the copied
            // frame shows.
            var treeNodesToAdd = copiedFrames
                .Select(frame => new TreeNode<LightDeskMediaData> {Data = new LightDeskMediaData {Frame = frame, Model = frame.MediaRoot}})
                .ToList();

            // Distinct ensures each media root is reported once even when several copied frames
            // share it.
            var mediaInfoList = copiedFrames.Select(frame => frame.MediaRoot).Distinct().ToList();

            // The dependency is read once so PreAdd and PostAdd are called on the same instance.
            var externalDependency = InstanceExternalDependency;

            externalDependency?.PreAdd(mediaInfoList);

            // All copies are added at the origin; the layout decides their final place.
            var addedFrames = PerformAddFrames(treeNodesToAdd, copiedFrames, new Point(0, 0), false, false, enforceLayout);

            // The interruption check runs after the frames are added and before PostAdd is told
            // about them.
            MediaCheck.CheckAcquisitionWasInterrupted(mediaInfoList);

            externalDependency?.PostAdd(addedFrames);

            return addedFrames;
        }

        private void ApplyLayout(Size workspaceSize)
        {
            // The frames list is kept so FixIncorrectLayoutSizes corrects the same frames the
            // template laid out.
            var mediaFramesList = MediaFrames.ToList();
            ProtectedLayoutTemplate.Layout(
                mediaFramesList,
                ProtectedPlaceholders.ToList(),
                LayoutConstraints.ToList(),
                workspaceSize);

            FixIncorrectLayoutSizes(mediaFramesList);

            // A finished pass becomes Completed. A pass during which another layout was requested
            // goes back to Requested so that request is not lost. Any other state is left
            // unchanged.
            UpdateLayoutState(
                state => LayoutState.InProgress == state ? LayoutState.Completed :
                    LayoutState.InProgressAndRequestedAgain == state ? LayoutState.Requested :
                    state);
        }

        /// <summary>
        /// Clones the complete media frames including annotations from the given list of ones.
        /// </summary>
        /// <param name="framesToAdd">The frames to add.</param>
        /// <returns>A copy of the given media frame list.</returns>
        private ICollection<IMediaFrameModel> CopyFrames(ICollection<IMediaFrameModel> framesToAdd)
        {
            // The result has the same order as framesToAdd.
            var copiedFrames = new List<IMediaFrameModel>(framesToAdd.Count);

            copiedFrames.AddRange(framesToAdd.Select(frame => MediaFrameFactory.Copy(frame)));
            foreach (var frameCopy in copiedFrames)
            {
                // ToList is needed because annotations are removed from the collection that is
                // being enumerated. Only user-defined annotations survive; the default annotations
                // are then re-added fresh.
                frameCopy.Annotations.Where(annotation => !annotation.IsUserDefinedAnnotation()).ToList()
                                     .ForEach(annotation => frameCopy.RemoveAnnotation(annotation));

                MediaFrameFactory.AddDefaultAnnotations(frameCopy);

                // A copied volume projection drops its custom view transformation.
                if (frameCopy is IMediaFrameVolProjection frame) frame.CustomVolumeViewTransformation = null;
            }

            return copiedFrames;
        }

        private List<IMediaFrameModel> CreateFrames(ICollection<IMediaBaseModel> models)
        {
            // The progress sequence is disposed when the loop ends, even on an exception that is
            // not caught.
            using (var progressSequence = ProgressSequenceFactory())
            {
                var progressCounter = 0;
                var mediaFrames = new List<IMediaFrameModel>();
                // Progress runs from 0 to the number of models, one step per media.
                progressSequence.PublishStart(Resources.ProgressLoadingMedia, 0, 0, models.Count);

                foreach (var media in models)
                {
                    try
                    {
                        // This yields for example "… 3 / 10 : Name", and falls back to the Guid
                        // when the media has no name.
                        progressSequence.LongDescription = $"{Resources.ProgressLoadingMedia} {++progressCounter} / {models.Count} : {media.Name ?? media.Guid.ToString()}";
                        progressSequence.PublishProgress(progressCounter);

                        mediaFrames.Add(MediaFrameFactory.CreateFrame(media));
                    }
                    catch (OwsBaseException ex)
                    {
                        // An OwsBaseException skips only this media: it is logged, the user is
                        // shown a message, and the loop goes on, so the returned list can be
                        // shorter than models. Other exceptions are not caught here.
                        Logger.Error($"Couldn't construct media frame for media with Guid={media.Guid}.", ex);
                        EventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(
                            string.Format(CultureInfo.InvariantCulture, Resources.ErrDisplayingMedia, media.Name, media.MediaDescriptor?.Category, ex.Message), null, false));
                    }
                }

                return mediaFrames;
            }
        }
        #endregion
    }
}
