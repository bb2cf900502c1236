using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;

namespace Evvovik.Business.MediaDisplay
{
    /// <summary>
    /// Implements the actions taken, when updating the lightDesk's presentation.
    /// </summary>
    public partial class LightDeskWorkspaceModel
    {
        #region Private

        private void PerformContinueOrRetakeUpdate(TreeNode<LightDeskMediaData> viewsetContainer, ExpandedViewset expandedViewset, IEnumerable<TreeNode<LightDeskMediaData>> outdatedTreeNodes)
        {
            var leafNodes = viewsetContainer.GetLeaves();

            // Is used to implicitly check the order positions and associate between leaves and new media
            var leaves = leafNodes.ToDictionary(leaf => (int) leaf.Data.AdditionalData[KeyAdditionalDataOrderPosition], leaf => leaf);

            // These are the leaves, that are not an empty placeholder!
            // We need these leaves for the LAYOUT TRANSPLANTATION
            var notEmptyLeaves = leaves
                .Where(leaf => leaf.Value.Data.Model != null)
                .ToDictionary(leaf => leaf.Key, leaf => leaf.Value);

            // These are the new positions of the new media, that we need to fill the leaves with new media!
            // We need these frames for the LAYOUT TRANSPLANTATION.
            var newGeometry = leaves.ToDictionary(leaf => leaf.Key, leaf => leaf.Value.Data.RepresentsPlaceholder()
                ? new Rect(leaf.Value.Data.Placeholder.X, leaf.Value.Data.Placeholder.Y, leaf.Value.Data.Placeholder.Width, leaf.Value.Data.Placeholder.Height)
                : new Rect(leaf.Value.Data.Frame.X, leaf.Value.Data.Frame.Y, leaf.Value.Data.Frame.Width, leaf.Value.Data.Frame.Height));

            // These are the summaries of the new media, that need to be added to the leaves.
            var summaries = expandedViewset.Media
                .Where(summary => (leaves.ContainsKey(summary.Key) && notEmptyLeaves.Values.FirstOrDefault(leaf => leaf.Data.Model.Guid == summary.Value.Info.Guid) == null))
                .ToDictionary(summary => summary.Key, summary => summary.Value);

            // prepare layout transplantation
            var newLayoutConstraints = new List<LayoutConstraint>();
            var itemsToRemove = new List<IPlaceholderModel>();
            var framesToRemove = new List<IMediaFrameModel>();

            // We are switching from normal media to a placeholder that represents nothing, OR we want to switch normal media. In both cases the
            // current media will be removed. We need to remove FRAMES (normal media) or PLACEHOLDERS (from placeholder switching, they do not have 
            // frames yet!)
            // But we also need to remove their constraints to avoid invisible restricted rectangles!
            foreach (var outdated in outdatedTreeNodes)
            {
                framesToRemove.Add(outdated.Data.Frame);
                newLayoutConstraints.Add(outdated.Data.Constraint);

                // Clearing the constraint reference means no node refers to it any more;
                // RemoveOrphanedConstraints then drops it, and the loop below removes it
                // explicitly as well.
                outdated.Data.Constraint = null;
                outdated.Data.Frame = null;
                outdated.Data.Model = null;
            }

            // If we are switching from a placeholder to normal media, we need to clean the placeholders
            foreach (var outdatedPlaceholder in leaves.Where(leaf => summaries.ContainsKey(leaf.Key) && leaf.Value.Data.RepresentsPlaceholder()).Select(leaf => leaf.Value))
            {
                itemsToRemove.Add(outdatedPlaceholder.Data.Placeholder);
                newLayoutConstraints.Add(outdatedPlaceholder.Data.Constraint);

                // The leaf itself stays in the tree and is handed to PerformAdd below; only the
                // placeholder model and its constraint are discarded.
                outdatedPlaceholder.Data.Constraint = null;
                outdatedPlaceholder.Data.Placeholder = null;
            }

            // Create new frames
            var layoutConstraints = PerformAdd(expandedViewset, leaves.Where(leaf => summaries.ContainsKey(leaf.Key)).ToDictionary(leaf => leaf.Key, leaf => leaf.Value), LoadModels(summaries), newGeometry);

            // Remove item
            PerformRemove(framesToRemove, itemsToRemove);

            foreach (var constraint in newLayoutConstraints)
            {
                LayoutConstraints.Remove(constraint);
            }

            // The new constraints are added only after PerformRemove has run
            // RemoveOrphanedConstraints, so they cannot be dropped as orphans before they are
            // attached to tree nodes.
            LayoutConstraints.AddRange(layoutConstraints);

            // Set selection to root
            SetSelectedElementForViewsetUpdate(new List<TreeNode<LightDeskMediaData>> { viewsetContainer }, new ViewsetChangedPayload((Guid) viewsetContainer.Data.Model.Guid));
        }

