using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using Size = System.Windows.Size;
using Rect = System.Windows.Rect;

namespace Evvovik.MediaDisplay.Model
{
    /// <summary>
    /// A helper class providing some stateless functionality for the <see cref="LightDeskWorkspaceModel"/>.
    /// </summary>
    internal abstract class LightDeskWorkspaceModelSupporter
    {
        /// <summary>
        /// The key used to retrieve the <see cref="ExpandedViewset"/> from a viewset container.
        /// </summary>
        public static string KeyAdditionalDataExpandedViewset { get; } = "__expandedViewset";

        /// <summary>
        /// The key used to retrieve the order position data a tree node.
        /// </summary>
        public static string KeyAdditionalDataOrderPosition { get; } = "__orderPosition";

        /// <summary>
        /// The key used to indicate whether a tree node has been created because it represents a viewset from a <see cref="SessionRestoreTreeNodeData"/>.
        /// </summary>
        public static string KeyAdditionalDataIsSessionRestoredViewset { get; } = "__isSessionRestoredViewset";

        /// <summary>
        /// The key used to retrieve the <see cref="ViewsetDto"/> from a viewset container.
        /// </summary>
        public static string KeyAdditionalDataViewset { get; } = "__viewset";

        /// <summary>
        /// Returns the order position of the specific <see cref="TreeNode{T}"/> based on its layout constraint
        /// and the meta data of the <see cref="ViewsetDto"/> the <see cref="TreeNode{T}"/>'s media will be
        /// displayed upon.
        /// </summary>
        /// <param name="viewsetData">The metadata of the viewset which will be displayed upon resoring.</param>
        /// <param name="treeNode">The concerning <see cref="TreeNode{T}"/>.</param>
        /// <param name="expandedConstraints">A dictionary containing all layout constraints which were active when ending the old session (key = order position, value = layout constraints).</param>
        /// <returns>The layout constraint containing the loaded order position.</returns>
        public static IEnumerable<KeyValuePair<int, LayoutConstraint>> PerformOrderPositionRestorationCalculation(ViewsetDto viewsetData, TreeNode<LightDeskMediaData> treeNode, IDictionary<int, LayoutConstraint> expandedConstraints)
        {
            var constraintsList = new List<KeyValuePair<int, LayoutConstraint>>();

            // A node without a constraint gets an empty result, and so no restored order position.
            if (treeNode.Data.Constraint is null)
            {
                return constraintsList;
            }

            // First pass: an exact match of location and size with a constraint stored when the
            // previous session ended.
            constraintsList.AddRange(expandedConstraints.Where(item => treeNode.Data.Constraint.BoundingBox.Location.X.AlmostEqual(item.Value.BoundingBox.Location.X) &&
                                                                       treeNode.Data.Constraint.BoundingBox.Location.Y.AlmostEqual(item.Value.BoundingBox.Location.Y) &&
                                                                       treeNode.Data.Constraint.BoundingBox.Size.Width.AlmostEqual(item.Value.BoundingBox.Size.Width) &&
                                                                       treeNode.Data.Constraint.BoundingBox.Size.Height.AlmostEqual(item.Value.BoundingBox.Size.Height)));

            if (!constraintsList.Any())
            {
                // Second pass: the stored constraints are compared against coordinates scaled by
                // the viewset's total width. Location and size are both scaled once by the
                // factor. Example: with width 2, X 0.25 is compared against 0.5, and Width
                // 0.5 against 1.0.
                var restorationFactor = viewsetData.TotalSize.Width;
                constraintsList.AddRange(expandedConstraints.Where(item => (treeNode.Data.Constraint.BoundingBox.Location.X * restorationFactor)
                                                                                      .AlmostEqual(item.Value.BoundingBox.Location.X) &&
                                                                           (treeNode.Data.Constraint.BoundingBox.Location.Y * restorationFactor)
                                                                                      .AlmostEqual(item.Value.BoundingBox.Location.Y) &&
                                                                           (treeNode.Data.Constraint.BoundingBox.Size.Width * restorationFactor)
                                                                                      .AlmostEqual(item.Value.BoundingBox.Size.Width) &&
                                                                           (treeNode.Data.Constraint.BoundingBox.Size.Height * restorationFactor)
                                                                                      .AlmostEqual(item.Value.BoundingBox.Size.Height)));
            }

            // Both passes must produce at least one match; otherwise the saved layout and the
            // viewset metadata disagree.
            Assertion.IsTrue(constraintsList.Any(),
                             "The loaded list of layout constraints and the meta data for the viewset do not match. There is no layout constraint with fitting positioning data.");

            if (treeNode.Data.RepresentsPlaceholder())
            {
                // A placeholder's own stored order position must be among the matching
                // constraints, since several grid cells can share one box.
                Assertion.IsTrue(constraintsList.Any(keyValuePair => keyValuePair.Key == treeNode.Data.Placeholder.OrderPosition),
                                 "The loaded list of layout constraints and the meta data for the viewset do not match. There is no layout constraint with fitting order position for a placeholder.");
            }

            // Replaces the constraint with the matched box and keeps the item Guid, so the node
            // takes the restored geometry.
            treeNode.Data.Constraint = new LayoutConstraint(treeNode.Data.Constraint.ItemGuid, constraintsList.First().Value.BoundingBox);

            return constraintsList;
        }

