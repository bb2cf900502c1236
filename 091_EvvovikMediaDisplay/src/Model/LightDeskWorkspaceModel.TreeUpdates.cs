/*
 * Keeps the light desk's representation tree, with its frames, placeholders and layout
 * constraints, in step with a changed viewset. UpdateOnViewsetChange clears outdated leaves and
 * empty placeholder leaves. It then refills the cleared leaves through PerformAdd, removes the old
 * items with PerformRemove and swaps the old constraints in LayoutConstraints for the new ones.
 * PerformAddFrames builds frames for loaded models, attaches them and their matching viewset
 * constraints to leaves keyed by order, publishes them and prunes whatever the publish did not
 * accept. PerformSwapUpdate reorders existing leaves by a permutation instead of rebuilding them,
 * and PerformSearchViewsetNode reports whether any tree node belongs to a viewset.
 */
using Evvovik.Sidexis.Business.Common.MediaWorkspace;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using Evvovik.Sidexis.Business.Common.Contracts.LightDesk;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using VelnoLin.Business.MediaManagement.MediaBase;
using VelnoLin.Business.MediaManagement.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.MediaSession;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Progress;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Evvovik.MediaDisplay;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using Evvovik.MediaDisplay.Resources;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace Evvovik.MediaDisplay.Model
{
    public partial class LightDeskWorkspaceModel : DynamicMediaWorkspaceBase, ILightDeskWorkspaceModel
    {
        #region Private Methods

        /// <summary>
        /// All dictionaries are keyed by leaf order. Every key of leaves must also be present in
        /// models and positioningData, or the indexers below throw. The returned pair holds the
        /// frames DoPublishedAdd accepted and the constraints stored for those frames.
        /// </summary>
        private KeyValuePair<IList<IMediaFrameModel>, IEnumerable<LayoutConstraint>> PerformAddFrames(
            ExpandedViewset expandedViewset, 
            IDictionary<int, TreeNode<LightDeskMediaData>> leaves, 
            IDictionary<int, IMediaBaseModel> models, 
            IDictionary<int, Rect> positioningData)
        {
            var addedFrames = new Dictionary<int, IMediaFrameModel>();
            var constraints = new Dictionary<int, LayoutConstraint>();

            //Create all frames
            var newFrames = CreateFrames(models.Values);

            //calculate all constraints
            var newConstraints = newFrames.Join(
                expandedViewset.MediaConstraints, 
                newFrame => newFrame.BaseGuid, 
                constraintKvp => constraintKvp.Value.Frame.BaseGuid, 
                (frame, constraint) => constraint.Value)
                .ToList();

            //for each: add frame to leaf, add constraint to leaf
            foreach (var leaf in leaves)
            {
                leaf.Value.Data.Model = models[leaf.Key];
                // A frame is matched to the leaf's model by base guid. No match stores null, and
                // more than one match makes SingleOrDefault throw.
                addedFrames.Add(leaf.Key, newFrames.SingleOrDefault(frame => frame.BaseGuid == leaf.Value.Data.Model.Guid));
                leaf.Value.Data.Frame = addedFrames[leaf.Key];
                // The constraint is matched by base guid; a leaf whose frame has no constraint in
                // the viewset gets a null constraint stored under its order.
                constraints.Add(leaf.Key, newConstraints.SingleOrDefault(constraint => constraint.Frame.BaseGuid == addedFrames[leaf.Key].BaseGuid));
                leaf.Value.Data.Constraint = constraints[leaf.Key];
            }

            //publish changes and collect added frames
            var rememberAutomaticLayout = AutoRequestLayout;
            // Both values are read once and carried in the add data, so the publish step works
            // with the auto-layout flag and visible size in force at this point.
            var visibleSize = VisibleSize;

            // Each new frame takes the rectangle stored on its leaf, so a refilled leaf keeps the
            // place its old content had.
            foreach (var frame in addedFrames)
            {
                var position = positioningData[frame.Key];
                frame.Value.X = position.X;
                frame.Value.Y = position.Y;
                frame.Value.Width = position.Width;
                frame.Value.Height = position.Height;
            }

            var addMediaData = new LightDeskWorkspaceModelAddMediaData
            {
                Frames = addedFrames.Values.ToList(),
                Placeholders = new List<IPlaceholderModel>(),
                VisibleSize = visibleSize,
                ApplyAutoLayout = rememberAutomaticLayout,
                IsViewsetUpdate = true
            };
            // The placeholder list is empty because only frames are added here. DoPublishedAdd
            // returns the frames it actually took.
            var addedFramesResult = DoPublishedAdd(addMediaData);

            // Example: frames for orders 0, 1 and 2 are offered and the result holds only those
            // for 0 and 2. The order-1 frame lands here, its tree node is removed and its
            // constraint is dropped, so only two constraints are returned.
            var notAddedFrames = addedFrames.Where(x => !addedFramesResult.Contains(x.Value)).ToDictionary(x => x.Key, x => x.Value);

            //remove failed frames from tree
            LightDeskWorkspaceModelSupporter.RemoveTreeNodes(new List<TreeNode<LightDeskMediaData>> { RepresentationTree }, node => node.Data.Frame != null && notAddedFrames.ContainsValue(node.Data.Frame));

            //remove failed constraints
            //remove from constraint list
            foreach (var frame in notAddedFrames)
            {
                constraints.Remove(frame.Key);
            }

            return new KeyValuePair<IList<IMediaFrameModel>, IEnumerable<LayoutConstraint>>(addedFramesResult, constraints.Values);
        }

        /// <summary>
        /// The order matters: outdated nodes are emptied first, then placeholder leaves are
        /// cleared. After that, new content is added into leaves that held a model, and only then
        /// are the old frames, placeholders and constraints removed.
        /// </summary>
        private void UpdateOnViewsetChange(
            TreeNode<LightDeskMediaData> viewsetContainer, 
            ExpandedViewset expandedViewset,
            IEnumerable<TreeNode<LightDeskMediaData>> outdatedTreeNodes)
        {
            var leaves = viewsetContainer.GetLeaves();
            // Leaves are keyed by Data.Order, so two leaves with the same order make ToDictionary
            // throw.
            var currentMedia = leaves.ToDictionary(x => x.Data.Order);
            // Taken before anything is cleared, so it records which leaves held a model at the
            // start.
            var notEmptyLeaves = currentMedia.Where(x => x.Value.Data.Model != null).ToDictionary(x => x.Value.Data.Order, x => x.Value);

            // Positions are captured per order before the nodes are emptied, to be reapplied to
            // the new frames.
            var positioningData = currentMedia.ToDictionary(x => x.Key, x => x.Value.Data.Position);

            // Only viewset media whose order matches an existing leaf is loaded. Media at an order
            // with no leaf is ignored.
            var data = expandedViewset.Media.Where(x => currentMedia.Keys.Contains(x.Key)).ToDictionary(x => x.Key, x => x.Value);

            var oldConstraint = new List<LayoutConstraint>();
            var placeholdersToRemove = new List<IPlaceholderModel>();
            var framesToRemove = new List<IMediaFrameModel>();


            //for each outdated: remove frame, remove constraint
            foreach (var node in outdatedTreeNodes)
            {
                // The frame and constraint are kept for removal later, and the node's references
                // are cleared so the node can be refilled.
                framesToRemove.Add(node.Data.Frame);
                oldConstraint.Add(node.Data.Constraint);
                node.Data.Constraint = null;
                node.Data.Frame = null;
                node.Data.Model = null;
            }

            // This runs after the outdated nodes were cleared, so it sees each leaf's state after
            // that step.
            foreach (var leaf in currentMedia.Where(x => x.Value.Data.IsEmpty).Select(x => x.Value))
            {
                placeholdersToRemove.Add(leaf.Data.Placeholder);
                oldConstraint.Add(leaf.Data.Constraint);
                leaf.Data.Constraint = null;
                leaf.Data.Placeholder = null;
            }

            // The targets are leaves that held a model at the start and are empty now. Example:
            // leaves 0 and 1 had models, and leaf 1 was outdated and cleared, so only leaf 1 is
            // passed.
            var result = PerformAdd(
                expandedViewset, 
                currentMedia.Where(x => notEmptyLeaves.ContainsKey(x.Key) && x.Value.Data.IsEmpty).ToDictionary(x => x.Key, x => x.Value), 
                LoadModels(data), 
                positioningData);

            // Removal follows the add, so when PerformRemove prunes placeholder-only and empty
            // viewset nodes, the refilled leaves already hold their new content.
            PerformRemove(framesToRemove, placeholdersToRemove);

            //remove outdated/empty constraints
            foreach (var outdatedConstraint in oldConstraint)
            {
                // Old constraints are dropped before the new result is appended, so constraints of
                // replaced content do not stay in the list.
                LayoutConstraints.Remove(outdatedConstraint);
            }

            LayoutConstraints.AddRange(result);
        }

        /// <summary>
        /// Returns every tree node taken out, including nodes dropped by RemoveEmptyViewsetNodes.
        /// Null or empty inputs count as nothing to remove.
        /// </summary>
        private List<TreeNode<LightDeskMediaData>> PerformRemove(IList<IMediaFrameModel> framesToRemove, IList<IPlaceholderModel> placeholdersToRemove)
        {
            var treeNodesToRemove = new List<TreeNode<LightDeskMediaData>>();

            //Check if nothing has to be removed
            var doFramesNeedToBeRemoved = framesToRemove != null && framesToRemove.Any();
            var doPlaceholdersNeedToBeRemoved = placeholdersToRemove != null && placeholdersToRemove.Any();
            // With nothing to remove, the tree and collections are left untouched and an empty
            // list is returned.
            if (!doFramesNeedToBeRemoved && !doPlaceholdersNeedToBeRemoved)
            {
                return treeNodesToRemove;
            }

            var itemsToRemove = new List<IIdentifyable>();

            if (doFramesNeedToBeRemoved)
            {
                itemsToRemove.AddRange(framesToRemove);
            }

            if (doPlaceholdersNeedToBeRemoved)
            {
                itemsToRemove.AddRange(placeholdersToRemove);
            }

            //remove these frames and placeholders from the tree
            using (MediaFramesInternal.BeginBulkChange())
            using (ProtectedPlaceholders.BeginBulkChange())
            {

                //remove unnecessary model nodes
                treeNodesToRemove = new List<TreeNode<LightDeskMediaData>>();
                // Collects nodes whose frame or placeholder is among the items. Contains compares
                // with Equals against the whole item list for each node.
                RepresentationTree.Traverse(node =>
                {
                    if (itemsToRemove.Contains(node.Data.Frame) || itemsToRemove.Contains(node.Data.Placeholder))
                    {
                        treeNodesToRemove.Add(node);
                    }
                });
                // The predicate repeats the same test, skipping null entries through OfType, so
                // only nodes that hold one of the items are removed.
                LightDeskWorkspaceModelSupporter.RemoveTreeNodes(treeNodesToRemove, node => new[] { node.Data.Frame, node.Data.Placeholder }.OfType<IIdentifyable>().Any(treeItem => itemsToRemove.Contains(treeItem)));

                //clear frames
                itemsToRemove.ForEach(obj =>
                {
                    // Frames leave MediaFramesInternal and drop their layout data constraint.
                    // Placeholders leave ProtectedPlaceholders. Items of any other type are
                    // skipped.
                    switch (obj)
                    {
                        case IMediaFrameModel frame:
                            MediaFramesInternal.Remove(frame);
                            frame.RemoveLayoutDataConstraint();
                            break;
                        case IPlaceholderModel placeholder:
                            ProtectedPlaceholders.Remove(placeholder);
                            break;
                    }
                });

                // Once frames are gone, any node left with a placeholder but no frame is stale, so
                // such nodes and their placeholders are removed too.
                if (doFramesNeedToBeRemoved)
                {
                    //remove outdated placeholder
                    var oldPlaceholder = new List<IPlaceholderModel>();
                    RepresentationTree.Traverse(node =>
                    {
                        if (node.Data.Placeholder != null && node.Data.Frame == null)
                        {
                            oldPlaceholder.Add(node.Data.Placeholder);
                        }
                    });

                    var p = this.CurrentPlaceholder;
                    // If the current placeholder is among the stale ones, a new selection is made
                    // before its node is deleted.
                    if (oldPlaceholder.Contains(p))
                    {
                        SelectElementOnRemove(oldPlaceholder, p);
                    }

                    LightDeskWorkspaceModelSupporter.RemoveTreeNodes(new List<TreeNode<LightDeskMediaData>> { RepresentationTree }, node => node.Data.Placeholder != null && node.Data.Frame == null);
                    oldPlaceholder.ForEach(x => ProtectedPlaceholders.Remove(x)); 
                }
            }

            //refactor data tree
            RemoveEmptyViewsetNodes(RepresentationTree).ForEach(treeNodesToRemove.Add);

            // This runs after both bulk-change scopes are closed and the tree has been pruned.
            RemoveOrphanedConstraints();

            return treeNodesToRemove;
        }

        /// <summary>
        /// Returns true when at least one tree node's viewset representation owns the given viewset
        /// guid. A node without a representation does not match.
        /// </summary>
        private bool PerformSearchViewsetNode(Guid viewsetGuid)
        {
            List<TreeNode<LightDeskMediaData>> nodes = new List<TreeNode<LightDeskMediaData>>();

            RepresentationTree.Traverse(
                (node, list, result) =>
                {
                    // The same list is given as both the list and the result, so after the first
                    // match list.Any() is true and every later visited node is added as well. Only
                    // whether the list is non-empty is used.
                    if (list.Any() || (node.Data.ViewsetRepresentation?.IsOwnedViewset(viewsetGuid) ?? false))
                    {
                        result.Add(node);
                    }
                },
                nodes,
                nodes);

            return nodes.Any();
        }

        /// <summary>
        /// Reorders existing leaves in place rather than rebuilding frames. It returns the leaves
        /// the transposition step could not place in order, for the caller to handle.
        /// </summary>
        private IEnumerable<TreeNode<LightDeskMediaData>> PerformSwapUpdate(TreeNode<LightDeskMediaData> viewsetContainer, ExpandedViewset expandedViewset)
        {
            var oldTreeNodes = viewsetContainer.GetLeaves();
            var oldMediaAssignments = oldTreeNodes.ToDictionary(GetOrderPositionFromTreeNode);
            var viewportManipulations = LightDeskWorkspaceModelSupporter.CalculatePermutation(expandedViewset, LightDeskWorkspaceModelSupporter.GetUpdateTranspositions(viewsetContainer, expandedViewset, oldMediaAssignments, out var notOrderedTreeNodes));
            // Only real moves of existing assignments are kept. Example: mapping {1→1, 2→3, 3→2}
            // passes just 2→3 and 3→2, and a key absent from oldMediaAssignments is skipped.
            var updateData = LightDeskWorkspaceModelSupporter.CreateSwapUpdateData(expandedViewset, oldMediaAssignments, viewportManipulations.Where(x => x.Key != x.Value).Where(x => oldMediaAssignments.ContainsKey(x.Key)));

            // The swap is applied to LayoutConstraints with the old order-to-node assignments as
            // its reference.
            LightDeskWorkspaceModelSupporter.ExecuteSwapUpdate(this.LayoutConstraints, oldMediaAssignments, updateData);
            return notOrderedTreeNodes;
        }

        #endregion
    }
}