        private List<TreeNode<LightDeskMediaData>> PerformRemove(IList<IMediaFrameModel> framesToRemove, IList<IPlaceholderModel> placeholdersToRemove)
        {
            List<TreeNode<LightDeskMediaData>> treeNodesToRemove = null;

            var hasFramesToRemove = framesToRemove != null && framesToRemove.Any();
            var hasPlaceholdersToRemove = placeholdersToRemove != null && placeholdersToRemove.Any();

            if (!hasFramesToRemove && !hasPlaceholdersToRemove)
            {
                // Returns null rather than an empty list when there is nothing to remove.
                return treeNodesToRemove;
            }

            var itemsToRemove = new List<IIdentifyable>();

            if (hasFramesToRemove)
            {
                itemsToRemove.AddRange(framesToRemove);
            }

            if (hasPlaceholdersToRemove)
            {
                itemsToRemove.AddRange(placeholdersToRemove);
            }

            // Both collections batch their change notifications until the end of this block.
            using (MediaFramesInternal.BeginBulkChange())
            using (ProtectedPlaceholders.BeginBulkChange())
            {
                treeNodesToRemove = new List<TreeNode<LightDeskMediaData>>();

                RepresentationTree.Traverse(
                    (treeNode, input, output) =>
                    {
                        var id = treeNode.Data.RepresentsPlaceholder() ? (IIdentifyable) treeNode.Data.Placeholder : treeNode.Data.Frame;
                        if (itemsToRemove.Contains(id))
                        {
                            treeNodesToRemove.Add(treeNode);
                        }
                    },
                    treeNodesToRemove, treeNodesToRemove
                );

                // Remove tree nodes
                RemoveTreeNodes(treeNodesToRemove, treeNode => treeNodesToRemove.Contains(treeNode));

                // Remove from ui
                itemsToRemove.ForEach(item =>
                {
                    var mediaFrameModel = item as IMediaFrameModel;
                    // Any item that is not a frame is treated as a placeholder.
                    if (mediaFrameModel == null)
                    {
                        ProtectedPlaceholders.Remove(item as IPlaceholderModel);
                    }
                    else
                    {
                        MediaFramesInternal.Remove(mediaFrameModel);
                    }
                });

                // Remove placeholder alone in viewset if necessary
                if (hasFramesToRemove)
                {
                    var lonelyPlaceholdersToRemove = new List<IPlaceholderModel>();
                    RepresentationTree.Traverse(
                        (treeNode, input, output) =>
                        {
                            if (treeNode.Data.RepresentsPlaceholder())
                            {
                                // Skips placeholders already collected through a sibling, so each
                                // group of siblings is added once.
                                if (!lonelyPlaceholdersToRemove.Contains(treeNode.Data.Placeholder))
                                {
                                    if (treeNode.Parent != null && treeNode.Parent.Data.RepresentsViewset())
                                    {
                                        if (treeNode.Parent.Children.All(node => node.Data.RepresentsPlaceholder()))
                                        {
                                            lonelyPlaceholdersToRemove.AddRange(treeNode.Parent.Children.Select(node => node.Data.Placeholder));
                                        }
                                    }
                                }
                            }
                        },
                        lonelyPlaceholdersToRemove, lonelyPlaceholdersToRemove);

                    var currentPlaceholder = CurrentPlaceholder;
                    // The selection is moved away from the current placeholder before its node and
                    // model disappear.
                    if (lonelyPlaceholdersToRemove.Contains(currentPlaceholder))
                    {
                        SelectElementOnRemove(lonelyPlaceholdersToRemove, currentPlaceholder);
                    }

                    RemoveTreeNodes(new List<TreeNode<LightDeskMediaData>> { RepresentationTree },
                        treeNode => treeNode.Data.RepresentsPlaceholder() && lonelyPlaceholdersToRemove.Contains(treeNode.Data.Placeholder));

                    lonelyPlaceholdersToRemove.ForEach(placeholder =>
                        {
                            ProtectedPlaceholders.Remove(placeholder);
                        }
                    );
                }
            }

            // These run after both bulk changes have ended. Empty viewset nodes go first, so the
            // constraints they held become orphaned and are dropped next.
            RemoveEmptyViewsetNodes(RepresentationTree);
            RemoveOrphanedConstraints();

            return treeNodesToRemove;
        }