        /// <summary>
        /// Extracts all media frames in the <see cref="SessionRestoreTreeNodeData"/> object which are part of the viewset using their container Guid and layout constraint.
        /// Which constraint values for each media frame are used for restoration is determined based on the viewset meta data.
        /// Removes viewset children from the property <see cref="SessionRestoreTreeNodeData.Frames"/> and adds them as children to the <see cref="ExpandedViewset"/>.
        /// Media frames won't be added to the viewset and will be put to the property <see cref="SessionRestoreTreeNodeData.Frames"/> if no viewset for them exists.
        /// Please ensure that the property <see cref="SessionRestoreTreeNodeData.ViewsetContainer"/> and the property <see cref="SessionRestoreTreeNodeData.LayoutConstraints"/>
        /// have been set prior to calling this method.
        /// </summary>
        /// <param name="sessionRestoreTreeNodeData">An object containing the data required for restoring media frames and placeholders in the workspace.</param>
        /// <param name="treeNodesToBeAdded">The <see cref="ICollection{T}"/> to which full parentless <see cref="TreeNode{TMediaData}"/> instances for the media frames should be added.</param>
        /// <returns>The original <see cref="ICollection{T}"/> with added full parentless <see cref="TreeNode{TMediaData}"/> instances for media frames.</returns>
        public static ICollection<TreeNode<LightDeskMediaData>> CreateTreeNodesForFramesOnSessionRestore(SessionRestoreTreeNodeData sessionRestoreTreeNodeData, ICollection<TreeNode<LightDeskMediaData>> treeNodesToBeAdded)
        {
            // Without a viewset container, every frame becomes a top-level node.
            var viewsetPresent = !(sessionRestoreTreeNodeData.ViewsetContainer is null);

            // The loop takes the first frame and removes it at the end, so Frames is always empty
            // on return.
            while (sessionRestoreTreeNodeData.Frames.Any())
            {
                var frame = sessionRestoreTreeNodeData.Frames.First();
                var treeNode = new TreeNode<LightDeskMediaData>
                {
                    Data = new LightDeskMediaData
                    {
                        Frame = frame,
                        Model = frame.MediaRoot,
                        Constraint = sessionRestoreTreeNodeData.LayoutConstraints.FirstOrDefault(constraint => constraint.ItemGuid == frame.Guid),
                    },
                };

                // Each consumed constraint is removed so it cannot be matched to another item. A
                // null constraint is also passed to Remove when nothing matched.
                sessionRestoreTreeNodeData.LayoutConstraints.Remove(treeNode.Data.Constraint);

                if (viewsetPresent && sessionRestoreTreeNodeData.ViewsetFrameGuids.Contains(frame.Guid))
                {
                    var restoredOrderPositions = PerformOrderPositionRestorationCalculation(
                        sessionRestoreTreeNodeData.ViewsetData,
                        treeNode,
                        sessionRestoreTreeNodeData.ExpandedConstraints);

                    // Only the first matching order position is stored, even when several cells
                    // share the same box; a frame without a stored constraint gets none.
                    if (restoredOrderPositions.Any())
                    {
                        treeNode.Data.AdditionalData[KeyAdditionalDataOrderPosition] = restoredOrderPositions.First().Key;
                    }
                    sessionRestoreTreeNodeData.ViewsetContainer.Add(treeNode);
                } 
                else 
                {
                    treeNodesToBeAdded.Add(treeNode);
                }
                
                sessionRestoreTreeNodeData.Frames.Remove(frame);
            }

            return treeNodesToBeAdded;
        }


