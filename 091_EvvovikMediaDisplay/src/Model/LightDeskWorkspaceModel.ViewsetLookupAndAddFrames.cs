/*
 * Finds nodes in the light desk representation tree by order position or by viewset, and adds,
 * prepares and removes media frames and placeholders. Adding starts at the two-argument
 * PerformAddFrames. It builds frames and expanded viewsets when the caller supplied none, inserts
 * the tree nodes, gathers their placeholders, calls DoAdd, prunes nodes without a placeholder and
 * requests one layout. Removal closes each frame and releases its medium, then refreshes media
 * even on failure. RepresentationTree, ProtectedPlaceholders and ViewsetInformation are shared
 * state that these methods read and change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Viewset;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.LightDesk;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.Printing;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using Evvovik.Sidexis.Business.Common.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Media;

namespace Evvovik.MediaDisplay.Model
{
    public partial class LightDeskWorkspaceModel : DynamicMediaWorkspaceBase, ILightDeskWorkspaceModel
    {
        #region Methods

        /// <summary>
        /// Prepares each placeholder in turn and reports progress after each one, whether it
        /// succeeded or not, because the increment sits in finally. Only placeholders prepared
        /// without an OwsBaseException reach ProtectedPlaceholders. The counter passed to
        /// PreparePlaceholderOnAdd is the count before the current one, so the first placeholder
        /// sees 0. Other exception types escape the loop, after progress for that placeholder is
        /// still reported.
        /// </summary>
        private int DoPublishedAddForPlaceholders(IProgressSequence progress, LightDeskWorkspaceModelAddMediaData addMediaData)
        {
            var addedFrames = new List<IPlaceholderModel>();
            var maxProgress = 0;
            foreach (var placeholder in addMediaData.Placeholders)
            {
                try
                {
                    PreparePlaceholderOnAdd(placeholder,
                        maxProgress,
                        addMediaData);
                    addedFrames.Add(placeholder);
                }
                catch (OwsBaseException e)
                {
                    Logger.Error($"Couldn't prepare placeholder with identifiable ID={placeholder.Guid}.", e);
                }
                finally
                {
                    progress.Progress(++maxProgress);
                }
            }
            if (addedFrames.Any())
            {
                ProtectedPlaceholders.AddRange(addedFrames);
            }
            // Returns the number of placeholders attempted, not the number added: three
            // placeholders with one failing return 3 but add two.
            return maxProgress;
        }

        /// <summary>
        /// For frames with layout information where either preferred size was set, saves both sizes
        /// and resets them to the undefined size before writing the saved values back. This way
        /// each property receives a different value before its original one, rather than the same
        /// value again.
        /// </summary>
        private void FixIncorrectLayoutSizes(IEnumerable<IMediaFrameModel> frames)
        {
            frames.Where(f => f.LayoutInformation != null && (f.LayoutInformation.PreferredWidth.WasSet() || f.LayoutInformation.PreferredHeight.WasSet())).ForEach(f =>
            {
                var width = f.LayoutInformation.PreferredWidth;
                var height = f.LayoutInformation.PreferredHeight;
                f.LayoutInformation.PreferredWidth = LayoutSizeTypeService.Instance.UndefinedLayoutSize;
                f.LayoutInformation.PreferredHeight = LayoutSizeTypeService.Instance.UndefinedLayoutSize;
                f.LayoutInformation.PreferredWidth = width;
                f.LayoutInformation.PreferredHeight = height;
            });
        }

        /// <summary>
        /// Scans the leaves and returns the first whose AdditionalData holds a positive order
        /// position equal to the argument. Leaves without that entry are skipped. A requested
        /// position of 0 or below can never match, so it yields null, as does no match at all.
        /// </summary>
        private TreeNode<LightDeskMediaData> GetFrameForOrderPosition(int orderPosition)
        {
            foreach (var leaf in RepresentationTree.GetLeaves())
            {
                leaf.Data.AdditionalData.TryGetValue(LightDeskWorkspaceModelSupporter.KeyAdditionalDataOrderPosition, out var orderPositionObject);
                if (orderPositionObject == null)
                {
                    continue;
                }
                var tmpOrderPosition = (int)orderPositionObject;
                if (tmpOrderPosition <= 0 || tmpOrderPosition != orderPosition)
                {
                    continue;
                }
                return leaf;
            }

            return null;
        }

        /// <summary>
        /// Prefers the order position stored in AdditionalData, checking that dictionary for null
        /// first. Without it, a placeholder node falls back to its placeholder's OrderPosition and
        /// any other node gives -1.
        /// </summary>
        private int GetOrderPositionFromTreeNode(TreeNode<LightDeskMediaData> leaf)
        {
            if (leaf.Data.AdditionalData != null && leaf.Data.AdditionalData.ContainsKey(LightDeskWorkspaceModelSupporter.KeyAdditionalDataOrderPosition))
            {
                return (int)leaf.Data.AdditionalData[LightDeskWorkspaceModelSupporter.KeyAdditionalDataOrderPosition];
            }

            return leaf.Data.RepresentsPlaceholder() ? leaf.Data.Placeholder.OrderPosition : -1;
        }

        /// <summary>
        /// Collects every node that represents a viewset, in the order Traverse visits them.
        /// </summary>
        private IEnumerable<TreeNode<LightDeskMediaData>> GetViewsetContainers()
        {
            var viewsetContainers = new List<TreeNode<LightDeskMediaData>>();
            RepresentationTree.Traverse(node =>
            {
                if (node.Data.RepresentsViewset())
                {
                    viewsetContainers.Add(node);
                }
            });
            return viewsetContainers;
        }

        /// <summary>
        /// Returns the viewset nodes whose effective viewset for the payload's ViewsetGuid differs
        /// from their current viewset. A node is skipped when no Sidexis viewset of its type has
        /// that guid, or when its placeholder has no camera information. The viewset is adjusted
        /// for camera state before the comparison.
        /// </summary>
        private IList<TreeNode<LightDeskMediaData>> GetViewsetContainers(ViewsetChangedPayload payload)
        {
            var viewsetContainers = new List<TreeNode<LightDeskMediaData>>();

            RepresentationTree.Traverse(node =>
            {
                if (!node.Data.RepresentsViewset())
                {
                    return;
                }
                var viewsetGuid = payload.NewState.Data.ViewsetGuid;

                var viewset = node.Data.NoTablePlaceHolder.Viewsets
                    .GetAllByPlatformTypeAndViewsetTypeSortedByOrderPosition(PlatformPluginTypeService.Instance.Sidexis,
                        node.Data.ViewsetRuntimeInformation.ViewsetType)
                    .FirstOrDefault(f => f.Guid == viewsetGuid);

                if (viewset == null)
                {
                    return;
                }

                var cameraProperties = Media.GetMediaInformation<IMediaCameraInformation>(node.Data.NoTablePlaceHolder.Uuid);
                if (cameraProperties == null)
                {
                    return;
                }

                // When the mirror service applies to this camera, the viewset is replaced by its
                // variant for the camera's mirror state.
                if (AdditionalOverallFunctionService.Instance.MirrorService.UseOverHead(cameraProperties))
                {
                    viewset = viewset.ByAdditionalOverallFunction(AdditionalOverallFunctionService.Instance.MirrorService,
                        AdditionalOverallFunctionService.Instance.MirrorService.GetState(cameraProperties));
                }

                // A viewset that carries the fog function is swapped for its variant matching the
                // camera's fog state whenever the camera itself does not have the fog function.
                if (viewset.AdditionalOverallFunction == AdditionalOverallFunctionService.Instance.FogService.Id &&
                    cameraProperties.AdditionalOverallFunction != AdditionalOverallFunctionService.Instance.FogService.Id)
                {
                    viewset = viewset.ByAdditionalOverallFunction(AdditionalOverallFunctionService.Instance.FogService,
                        AdditionalOverallFunctionService.Instance.FogService.GetState(cameraProperties));
                }

                // Nodes already showing the effective viewset are left out, so only nodes that
                // need a change are returned.
                if (viewset.Guid != node.Data.NoTablePlaceHolder.Viewsets.CurrentViewset.Guid)
                {
                    viewsetContainers.Add(node);
                }
            });

            return viewsetContainers;
        }

        /// <summary>
        /// Creates a DTO and appends it to ViewsetInformation before filling it, so the list holds
        /// the same instance that is populated later. Earlier entries are cleared only when the
        /// tree has children; with an empty tree the new DTO is appended to whatever is already
        /// there.
        /// </summary>
        private ViewsetWorkspaceHelperDto GetViewsetInfo(object data)
        {
            var viewsetInfo = new ViewsetWorkspaceHelperDto();

            if (RepresentationTree.Children.Count != 0)
            {
                ViewsetInformation.Clear();
            }

            ViewsetInformation.Add(viewsetInfo);

            var viewsetNode = GetViewsetContainers().FirstOrDefault();
            
            // Without a viewset node the DTO stays empty but remains registered.
            if (viewsetNode == null)
            {
                return viewsetInfo;
            }

            var frameGuidsForViewset = new List<Guid>();

            // Only the first viewset node is used; each frame node below it contributes the
            // FrameGuid from its viewset additional data.
            viewsetNode.Traverse(node =>
            {
                if (node.Data.RepresentsFrame())
                {
                    frameGuidsForViewset.Add(node.Data.AdditionalData
                        .GetByKey(IMediaFrameModelSupporter.KeyAdditionalViewsetData).FrameGuid);
                }
            });

            // The DTO is left empty only when there are neither frames nor placeholders.
            // Placeholders alone still fill it with an empty guid list and the viewset guid.
            if (!frameGuidsForViewset.Any() && !Placeholders.Any())
            {
                return viewsetInfo;
            }

            viewsetInfo.FrameGuids = frameGuidsForViewset;
            viewsetInfo.ViewsetGuid = viewsetNode.Data.ViewsetRuntimeInformation.ViewsetGuid;

            return viewsetInfo;
        }

        /// <summary>
        /// Each frame is closed, then its medium is released, then its MediaRoot is cleared, in
        /// that order. If one frame throws, the stack trace is logged and the exception rethrown,
        /// so later frames are not processed. UpdateMedia runs in every case.
        /// </summary>
        private void HandleFramesRemovedAndReleaseLocks(IEnumerable<IMediaFrameModel> framesToRemove)
        {
            try
            {
                foreach (var frame in framesToRemove)
                {
                    frame.OnClosing();
                    frame.OnClosed();
                    ReleaseMediumForFrame(frame);
                    frame.MediaRoot = null;
                }
            }
            catch (Exception exception)
            {
                Logger.Error("Exception caught during execution of HandleFramesRemovedAndReleaseLocks" + exception.StackTrace);
                throw;
            }
            finally
            {
                UpdateMedia();
            }
        }

        /// <summary>
        /// Swaps the stored restore width and height, so 800 by 600 becomes 600 by 800 for a later
        /// restore. The frame is then oriented and set to the visible size so it stays maximized.
        /// </summary>
        private void HandleRotationUpdateOfMaximizedFrame(IMediaFrameModel frame)
        {
            var previousWidth = RestoreMaximizedFrameInfo.Width;

            RestoreMaximizedFrameInfo.Width = RestoreMaximizedFrameInfo.Height;
            RestoreMaximizedFrameInfo.Height = previousWidth;

            frame.AdaptSize(FrameAdaptMode.Orient);
            frame.Width = VisibleSize.Width;
            frame.Height = VisibleSize.Height;
        }

        /// <summary>
        /// Keeps only valid, openable entries under their original keys. Inputs 1, 2 and 3 with
        /// entry 2 not openable give keys 1 and 3. It throws when CanAdd rejects the remaining
        /// entries or memory is insufficient, and otherwise maps each key to the main model of its
        /// summary.
        /// </summary>
        private IDictionary<int, IMediaBaseModel> LoadModels(IDictionary<int, IMediaSummaryContainer> media)
        {
            var toOpen = media.Where(m => m.Value.IsValid() && m.Value.IsOpenable())
                .ToDictionary(m => m.Key, m => m.Value);
            if (!CanAdd(toOpen.Values))
            {
                throw new OwsInvalidDataException("The provided data cannot be added to the workspace (" + LogicalTypeName + "): " + string.Join(", ", toOpen));
            }
            if (!IsEnoughMemoryAvailableToOpenMedia(toOpen.Values))
            {
                throw new VelnoLin.Tools.Exceptions.OwsInsufficientMemoryException("Not enough memory available to add media to the workspace (" + LogicalTypeName + "): " + string.Join(", ", toOpen));
            }
            return toOpen.ToDictionary(m => m.Key, m => MediaHelper.GetMainModel(m.Value));
        }

        /// <summary>
        /// Acts only when showing deleted media is switched off, removing the frames whose medium
        /// is marked deleted. Switching it on adds nothing back here.
        /// </summary>
        private void MediaFilter_ShowDeletedDataChanged(bool showDeleted)
        {
            if (showDeleted)
            {
                return;
            }

            var shouldDeleted = MediaFrames.Where(x =>
            {
                var deletedInfo = x.GetMediumInformation<IDeletedInformation>();
                return deletedInfo.Deleted;
            }).ToList();

            Remove(shouldDeleted);
        }

        private IEnumerable<LayoutConstraint> PerformAdd(ExpandedViewset expandedViewset,
            IDictionary<int, TreeNode<LightDeskMediaData>> leaves,
            IDictionary<int, IMediaBaseModel> models,
            IDictionary<int, Rect> positioningData)
        {
            // The external dependency is read once, so PreAdd and PostAdd go to the same instance;
            // both calls are skipped when it is null.
            var instanceExternalDependency = InstanceExternalDependency;
            instanceExternalDependency?.PreAdd(models.Values);

            var framesAndConstraints = PerformAddFrames(expandedViewset, leaves, models, positioningData);

            MediaCheck.CheckAcquisitionWasInterrupted(models.Values.ToList());

            // PostAdd receives the added frames (Key), while the caller gets the layout
            // constraints (Value).
            instanceExternalDependency?.PostAdd(framesAndConstraints.Key);

            return framesAndConstraints.Value;
        }

        private IList<IMediaFrameModel> PerformAddFrames(IEnumerable<TreeNode<LightDeskMediaData>> treeNodes,
            IEnumerable<ExpandedViewset> viewsetContents,
            LightDeskWorkspaceModelAddMediaData addMediaData)
        {
            foreach (var treeNode in treeNodes)
            {
                RepresentationTree.Add(treeNode);
            }

            // Replaces any placeholders addMediaData held before with one list combining the
            // placeholders of all expanded viewsets.
            addMediaData.Placeholders = viewsetContents.Aggregate(new List<IPlaceholderModel>(), (current, expandedViewset) => current.AddIfNotExist(expandedViewset.Placeholders));

            var addedFrames = DoAdd(addMediaData);

            // After DoAdd, every node whose Placeholder is null is removed, starting from the
            // root.
            LightDeskWorkspaceModelSupporter.RemoveTreeNodes(new List<TreeNode<LightDeskMediaData>> { RepresentationTree }, node => node.Data.Placeholder == null);

            RemoveOrphanedConstraints();

            // Only when restoring a light desk do frame nodes copy light properties from their
            // light frames.
            RepresentationTree.Traverse(node =>
            {
                if (node.Data.RepresentsFrame() && addMediaData.IsLightDeskRestore)
                {
                    foreach (var frame in node.Data.Frames.Where(f => f.IsLight()))
                    {
                        node.Data.LightProperties.UpdatePropertiesFromFrame(frame);
                    }
                }
            });

            // Layout is requested once, after all tree changes are done.
            PerformRequestLayout(false);

            return addedFrames;
        }

        private IList<IMediaFrameModel> PerformAddFrames(ICollection<TreeNode<LightDeskMediaData>> treeNodes, LightDeskWorkspaceModelAddMediaData addMediaData)
        {
            IList<ExpandedViewset> viewsetContents = null;
            // When the caller already supplied frames, CreateFrames is not called and
            // viewsetContents stays null. An empty list is then passed on and no preview images
            // are created.
            addMediaData.Frames = addMediaData.Frames ?? CreateFrames(treeNodes, out viewsetContents);

            var addedFrames = PerformAddFrames(treeNodes, viewsetContents ?? new List<ExpandedViewset>(), addMediaData);
            if (viewsetContents != null)
            {
                CreateMissingViewsetPreviewImage(addedFrames);
            }

            return addedFrames;
        }
        #endregion
    }
}
