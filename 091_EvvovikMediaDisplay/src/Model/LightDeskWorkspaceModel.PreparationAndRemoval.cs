/*
 * Positions frames and placeholders as they are added to a light desk workspace, and removes
 * frames from it. When added, an item is either collapsed to zero size, left where it is for a
 * viewset update, or placed at an anchor and sized from the visible area, then clamped into that
 * area. RemoveLocked calls the external dependency's PreRemove, moves selection off a current
 * frame that is being removed, finds the first viewset node in RepresentationTree and runs
 * PerformRemove. It then puts placeholders into that viewset node where frames were removed, swaps
 * their LayoutConstraints entries, requests layout and calls PostRemove. The other helpers prune
 * empty viewset nodes and drop LayoutConstraints entries that no tree node references.
 */
namespace Evvovik.MediaDisplay.Model
{
    using VelnoLin.Business.MediaManagement.Contracts.Events.MediaFrameEvents;
    using VelnoLin.Business.MediaManagement.Contracts.Interaction;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
    using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
    using VelnoLin.Business.MediaManagement.Contracts.Viewset;
    using VelnoLin.Tools;
    using Evvovik.Sidexis.Business.Common;
    using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
    using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
    using Evvovik.Sidexis.Business.Common.Contracts.PatientManagement;
    using Evvovik.Sidexis.Business.Common.Contracts.Printing;
    using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
    using Evvovik.Sidexis.Business.Common.MediaWorkspace;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Windows;