        /// <summary>
        /// Extracts all placeholders in the session view data which are part of the parent viewset using their container Guid and layout constraint.
        /// Which constraint values for each placeholder are used for restoration is determined based on the viewset meta data.
        /// Removes viewset children from the property <see cref="SessionRestoreTreeNodeData.Placeholders"/> and adds them as children to the <see cref="ExpandedViewset"/>.
        /// Placeholders won't be added to the viewset and will be put to the property <see cref="SessionRestoreTreeNodeData.Placeholders"/> if no viewset for them exists.
        /// Please ensure that the property <see cref="SessionRestoreTreeNodeData.ViewsetContainer"/> and the property <see cref="SessionRestoreTreeNodeData.LayoutConstraints"/>
        /// have been set prior to calling this method.
        /// </summary>
        /// <param name="sessionRestoreTreeNodeData">An object containing the data required for restoring media frames and placeholders in the workspace.</param>
        /// <param name="treeNodesToBeAdded">The <see cref="ICollection{T}"/> to which full parentless <see cref="TreeNode{TMediaData}"/> instances for the placeholders should be added.</param>
        /// <returns>The original <see cref="ICollection{T}"/> with added full parentless <see cref="TreeNode{TMediaData}"/> instances for placeholders.</returns>
        public static IEnumerable<TreeNode<LightDeskMediaData>> CreateTreeNodesForPlaceholdersOnSessionRestore(SessionRestoreTreeNodeData sessionRestoreTreeNodeData, ICollection<TreeNode<LightDeskMediaData>> treeNodesToBeAdded)
        {
            var viewsetPresent = !(sessionRestoreTreeNodeData.ViewsetContainer is null);
            // Guid.Empty stands in when there is no viewset; it is only compared when a viewset is
            // present.
            var viewsetGuid = viewsetPresent ? sessionRestoreTreeNodeData.ViewsetContainer.Data.Model.Guid : Guid.Empty;

            while (sessionRestoreTreeNodeData.Placeholders.Any())
            {
                var placeholder = sessionRestoreTreeNodeData.Placeholders.First();

                var treeNode = new TreeNode<LightDeskMediaData>
                {
                    Data = new LightDeskMediaData
                    {
                        Placeholder = placeholder,
                        Constraint = sessionRestoreTreeNodeData.LayoutConstraints.FirstOrDefault(constraint => constraint.ItemGuid == placeholder.Guid),
                    },
                };

                sessionRestoreTreeNodeData.LayoutConstraints.Remove(treeNode.Data.Constraint);

                // Membership is decided by the placeholder's host Guid, not by a frame Guid list
                // as for frames.
                if (viewsetPresent && placeholder.ViewsetHostModelGuid == viewsetGuid)
                {
                    var restoredOrderPositions = PerformOrderPositionRestorationCalculation(
                        sessionRestoreTreeNodeData.ViewsetData,
                        treeNode,
                        sessionRestoreTreeNodeData.ExpandedConstraints)
                        .ToList();

                    // Falls back to the placeholder's saved position if no match is returned.
                    treeNode.Data.AdditionalData[KeyAdditionalDataOrderPosition] = (restoredOrderPositions.Count > 0) ? restoredOrderPositions.First().Key : placeholder.OrderPosition;
                    sessionRestoreTreeNodeData.ViewsetContainer.Add(treeNode);
                }
                else
                {
                    treeNodesToBeAdded.Add(treeNode);
                }

                sessionRestoreTreeNodeData.Placeholders.Remove(placeholder);
            }

            return treeNodesToBeAdded;
        }