        private IEnumerable<TreeNode<LightDeskMediaData>> PerformSwapUpdate(TreeNode<LightDeskMediaData> viewsetContainer, ExpandedViewset expandedViewset)
        {
            var leaves = viewsetContainer.GetLeaves();
            // ToDictionary throws on a duplicate key, so two leaves with the same order position,
            // or two leaves both falling back to -1, abort the swap.
            var leavesDictionary = leaves.ToDictionary(GetOrderPositionFromTreeNode);

            // Get transposition lists, precondition structure of frames
            IEnumerable<KeyValuePair<int, int>> transpositions = CalculatePermutation(expandedViewset, GetUpdateTranspositions(viewsetContainer, expandedViewset, leavesDictionary, out var nonTemporaryLoadedSummaries));

            // The initial update is done in a way, that we can avoid translocation frames. In case of updates we need 
            // to ensure this explicitly here: Translocation
            transpositions = from transposition in transpositions where transposition.Key != transposition.Value select transposition;

            // Remove all transpositions that involve frames, that were not added to this viewset
            transpositions = from transposition in transpositions where leavesDictionary.ContainsKey(transposition.Key) select transposition;

            var swappingData = CreateSwapUpdateData(expandedViewset, leavesDictionary, transpositions);
            ExecuteSwapUpdate(LayoutConstraints, leavesDictionary, swappingData);

            // Passes on the summaries returned through the out parameter of
            // GetUpdateTranspositions.
            return nonTemporaryLoadedSummaries;
        }

        private int GetOrderPositionFromTreeNode(TreeNode<LightDeskMediaData> leaf)
        {
            if(leaf.Data.AdditionalData != null && leaf.Data.AdditionalData.ContainsKey(KeyAdditionalDataOrderPosition))
                return (int) leaf.Data.AdditionalData[KeyAdditionalDataOrderPosition];

            if (leaf.Data.RepresentsPlaceholder())
                return leaf.Data.Placeholder.OrderPosition;

            // -1 marks a leaf with neither a stored order position nor a placeholder.
            return -1;
        }

        private void PrepareFrameOnAdd(IMediaFrameModel frame, Size visibleSize, Point anchor, int count, bool centeredAnchor, bool applyAutoLayout, bool isViewsetUpate, bool setProperties)
        {
            if (applyAutoLayout)
            {
                // A zero size leaves sizing to the auto layout.
                frame.Width = 0;
                frame.Height = 0;
            }
            else
            {
                if (isViewsetUpate)
                {
                    //at FrameAdaptMode.KeepCurrentScale a previous adaption is seemingly taken into account
                    //therefore we destroy that state visuell here before setting the adaption mode
                    var currWidth = frame.Width;
                    frame.Width = 0;
                    frame.Width = currWidth;
                    frame.Adapt(FrameAdaptMode.KeepCurrentScale);
                }
                else if (setProperties)
                {
                    var anchorLeft = anchor.X;
                    var anchorTop = anchor.Y;
                    //the visible size may be inaccurate and should therefore only be trusted if it is positive!
                    double frameWidth = visibleSize.Width > 0 ? (visibleSize.Width / DefaultFrameToVisibleSizeFactor) : DefaultVisibleWidth;
                    double frameHeight = visibleSize.Height > 0 ? (visibleSize.Height / DefaultFrameToVisibleSizeFactor) : DefaultVisibleHeight;

                    FrameAdaptMode adaptMode;
                    if (centeredAnchor)
                    {
                        // A centered anchor is moved by half the frame size, so an anchor at 500
                        // with a width of 400 gives a left edge of 300.
                        anchorLeft = anchorLeft - frameWidth /2;
                        anchorTop = anchorTop - frameHeight /2;

                        adaptMode = FrameAdaptMode.KeepScaleAndMoveInlays;
                    }
                    else
                    {
                        adaptMode = FrameAdaptMode.KeepScaleAndIgnoreVisual;
                    }


                    // Initial positions
                    frame.X = count * DefaultPositioningOffsetXDirection + Math.Max(0, anchorLeft);
                    frame.Y = count * DefaultPositioningOffsetYDirection + Math.Max(0, anchorTop);

                    // Size
                    frame.Width = frameWidth;
                    frame.Height = frameHeight;

                    // Be sure the bounds are not left
                    frame.X = visibleSize.Width > 0 ? Math.Min(Math.Max(0, frame.X), visibleSize.Width - frame.Width) : Math.Max(0, frame.X);
                    frame.Y = visibleSize.Height > 0 ? Math.Min(Math.Max(0, frame.Y), visibleSize.Height - frame.Height) : Math.Max(0, frame.Y);

                    frame.Adapt(adaptMode);
                }
            }

            // Set interaction
            frame.SetInteraction(Interaction);
        }