    public partial class LightDeskWorkspaceModel : DynamicMediaWorkspaceBase,
        ILightDeskWorkspaceModel
    {
        /// <summary>
        /// Sets size, position, adapt mode and background on a frame being added; only the first
        /// matching flag among IsCollapsed, IsViewsetUpdate and HasAnchor takes effect.
        /// </summary>
        private void PrepareFrameOnAdd(IMediaFrameModel frame, int count, LightDeskWorkspaceModelAddMediaData addMediaData)
        {
            // A collapsed frame gets zero size but still falls through to the background
            // assignment below.
            if (addMediaData.IsCollapsed)
            {
                frame.Width = 0;
                frame.Height = 0;
            }
            else if (addMediaData.IsViewsetUpdate)
            {
                // Width ends at its original value; the interim zero makes the second assignment a
                // real change whenever that value is nonzero.
                var width = frame.Width;
                frame.Width = 0;
                frame.Width = width;
                frame.FrameAdaptMode = VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base.FrameAdaptMode.Manual;
            }
            else if (addMediaData.HasAnchor)
            {
                var xPos = addMediaData.Anchor.X;
                var yPos = addMediaData.Anchor.Y;

                // Size is the visible size divided by ResizeFactor; the defaults apply only when
                // the visible extent is zero or negative.
                var frameWidth = addMediaData.VisibleSize.Width > 0
                    ? addMediaData.VisibleSize.Width / ResizeFactor
                    : DefaultVisibleWidth;
                var frameHeight = addMediaData.VisibleSize.Height > 0
                    ? addMediaData.VisibleSize.Height / ResizeFactor
                    : DefaultVisibleHeight;

                FrameAdaptMode frameAdapt;

                // With ApplyVisibleSize the anchor is the frame's centre and the frame fits its
                // media. Otherwise the anchor is the top-left corner and the media fills the
                // frame.
                if (addMediaData.ApplyVisibleSize)
                {
                    xPos -= frameWidth / 2;
                    yPos -= frameHeight / 2;
                    frameAdapt = VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base.FrameAdaptMode.Fit;
                }
                else
                {
                    frameAdapt = VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base.FrameAdaptMode.Fill;
                }

                // A negative anchor coordinate is floored at zero before the offset is added, so
                // each step in count shifts the frame by one offset step from the anchor.
                frame.X = count * DefaultPositioningOffsetXDirection + Math.Max(0, xPos);
                frame.Y = count * DefaultPositioningOffsetYDirection + Math.Max(0, yPos);
                frame.Width = frameWidth;
                frame.Height = frameHeight;

                // Clamp so the frame stays inside the visible area. An unknown (zero) visible size
                // only keeps the frame off negative coordinates.
                frame.X = addMediaData.VisibleSize.Width > 0 ? Math.Min(Math.Max(0, frame.X), addMediaData.VisibleSize.Width - frame.Width) : Math.Max(0, frame.X);
                // For example, take a visible width of 1000, a frame width of 250, a centred
                // anchor at x 900 and count 0. That gives xPos 775, and the clamp reduces it to
                // min(775, 1000 - 250) = 750.
                frame.Y = addMediaData.VisibleSize.Height > 0 ? Math.Min(Math.Max(0, frame.Y), addMediaData.VisibleSize.Height - frame.Height) : Math.Max(0, frame.Y);

                frame.FrameAdaptMode = frameAdapt;
            }

            // Runs in every branch, and also when no flag is set, so every added frame takes the
            // workspace background.
            frame.FrameBackground = this.Background;
        }

        /// <summary>
        /// Uses the same placement rules as PrepareFrameOnAdd, but there is no adapt mode or
        /// background, and the collapsed case returns before any other step.
        /// </summary>
        private void PreparePlaceholderOnAdd(IPlaceholderModel placeholder, int count, LightDeskWorkspaceModelAddMediaData addMediaData)
        {
            if (addMediaData.IsCollapsed)
            {
                placeholder.Width = 0;
                placeholder.Height = 0;
                return;
            }

            // Viewset updates and anchorless adds leave the placeholder's existing geometry
            // untouched.
            if (addMediaData.IsViewsetUpdate || !addMediaData.HasAnchor)
            {
                return;
            }

            var xPos = addMediaData.Anchor.X;
            var yPos = addMediaData.Anchor.Y;

            var frameWidth = addMediaData.VisibleSize.Width > 0
                ? addMediaData.VisibleSize.Width / ResizeFactor
                : DefaultVisibleWidth;
            var frameHeight = addMediaData.VisibleSize.Height > 0
                ? addMediaData.VisibleSize.Height / ResizeFactor
                : DefaultVisibleHeight;

            // Centring on the anchor follows the same rule as for frames.
            if (addMediaData.ApplyVisibleSize)
            {
                xPos -= frameWidth / 2;
                yPos -= frameHeight / 2;
            }

            placeholder.X = count * DefaultPositioningOffsetXDirection + Math.Max(0, xPos);
            placeholder.Y = count * DefaultPositioningOffsetYDirection + Math.Max(0, yPos);
            placeholder.Width = frameWidth;
            placeholder.Height = frameHeight;

            // Uses the same clamp as for frames: the item stays within the visible extent when it
            // is known, otherwise only off negative coordinates.
            placeholder.X = addMediaData.VisibleSize.Width > 0 ? Math.Min(Math.Max(0, placeholder.X), addMediaData.VisibleSize.Width - placeholder.Width) : Math.Max(0, placeholder.X);
            placeholder.Y = addMediaData.VisibleSize.Height > 0 ? Math.Min(Math.Max(0, placeholder.Y), addMediaData.VisibleSize.Height - placeholder.Height) : Math.Max(0, placeholder.Y);
        }

        /// <summary>
        /// Removes viewset nodes left without children, publishes a ViewsetReadyToBeRemovedEvent
        /// with each one's model Guid, and returns the removed nodes.
        /// </summary>
        private IList<TreeNode<LightDeskMediaData>> RemoveEmptyViewsetNodes(TreeNode<LightDeskMediaData> rootNode)
        {
            static bool IsEmptyViewsetNode(TreeNode<LightDeskMediaData> node)
            {
                var childNodes = node.GetChildNodes();
                // A node without data counts as not empty, so only viewset representations without
                // children qualify.
                return (node?.Data?.IsViewsetRepresentation() ?? false) && !childNodes.Any();
            }

            var allEmptyViewsetNodes = LightDeskWorkspaceModelSupporter.RemoveTreeNodes(new[] { rootNode }, IsEmptyViewsetNode);
            foreach (var viewsetNode in allEmptyViewsetNodes)
            {
                this.EventAggregator.GetEvent<ViewsetReadyToBeRemovedEvent>().Publish(new ViewsetReadyToBeRemovedEventArgs(viewsetNode.Data.Model.Guid));
            }

            // The result is copied into a new list before it is returned.
            return allEmptyViewsetNodes.ToList();
        }

        /// <summary>
        /// Removes the given frames from the workspace.
        /// </summary>
        /// <param name="framesToRemove">The frames that should be removed.</param>
        /// <returns>Returns null.</returns>
        private object RemoveLocked(IEnumerable<IMediaFrameModel> framesToRemove)
        {
            try
            {
                // Null or empty input returns at once, before PreRemove or any change to
                // selection, tree or layout.
                if (framesToRemove is null)
                {
                    return null;
                }

                // An input that is already a list is reused, so a lazy sequence is enumerated only
                // once for all later checks.
                var itemsToRemove = framesToRemove as IList<IMediaFrameModel> ?? framesToRemove.ToList();
                if (!itemsToRemove.Any())
                {
                    return null;
                }

                // Taken before removal, and used later to decide whether the viewset is signalled.
                var wasPlaceholderRemoved = itemsToRemove.FirstOrDefault(f => f is IPlaceholderModel) != null;

                var externalDependency = InstanceExternalDependency as IMediaWorkspaceInstanceExternalDependency;
                externalDependency?.PreRemove(itemsToRemove);

                var currentMediaFrame = this.CurrentMediaFrame;

                // Selection is moved only when the current frame is among those being removed, and
                // before PerformRemove runs.
                if (itemsToRemove.Contains(currentMediaFrame))
                {
                    SelectElementOnRemove(itemsToRemove, currentMediaFrame);
                }

                //NOTE: get viewset information, if frames of viewsets should be removed, to restore them later
                TreeNode<LightDeskMediaData>? viewsetNode = null;
                // Guid.Empty means no viewset was found; the check in the callback keeps the first
                // viewset node in traversal order and ignores later ones.
                var viewsetGuid = Guid.Empty;

                void CheckIfTreeNodeIsViewsetRepresentation(TreeNode<LightDeskMediaData> node)
                {
                    if (viewsetGuid == Guid.Empty
                        && node.Data.RepresentsViewset
                        && node.Data.Media is Viewset viewset)
                    {
                        viewsetGuid = viewset.Guid;
                        viewsetNode = node;
                    }
                }

                // The tree is searched before PerformRemove, so viewsetNode can refer to a node
                // that the removal takes out.
                this.RepresentationTree.Traverse(CheckIfTreeNodeIsViewsetRepresentation);

                var allRemovedTreeNodes = this.PerformRemove(itemsToRemove, null);

                // If any removed node represents a viewset, no placeholders are substituted at
                // all.
                if (!allRemovedTreeNodes.Any(node => node.Data.RepresentsViewset))
                {
                    foreach (var treeNode in allRemovedTreeNodes)
                    {
                        // Removed placeholders are not replaced. Only removed nodes that carry an
                        // order position get a placeholder.
                        if (!treeNode.Data.RepresentsPlaceholder())
                        {
                            // insert a placeholder element to replace the removed item
                            if (treeNode.Data.AdditionalData.Any())
                            {
                                if (treeNode.Data.AdditionalData.ContainsKey(LightDeskWorkspaceModelSupporter.KeyAdditionalDataOrderPosition))
                                {
                                    // NOTE: create a substitutions as placeholder if there is a representing viewset in workspace
                                    if (viewsetNode != null)
                                    {
                                        // The placeholder takes the removed frame's order
                                        // position, position and size, so it holds the same slot
                                        // in the viewset.
                                        var placeholderModel = new PlaceholderModel(viewsetGuid, (int)treeNode.Data.AdditionalData[LightDeskWorkspaceModelSupporter.KeyAdditionalDataOrderPosition])
                                        {
                                            X = treeNode.Data.Frame.X,
                                            Y = treeNode.Data.Frame.Y,
                                            Width = treeNode.Data.Frame.Width,
                                            Height = treeNode.Data.Frame.Height
                                        };

                                        // The new constraint reuses the removed frame's bounding
                                        // box but is keyed to the placeholder's Guid.
                                        var layoutConstraint = new LayoutConstraint(placeholderModel.Guid, treeNode.Data.Constraint.BoundingBox);

                                        viewsetNode.Add(new TreeNode<LightDeskMediaData>
                                        {
                                            Data = new LightDeskMediaData
                                            {
                                                Placeholder = placeholderModel,
                                                Constraint = layoutConstraint,
                                                AdditionalData = { new KeyValuePair<string, object>(LightDeskWorkspaceModelSupporter.KeyAdditionalDataOrderPosition, placeholderModel.OrderPosition) }
                                            }
                                        });

                                        ProtectedPlaceholders.Add(placeholderModel);
                                        // The removed frame's constraint is swapped for the
                                        // placeholder's, so LayoutConstraints keeps one entry for
                                        // that slot.
                                        LayoutConstraints.Remove(treeNode.Data.Constraint);
                                        LayoutConstraints.Add(layoutConstraint);
                                    }
                                    else
                                    {
                                        // Reached only when the removed node has an order position
                                        // but no viewset node was found.
                                        this.Logger.Warn("Cannot replace frame to remove by placeholder, as there is no viewset tree node or OrderPosition information for removed frame!");
                                    }
                                }
                            }
                        }
                    }
                }

                // Layout is requested after all tree and constraint changes and before PostRemove.
                this.PerformRequestLayout(false);

                externalDependency?.PostRemove(itemsToRemove);

                // The viewset is signalled only if a placeholder was among the removed items and a
                // viewset node had been found.
                if (wasPlaceholderRemoved && viewsetGuid != Guid.Empty)
                {
                    // NOTE: inform viewset interactor that we changed anything in the viewset workspace and should be redrawn
                    this.ViewsetChangedBroker.Signal(new ViewsetChangedPayload(true, viewsetGuid, 0, false, true));
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed; steps after the failing one, such as
                // PostRemove, do not run.
                this.Logger.Error(ex);
            }

            return null;
        }

        private void RemoveOrphanedConstraints()
        {
            // The copy starts with every constraint, so LayoutConstraints is changed only after
            // the tree traversal ends.
            var orphanedConstraints = new List<LayoutConstraint>(this.LayoutConstraints);
            // Remove all keys that are in the tree
            this.RepresentationTree.Traverse(node =>
            {
                // Constraints of tree nodes that are not in the copy are ignored; whatever is
                // still in the copy afterwards is referenced by no node.
                orphanedConstraints.Remove(node.Data.Constraint);
            });
            // Remove remaining orphaned keys
            foreach (var constraint in orphanedConstraints)
            {
                this.LayoutConstraints.Remove(constraint);
            }
        }
    }
}