        /// <summary>
        /// Calculates a fully defined permutation from a bijection which may be only partially defined.
        /// </summary>
        /// <param name="expandedViewset">A list containing all media of the viewset.</param>
        /// <param name="transpositions">
        /// A transposition represents a permutation which swaps two elements of a set.
        /// A permutation may consist of more than one transpositions.
        /// <para />
        /// A permutation is represented as a bijection here. A bijection is a function from a set to itself.
        /// A transposition in this function is represented as an occurrence with two entries,
        /// one attached to the other one with an arrow.
        /// (e.g. 2 maps to 3).
        /// Entries which do not point to any other entry map to themselves (e.g. 1 maps to 1).
        /// <para/>
        /// Two transpositions are connected, if one transposition ends where the other one begins (e.g. 1 -> 2; 2 -> 1).
        /// </param>
        /// <returns>A <see cref="ICollection{T}"/> containing key/value pairs representing the fully defined permutation.</returns>
        public static IDictionary<int, int> CalculatePermutation(ExpandedViewset expandedViewset, IDictionary<int, int> transpositions)
        {
            // Rebuilds the full permutation as closed cycles. Each order position from 1 to media
            // count plus placeholder count ends up in exactly one cycle, so the result has one key
            // per position. Example: with 3 items and input {1→2}, the cycle 1→2 is closed by 2→1,
            // and 3 becomes 3→3.
            var permutation = new Dictionary<int, int>();
            var entries = new HashSet<int>();

            for (var i = 1; i <= expandedViewset.Media.Count + expandedViewset.Placeholders.Count; i++)
            {
                entries.Add(i);
            }

            while (entries.Any())
            {
                var currentTranspositionCircle = new List<Transposition>();

                var calculateTranspositionCircle = true;

                while (calculateTranspositionCircle)
                {
                    // Set when a transposition was found by walking the cycle backwards; it must
                    // then go at the front so the cycle stays in order from first Left to last
                    // Right.
                    var prependNextTransposition = false;
                    Transposition nextTransposition = null;

                    if (transpositions.Any())
                    {
                        var lastTranspositionInCircle = currentTranspositionCircle.LastOrDefault();

                        if (lastTranspositionInCircle is null)
                        {
                            var lastStoredPermutation = transpositions.First();

                            nextTransposition = new Transposition(lastStoredPermutation.Key, lastStoredPermutation.Value);
                        }
                        else
                        {
                            // Follows the chain forward: the last Right becomes the next Left if
                            // the input maps it onward.
                            if (transpositions.TryGetValue(lastTranspositionInCircle.Right, out var left))
                            {
                                nextTransposition = new Transposition(lastTranspositionInCircle.Right, left);
                            }
                            else
                            {
                                // When the chain cannot continue forward, it is extended backwards
                                // from the cycle's first Left by looking for an entry that maps
                                // onto it.
                                var temp = currentTranspositionCircle.First().Left;

                                var nextElements = transpositions.Where(info => info.Value == temp).ToList();

                                if (nextElements.Any())
                                {
                                    if (nextElements.Count > 1)
                                    {
                                        // A bijection cannot have two sources for one target, so
                                        // duplicate values are rejected rather than picking one.
                                        throw new OwsInvalidDataException($"The permutation information contains more than one entry with value {temp}.");
                                    }

                                    nextTransposition = new Transposition(nextElements[0].Key, temp);
                                    prependNextTransposition = true;
                                }
                            }
                        }

                        // Neither direction extends the chain, so the cycle is closed by mapping
                        // the last Right back to the first Left. This fills in the part of the
                        // bijection that the input left undefined.
                        if (nextTransposition is null)
                        {
                            nextTransposition = new Transposition(lastTranspositionInCircle.Right,
                                currentTranspositionCircle.First().Left);
                        }
                    }
                    else
                    {
                        var lastTranspositionInCircle = currentTranspositionCircle.LastOrDefault();

                        if (lastTranspositionInCircle is null)
                        {
                            // Once every supplied transposition is used up, each remaining
                            // position is emitted as a fixed point, one per outer loop pass.
                            var entry = entries.First();
                            nextTransposition = new Transposition(entry, entry);
                        }
                        else
                        {
                            nextTransposition = new Transposition(lastTranspositionInCircle.Right, currentTranspositionCircle.First().Left);
                        }
                    }

                    // The caller's dictionary is emptied as cycles are consumed, so it must not be
                    // reused after this call.
                    transpositions.Remove(nextTransposition.Left);

                    if (prependNextTransposition)
                    {
                        currentTranspositionCircle.Insert(0, new Transposition(nextTransposition.Left, nextTransposition.Right));
                    }
                    else
                    {
                        currentTranspositionCircle.Add(new Transposition(nextTransposition.Left, nextTransposition.Right));
                    }

                    // Entries is never repopulated. A Left outside 1..count is simply absent, and
                    // the outer loop still ends once every in-range position is taken.
                    entries.Remove(nextTransposition.Left);

                    // The cycle is complete when it returns to its start; a fixed point like 3→3
                    // ends after one step.
                    if (currentTranspositionCircle.First().Left == currentTranspositionCircle.Last().Right)
                    {
                        calculateTranspositionCircle = false;
                    }
                }

                foreach (var trans in currentTranspositionCircle)
                {
                    // Add throws if a Left occurs twice, so an inconsistent input fails here
                    // instead of silently overwriting.
                    permutation.Add(trans.Left, trans.Right);
                }
            }

            return permutation;
        }