        private void PreparePlaceholderOnAdd(IPlaceholderModel placeholder, Size visibleSize, Point anchor, int count, bool centeredAnchor, bool applyAutoLayout, bool isViewsetUpate, bool setProperties)
        {
            if (applyAutoLayout)
            {
                // Prevent rescaling of the frames as long as we have unknown dimensions
                placeholder.Width = 0;
                placeholder.Height = 0;
            }
            else
            {
                // On a viewset update the placeholder keeps its current geometry.
                if (!isViewsetUpate)
                {
                    if (setProperties)
                    {
                        var anchorLeft = anchor.X;
                        var anchorTop = anchor.Y;

                        // the visible size may be inaccurate and should therefore only be trusted if it is positive!
                        var frameWidth = visibleSize.Width > 0 ? visibleSize.Width / DefaultFrameToVisibleSizeFactor : DefaultVisibleWidth;
                        var frameHeight = visibleSize.Height > 0 ? visibleSize.Height / DefaultFrameToVisibleSizeFactor : DefaultVisibleHeight;

                        if (centeredAnchor)
                        {
                            anchorLeft = anchorLeft - frameWidth / 2;
                            anchorTop = anchorTop - frameHeight / 2;
                        }

                        placeholder.X = count * DefaultPositioningOffsetXDirection + Math.Max(0, anchorLeft);
                        placeholder.Y = count * DefaultPositioningOffsetYDirection + Math.Max(0, anchorTop);
                        placeholder.Width = frameWidth;
                        placeholder.Height = frameHeight;

                        placeholder.X = visibleSize.Width > 0 ? Math.Min(Math.Max(0, placeholder.X), visibleSize.Width - placeholder.Width) : Math.Max(0, placeholder.X);
                        placeholder.Y = visibleSize.Height > 0 ? Math.Min(Math.Max(0, placeholder.Y), visibleSize.Height - placeholder.Height) : Math.Max(0, placeholder.Y);
                    }
                }
            }
        }

        private void RemoveOrphanedConstraints()
        {
            // Remove layout constraints entirely
            var orphandedConstraints = new List<LayoutConstraint>(LayoutConstraints);
            // Every constraint is checked against the whole tree; those still referenced by a node
            // are taken off the copied list, and the rest are removed afterwards, so
            // LayoutConstraints is never changed while it is being enumerated.
            foreach (var constraint in LayoutConstraints)
            {
                RepresentationTree.Traverse((node, input, output) =>
                {
                    if (constraint == node.Data?.Constraint)
                    {
                        orphandedConstraints.Remove(constraint);
                    }
                }, orphandedConstraints, orphandedConstraints);
            }

            // Remove orphaned ones
            foreach (var constraint in orphandedConstraints)
            {
                LayoutConstraints.Remove(constraint);
            }
        }

        private void ResetMaximizeFrame(bool performUpdate = true)
        {
            // Listeners are detached before the frame is restored, so the restore and adapt below
            // are not reported to them.
            MaximizedFrameChangeListener.DetachAll();
            RestoreMaximizedFrameInfo.Restore(ProtectedMaximizedFrame);
            // default(FrameAdaptMode) is the enum member with value zero.
            ProtectedMaximizedFrame?.Adapt(default(FrameAdaptMode));
            ProtectedMaximizedFrame = null;

            if (performUpdate)
            {
                // The notification is raised on a separate task and is not awaited, so it can
                // arrive after this method has returned.
                Task.Factory.StartNew(() => { RaisePropertyChanged("MaximizedFrame"); });
            }
        }

        #endregion Private
    }
}