        /// <summary>
        /// Creates a new <see cref="LayoutConstraintsUpdateData"/> instance based on a <see cref="ExpandedViewset"/> and the specified permutation of the media within it.
        /// </summary>
        /// <param name="expandedViewset">The viewset data object containing information about the sizes of media and placeholders.</param>
        /// <param name="leaves">Contains all leaves of the viewset.</param>
        /// <param name="permutation">A dictionary containing the permutation of the media already (key = order position, value = order position).</param>
        /// <returns>An <see cref="LayoutConstraintsUpdateData"/> containing all required data for updating layout constraints.</returns>
        public static LayoutConstraintsUpdateData CreateSwapUpdateData(ExpandedViewset expandedViewset, IDictionary<int, TreeNode<LightDeskMediaData>> leaves, IEnumerable<KeyValuePair<int, int>> permutation)
        {
            var updateDictionary = new Dictionary<int, KeyValuePair<int, LayoutConstraint>>();
            var constraintsToRemove = new List<LayoutConstraint>();
            var constraintsToAdd = new List<LayoutConstraint>();

            foreach (var swap in permutation)
            {
                // Every key must be a current leaf. The target may be an empty cell, in which case
                // its box comes from the expanded viewset.
                var swapItemOld = leaves[swap.Key];
                var swapItemNew = leaves.ContainsKey(swap.Value) ? leaves[swap.Value] : null;

                var oldConstraint = swapItemOld.Data.Constraint;
                var newConstraint = swapItemNew?.Data.Constraint;

                Guid modelGuid;

                // A leaf without a constraint still needs an item Guid, which comes from its
                // placeholder or frame.
                if (oldConstraint is null)
                {
                    modelGuid = swapItemOld.Data.RepresentsPlaceholder() ? swapItemOld.Data.Placeholder.Guid : swapItemOld.Data.Frame.Guid;
                }
                else
                {
                    constraintsToRemove.Add(oldConstraint);
                    modelGuid = oldConstraint.ItemGuid;
                }

                // The target box comes from the occupant's constraint, or, for an empty cell, from
                // the media constraints first and then the placeholder constraints. A fresh Rect
                // is built so the new constraint holds its own box.
                var boundingBox = newConstraint is null
                    ? expandedViewset.MediaConstraints.ContainsKey(swap.Value)
                    ? expandedViewset.MediaConstraints[swap.Value].BoundingBox
                    : expandedViewset.PlaceholderConstraints[swap.Value].BoundingBox
                    : new Rect(newConstraint.BoundingBox.Location, newConstraint.BoundingBox.Size);

                var updatedLayoutConstraint = new LayoutConstraint(modelGuid, boundingBox);

                constraintsToAdd.Add(updatedLayoutConstraint);

                // Maps the old position to the new position and its constraint; ExecuteSwapUpdate
                // depends on this shape.
                updateDictionary.Add(swap.Key, new KeyValuePair<int, LayoutConstraint>(swap.Value, updatedLayoutConstraint));
            }

            return new LayoutConstraintsUpdateData(updateDictionary, constraintsToRemove, constraintsToAdd);
        }

        /// <summary>
        /// Executes a swap update on a list of layout constraints based on <see cref="LayoutConstraintsUpdateData"/>.
        /// </summary>
        /// <param name="layoutConstraints">All layout constraints to be updated.</param>
        /// <param name="leaves">Contains all leaves of the viewset.</param>
        /// <param name="layoutConstraintsUpdateData">An object containing the primitive instructions to update a list of layout constraints in place.</param>
        public static void ExecuteSwapUpdate(ICollection<LayoutConstraint> layoutConstraints, IDictionary<int, TreeNode<LightDeskMediaData>> leaves, LayoutConstraintsUpdateData layoutConstraintsUpdateData)
        {
            foreach (var update in layoutConstraintsUpdateData.UpdateData)
            {
                // Leaves are keyed by their old positions, so every update reads the same
                // unchanged map while positions are reassigned.
                leaves[update.Key].Data.AdditionalData[KeyAdditionalDataOrderPosition] = update.Value.Key;

                if (leaves[update.Key].Data.RepresentsPlaceholder())
                {
                    // Placeholders keep their own position and geometry, which must mirror the
                    // constraint.
                    leaves[update.Key].Data.Placeholder.OrderPosition = update.Value.Key;
                    leaves[update.Key].Data.Placeholder.X = update.Value.Value.BoundingBox.X;
                    leaves[update.Key].Data.Placeholder.Y = update.Value.Value.BoundingBox.Y;
                    leaves[update.Key].Data.Placeholder.Width = update.Value.Value.BoundingBox.Width;
                    leaves[update.Key].Data.Placeholder.Height = update.Value.Value.BoundingBox.Height;
                }

                leaves[update.Key].Data.Constraint = update.Value.Value;
            }

            // Old constraints are removed before new ones are added, so a single item never holds
            // two constraints in the collection.
            foreach (var constraintToRemove in layoutConstraintsUpdateData.ConstraintsToRemove)
            {
                layoutConstraints.Remove(constraintToRemove);
            }

            layoutConstraints.AddRange(layoutConstraintsUpdateData.ConstraintsToAdd);
        }

        /// <summary>
        /// Retrieves the order position based transpositions for updating a viewset container.
        /// When media have been added on session start after restoration occurred, added media are not contained in the existing <see cref="ViewsetDto"/>.
        /// In this case, the new media become visible after viewset saving only (they are added below existing media). In this case a list
        /// of <see cref="TreeNode{T}"/> outdated media is returned.
        /// </summary>
        /// <param name="viewsetContainer">The workspace tree node representing the viewset by means of a viewset container.</param>
        /// <param name="expandedViewset">The expanded viewset.</param>
        /// <param name="leaves">Contains all leaves of the viewset.</param>
        /// <param name="outdatedTreeNodes">All media which don't match a viewBox. </param>
        public static IDictionary<int, int> GetUpdateTranspositions(TreeNode<LightDeskMediaData> viewsetContainer, ExpandedViewset expandedViewset, IDictionary<int, TreeNode<LightDeskMediaData>> leaves, out IList<TreeNode<LightDeskMediaData>> outdatedTreeNodes)
        {
            outdatedTreeNodes = new List<TreeNode<LightDeskMediaData>>();

            IDictionary<int, Guid> orderPositionGuidMap;
            var transpositions = new Dictionary<int, int>();

            // Stored viewset data takes priority. Empty or null view boxes are skipped, and
            // duplicate order positions would make ToDictionary throw.
            if (viewsetContainer.Data.AdditionalData.TryGetValue(KeyAdditionalDataViewset, out var additionalData))
            {
                var viewsetData = (ViewsetDto)additionalData;

                orderPositionGuidMap = viewsetData
                        .ViewBoxes
                        .Where(viewBox => viewBox is not null && viewBox.AssociatedImageGuid != Guid.Empty)
                        .ToDictionary(viewBox => viewBox.OrderPosition, viewBox => viewBox.AssociatedImageGuid);
            }
            else
            {
                // Without stored viewset data, the current leaves define the mapping, skipping
                // leaves without a model.
                orderPositionGuidMap = leaves.Where(leaf => !(leaf.Value.Data?.Model is null))
                                             .ToDictionary(leaf => leaf.Key, leaf => leaf.Value.Data.Model.Guid);
            }

            foreach (var orderPositionBasedGuid in orderPositionGuidMap)
            {
                var containingKeyValuePair = expandedViewset.Media.Where(item => item.Value.Info.Guid ==
                                                                                 orderPositionBasedGuid.Value).ToList();

                if (containingKeyValuePair.Any())
                {
                    var firstEntry = containingKeyValuePair[0];

                    // The same media appearing twice would make the mapping ambiguous.
                    if (containingKeyValuePair.Count > 1)
                    {
                        throw new OwsInvalidDataException($"The viewset with id {expandedViewset.ScanModel.Id} contains the media summary data with id {firstEntry.Value.Info.Guid} more than once.");
                    }

                    transpositions.Add(orderPositionBasedGuid.Key,
                        firstEntry.Key);
                }
                else
                {
                    // Media missing from the expanded viewset are reported back instead of being
                    // mapped.
                    outdatedTreeNodes.AddRange(leaves.Values.Where(
                    leaf => leaf.Data.Model?.Guid == orderPositionBasedGuid.Value));
                }
            }

            return transpositions;
        }

        /// <summary>
        /// Checks if a tree node has media data which does not represent a placeholder.
        /// </summary>
        /// <param name="treeNode">The tree node to check.</param>
        public static bool IsPlaceHolderTreeNode(TreeNode<LightDeskMediaData> treeNode)
        {
            // Returns true only for nodes whose data is present and is not a placeholder.
            return treeNode.Data != null && !treeNode.Data.RepresentsPlaceholder();
        }

        /// <summary>
        /// Removes <see cref="TreeNode{T}"/>s with media data from a <see cref="ICollection{T}"/> which match a specified condition.
        /// </summary>
        /// <param name="treeNodes">The <see cref="ICollection{T}"/> to remove items from.</param>
        /// <param name="predicate">A predicate, which has to match for a <see cref="TreeNode{T}"/> to fulfil the removal criteria.</param>
        /// <returns>The removed <see cref="TreeNode{T}"/>s.</returns>
        public static ICollection<TreeNode<LightDeskMediaData>> RemoveTreeNodes(ICollection<TreeNode<LightDeskMediaData>> treeNodes, Predicate<TreeNode<LightDeskMediaData>> predicate)
        {
            // Matches are collected first and removed afterwards, so the tree is never changed
            // during traversal. Add throws if Traverse visits a node twice.
            var nodesToRemove = new Dictionary<TreeNode<LightDeskMediaData>, TreeNode<LightDeskMediaData>>();
            IList<TreeNode<LightDeskMediaData>> removedNodes = new List<TreeNode<LightDeskMediaData>>();

            void ProcessTreeNode(TreeNode<LightDeskMediaData> node)
            {
                if (predicate(node))
                {
                    nodesToRemove.Add(node, node.Parent);
                }
            }

            foreach (var treeNode in treeNodes)
            {
                treeNode.Traverse(ProcessTreeNode);
            }

            foreach (var treeNodeParentTuple in nodesToRemove)
            {
                // Root nodes are removed from the collection itself, and child nodes from their
                // parent.
                if (treeNodeParentTuple.Value is null)
                {
                    treeNodes.Remove(treeNodeParentTuple.Key);
                }
                else
                {
                    treeNodeParentTuple.Value.Remove(treeNodeParentTuple.Key);
                }

                removedNodes.Add(treeNodeParentTuple.Key);
            }

            return removedNodes;
        }

        /// <summary>
        /// Calculates a new <see cref="Size"/> for a given one by multiplying its members with a given delta value.
        /// </summary>
        /// <param name="size">The <see cref="Size"/> to be rescaled.</param>
        /// <param name="delta">The delta value of rescaling.</param>
        /// <returns>The rescaled <see cref="Size"/> if it is to be used for manually resizing a window.</returns>
        public static Size CalculateRescaledSize(Size size, double delta)
        {
            // The delta is relative: 0.1 means grow by 10% and -0.1 means shrink by 10%.
            var deltaValue = delta + 1;

            // When shrinking would break either minimum, the larger of the two ratios is used so
            // both minimums hold. Example: size 200×100 with minimums 50×50 gives max(0.25, 0.5) =
            // 0.5, which yields 100×50.
            if (deltaValue is < 1 && (size.Width * deltaValue < SharedProperties.MinMediaFrameWidth ||
                                      size.Height * deltaValue < SharedProperties.MinMediaFrameHeight))
            {
                deltaValue = Math.Max(SharedProperties.MinMediaFrameWidth / size.Width,
                    SharedProperties.MinMediaFrameHeight / size.Height);
            }
            else if (deltaValue is > 1 && (size.Width * deltaValue > SharedProperties.MaxMediaFrameWidth ||
                                           size.Height * deltaValue > SharedProperties.MaxMediaFrameHeight))
            {
                // When growing would exceed either maximum, the smaller ratio is used so both
                // maximums hold.
                deltaValue = Math.Min(SharedProperties.MaxMediaFrameWidth / size.Width,
                    SharedProperties.MaxMediaFrameHeight / size.Height);
            }
            else if (double.IsNaN(deltaValue))
            {
                // A NaN delta leaves the size unchanged. NaN fails both comparisons above, so only
                // this branch can catch it.
                deltaValue = 1;
            }

            return new Size(size.Width * deltaValue, size.Height * deltaValue);
        }
    }
}
