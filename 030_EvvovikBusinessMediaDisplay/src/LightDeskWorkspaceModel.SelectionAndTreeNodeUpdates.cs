/*
 * Chooses which media frame or placeholder becomes current after items are removed or a viewset
 * changes, and loads a viewset by guid into positioned media, placeholders and layout rectangles.
 * It also builds and re-sorts the child tree nodes under viewset containers. TryExpandViewset
 * loads the scan model and its metadata and packs them into an ExpandedViewset.
 * UpdateAndCreateTreeNodesOnAdd reads that ExpandedViewset from a container's AdditionalData and
 * adds one child per order position, and UpdateViewsetContainerRelatedData re-expands existing
 * containers. Each child leaf stores its order position in AdditionalData, which the selection
 * methods later match against, and every selection change is written through CurrentPlaceholder
 * and CurrentMediaFrame.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using VelnoLin.Business.MediaManagement;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Data.Dto.Viewsets;
using Rect = System.Windows.Rect;
using VelnoLin.Resources.Properties;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Events;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using Evvovik.MediaDisplay.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using Evvovik.Sidexis.Business.Common.MediaWorkspace;

namespace Evvovik.Business.MediaDisplay
{
    /// <summary>
    /// Defines the class <see cref="LightDeskWorkspaceModel"/> which represents the business logic of the Lightdesk component.
    /// </summary>
    public partial class LightDeskWorkspaceModel : DynamicMediaWorkspaceBase, ILightDeskWorkspaceModel
    {
        #region + Events +

        /// <summary>
        /// Selects the element that is going to be selected after removing items.
        /// </summary>
        /// <param name="itemsToRemove">The collection of items to remove.</param>
        /// <param name="currentElement">The currently selected element.</param>
        private void SelectElementOnRemove(IEnumerable<IIdentifyable> itemsToRemove, IIdentifyable currentElement)
        {
            // Positions come from the order GetItems returns. If currentElement is not in that
            // list, IndexOf yields -1, so every remaining index lands in the "after" set and the
            // first remaining item is selected.
            var allItems = GetItems();
            var currentIndex = allItems.IndexOf(currentElement);
            // Items to remove that are not in the list map to -1 and are dropped, so they cannot
            // mark any real position as removed.
            var removingIndices = itemsToRemove.Select(item =>
                {
                    return allItems.IndexOf(item);
                }).Where(item => 0 <= item).ToList();
            // Each position is recomputed with IndexOf, so an item that appears twice maps to its
            // first occurrence both times.
            var remainingIndices = allItems.Select(item =>
                {
                    return allItems.IndexOf(item);
                })
                .Where(item => !removingIndices.Contains(item)).ToList();

            // Sorted sets keep the indices ascending, so First gives the nearest remaining item
            // after the selection and Last gives the nearest one before it.
            var indexOfItemsBeforeItemToRemove = new SortedSet<int>();
            var indexOfItemsAfterItemToRemove = new SortedSet<int>();

            foreach (var index in remainingIndices)
            {
                // The current index itself goes to the "after" set when it is not being removed,
                // so an element that survives the removal stays selected.
                if (index < currentIndex)
                {
                    indexOfItemsBeforeItemToRemove.Add(index);
                }
                else
                {
                    indexOfItemsAfterItemToRemove.Add(index);
                }
            }

            // The first remaining index at or after the old selection wins, so the item that
            // slides into the removed one's place is selected; otherwise the nearest remaining item
            // before it; null when nothing remains. Example: items 0..4, current 2, removing 2 and
            // 3 leaves {0,1,4}, so index 4 is chosen.
            var newElement = indexOfItemsAfterItemToRemove.Any() ? allItems[indexOfItemsAfterItemToRemove.First()]
                : indexOfItemsBeforeItemToRemove.Any() ? allItems[indexOfItemsBeforeItemToRemove.Last()] : null;

            // Both properties are assigned through "as", so the matching type receives the element
            // and the other is cleared. Both become null when nothing remains.
            CurrentPlaceholder = newElement as IPlaceholderModel;
            CurrentMediaFrame = newElement as IMediaFrameModel;
        }

        /// <summary>
        /// Selects the element that is going to be selected after updating a viewset.
        /// </summary>
        /// <param name="viewsetContainers">The collection of contained viewsets.</param>
        /// <param name="payload">The <see cref="ViewsetChangedPayload"/>.</param>
        private void SetSelectedElementForViewsetUpdate(IEnumerable<TreeNode<LightDeskMediaData>> viewsetContainers, ViewsetChangedPayload payload)
        {
            // The container is found by comparing its model guid with the payload's scan guid. If
            // no container matches, the current selection is left untouched.
            var viewsetGuid = payload.ViewsetScanGuid;
            var viewsetTreeNode = viewsetContainers.FirstOrDefault(treeNode => treeNode.Data.Model.Guid == viewsetGuid);

            if (viewsetTreeNode == null)
            {
                return;
            }

            var selectedOrderPosition = payload.SelectedOrderPosition;
            var allLeaves = viewsetTreeNode.GetLeaves();

            // The old selection is captured before clearing so it can still be compared with the
            // viewset's leaves below.
            var oldFrame = CurrentMediaFrame;
            var oldPlaceholder = CurrentPlaceholder;

            // Both properties are cleared up front, so each branch below only sets the one it
            // picks, and an early return leaves nothing selected.
            CurrentPlaceholder = null;
            CurrentMediaFrame = null;

            // This branch is taken when the previous selection is not a leaf of the updated
            // viewset. The selection is then kept if its frame still exists, or replaced by the
            // first frame or, failing that, the first placeholder.
            if (allLeaves.FirstOrDefault(treeNode => treeNode.Data?.Placeholder != null && oldPlaceholder == treeNode.Data.Placeholder) == null &&
                allLeaves.FirstOrDefault(treeNode => treeNode.Data?.Frame != null && oldFrame == treeNode.Data.Frame) == null)
            {
                // Nothing was selected before, so the first media frame is chosen, or the first
                // placeholder when there are no frames.
                if (oldFrame == null && oldPlaceholder == null)
                {
                    var firstFrame = MediaFrames.FirstOrDefault();

                    if (firstFrame == null)
                    {
                        CurrentPlaceholder = Placeholders.FirstOrDefault();
                        return;
                    }

                    CurrentMediaFrame = firstFrame;
                    return;
                }

                // The old frame is still among MediaFrames, so both previous values are restored
                // unchanged.
                if (MediaFrames.Contains(oldFrame))
                {
                    CurrentPlaceholder = oldPlaceholder;
                    CurrentMediaFrame = oldFrame;
                    return;
                }

                // The old frame no longer exists, so selection falls back to the first frame, or
                // to the first placeholder if no frame is left.
                var systemFrame = MediaFrames.FirstOrDefault();

                if (systemFrame == null)
                {
                    CurrentPlaceholder = Placeholders.FirstOrDefault();
                    return;
                }

                CurrentMediaFrame = systemFrame;
                return;
            }

            // The previous selection was inside this viewset, so the leaf at the payload's
            // SelectedOrderPosition is chosen. This relies on every leaf carrying an int under
            // KeyAdditionalDataOrderPosition, as UpdateAndCreateTreeNodesOnAdd stores it.
            var orderPositionedNode = allLeaves.FirstOrDefault(leaf => (int)leaf.Data.AdditionalData[KeyAdditionalDataOrderPosition] == selectedOrderPosition);
            if (orderPositionedNode != null)
            {
                // A leaf holds either a placeholder or a frame, and this check decides which
                // property receives it.
                if (orderPositionedNode.Data.RepresentsPlaceholder())
                {
                    CurrentPlaceholder = orderPositionedNode.Data.Placeholder;
                    return;
                }

                CurrentMediaFrame = orderPositionedNode.Data.Frame;
                return;
            }

            // Just as a fallback, select the first thing in the viewset.
            var firstNode = allLeaves.FirstOrDefault();

            // A viewset without leaves leaves both properties null.
            if (firstNode == null)
            {
                return;
            }

            if (firstNode.Data.RepresentsPlaceholder())
            {
                CurrentPlaceholder = firstNode.Data.Placeholder;
                return;
            }

            CurrentMediaFrame = firstNode.Data.Frame;
        }

        #endregion + Events +

        #region + Logic +

        #region + Resolve and add Viewset +

        /// <summary>
        /// Creates an <see cref="ExpandedViewset"/> from a viewset guid.
        /// </summary>
        /// <param name="viewsetGuid">The viewset guid.</param>
        /// <returns>The <see cref="ExpandedViewset"/>.</returns>
        private ExpandedViewset TryExpandViewset(Guid viewsetGuid)
        {
            var containedMedia = new List<IMediaSummaryContainer>();
            var wpfViewBoxes = new List<Rect>();
            var positionedMedia = new Dictionary<int, IMediaSummaryContainer>();
            var positionedMediaConstraints = new Dictionary<int, LayoutConstraint>();
            var positionedPlaceholders = new Dictionary<int, IPlaceholderModel>();
            var viewsetPlaceholderConstraints = new Dictionary<int, LayoutConstraint>();

            // An empty guid returns null before anything is loaded.
            if (Guid.Empty == viewsetGuid)
            {
                return null;
            }

            IScanModel viewsetScanModel = null;

            try
            {
                // Loading can throw. A deleted viewset is rejected unless the media filter shows
                // deleted data.
                viewsetScanModel = MediaManager.GetMediaModel<IScanModel>(viewsetGuid);

                if (viewsetScanModel.IsDeleted && !MediaFilter.ShowDeletedData)
                {
                    return null;
                }
            }
            catch (LockException ex)
            {
                // The lock failure is logged and shown to the user. viewsetScanModel stays null,
                // so the method returns null further down.
                Logger.Warn("A lock exception occurred while loading the viewset data.", ex);
                EventAggregator.GetEvent<ConfirmMessageEvent>().Publish(
                    new ConfirmMessage(
                        LockerDefinitions.CreateLockFailedMessage(ex.LockerValidationState, viewsetGuid, ex.BlockingLockInfos),
                        BasicResources.InfoMessageTitle, false));
            }
            catch (Exception outerEx)
            {
                // The InnerException chain is walked to any depth to find a wrapped LockException.
                // Any other exception is only logged.
                var innerEx = outerEx.InnerException;
                while (null != innerEx && !(innerEx is LockException))
                {
                    innerEx = innerEx.InnerException;
                }

                Logger.Warn("An exception occurred while loading the viewset data. It might have been deleted since last usage. See exception for more details.", outerEx);
                var lockEx = innerEx as LockException;
                if (null != lockEx)
                {
                    Logger.Warn("A lock exception occurred while loading the viewset data.", lockEx);
                    EventAggregator.GetEvent<ConfirmMessageEvent>().Publish(
                        new ConfirmMessage(
                            LockerDefinitions.CreateLockFailedMessage(lockEx.LockerValidationState, viewsetGuid, lockEx.BlockingLockInfos),
                            BasicResources.InfoMessageTitle, false));
                }
            }

            if (null == viewsetScanModel)
            {
                return null;
            }

            // A viewset belonging to a patient other than the current one is not opened.
            if (viewsetScanModel.RootNode.Patient.Guid != _patientManager.CurrentPatientModel.Guid)
            {
                return null;
            }

            var viewset = ViewsetRepository.LoadMetadata(viewsetScanModel);

            // Metadata without view boxes, without a total size, with a NaN dimension or with a
            // blank descriptor name is rejected with a log entry and a user message.
            if (null == viewset || null == viewset.ViewBoxes || !viewset.ViewBoxes.Any() || null == viewset.TotalSize ||
                double.IsNaN(viewset.TotalSize.Height) || double.IsNaN(viewset.TotalSize.Width) ||
                string.IsNullOrWhiteSpace(viewset.AssociatedMediaDescriptorName))
            {
                Logger.Warn($"Cannot open FMX series with scan model Guid '{viewsetScanModel.Guid}' in light desk, because the FMX series is empty and invalid.");
                EventAggregator.GetEvent<ConfirmMessageEvent>().Publish(
                    new ConfirmMessage(string.Format(CultureInfo.InvariantCulture, Resources.WarnOpenViewset, viewsetScanModel.Guid), null, false));
                return null;
            }

            // Summaries of the media contained in the viewset are loaded once and then matched to
            // view boxes by image guid.
            containedMedia.AddRange(ViewsetRepository.GetContainedMediaSummaries(viewset));

            foreach (var viewBox in viewset.ViewBoxes)
            {
                var wpfViewBox = viewBox.Frame.ToWpfRect();
                wpfViewBoxes.Add(wpfViewBox);

                // A view box without an image becomes a placeholder at its order position. Its
                // constraint is keyed by the placeholder's own guid.
                if (Guid.Empty == viewBox.AssociatedImageGuid)
                {
                    var placeholderModel = new PlaceholderModel(viewsetGuid, viewBox.OrderPosition);
                    // Order positions must be unique across view boxes, because Dictionary.Add
                    // throws on a repeated key.
                    positionedPlaceholders.Add(placeholderModel.OrderPosition, placeholderModel);
                    viewsetPlaceholderConstraints.Add(placeholderModel.OrderPosition, new LayoutConstraint(placeholderModel.Guid, wpfViewBox));
                }
                else
                {
                    // When no contained summary matches the box's image guid, the box is treated
                    // like an empty one and gets a placeholder. SingleOrDefault throws if two
                    // summaries share the guid.
                    var mediaSummaryContainer = containedMedia.SingleOrDefault(summary => summary.Info.Guid == viewBox.AssociatedImageGuid);
                    if (null == mediaSummaryContainer)
                    {
                        var placeholderModel = new PlaceholderModel(viewsetGuid, viewBox.OrderPosition);
                        positionedPlaceholders.Add(placeholderModel.OrderPosition, placeholderModel);
                        viewsetPlaceholderConstraints.Add(placeholderModel.OrderPosition, new LayoutConstraint(placeholderModel.Guid, wpfViewBox));
                    }
                    else
                    {
                        // Media constraints are keyed by the image guid, which
                        // UpdateAndCreateTreeNodesOnAdd uses later to find each child's rectangle.
                        positionedMediaConstraints.Add(viewBox.OrderPosition, new LayoutConstraint(viewBox.AssociatedImageGuid, wpfViewBox));
                        positionedMedia.Add(viewBox.OrderPosition, mediaSummaryContainer);
                    }
                }
            }

            // FitToRoi takes the rectangles of all view boxes, both placeholders and media, to
            // form the viewset's region.
            return new ExpandedViewset(viewsetGuid, viewset, viewsetScanModel, ViewsetDefinitions.FitToRoi(wpfViewBoxes), positionedMedia, positionedMediaConstraints,
                positionedPlaceholders, viewsetPlaceholderConstraints);
        }

        #endregion + Resolve and add Viewset +

        #region + Concerning selected element +

        /// <summary>
        /// Gets the unique integer number which represents the selected element in a viewset.
        /// </summary>
        private int TryGetOrderPositionOfCurrentElement()
        {
            // The frame is checked before the placeholder, so a frame wins when both are set. A
            // result of 0 means no selected element was found in the tree.
            var mediaFrame = CurrentMediaFrame;
            var placehoder = CurrentPlaceholder;
            var allLeaves = RepresentationTree.GetLeaves();
            var orderPosition = 0;

            if (null != mediaFrame)
            {
                var mediaFrameTreeNode =
                    allLeaves.FirstOrDefault(treeNode => treeNode.Data?.Frame != null && mediaFrame == treeNode.Data.Frame);

                if (null == mediaFrameTreeNode)
                {
                    return 0;
                }

                // A frame's order position is read from its leaf's AdditionalData, while a
                // placeholder's comes from its own OrderPosition property.
                orderPosition = mediaFrameTreeNode.Data.AdditionalData.TryGetValue(KeyAdditionalDataOrderPosition, out var orderPositionObject)
                    ? (int)orderPositionObject
                    : 0;
            }
            else if (null != placehoder)
            {
                var placeholderNode =
                    allLeaves.FirstOrDefault(treeNode => treeNode.Data?.Placeholder != null && placehoder == treeNode.Data.Placeholder);

                if (null != placeholderNode)
                {
                    orderPosition = placeholderNode.Data.Placeholder.OrderPosition;
                }
            }

            return orderPosition;
        }

        #endregion + Concerning selected element +

        #region + Concerning Viewset Update +

        /// <summary>
        /// Creates tree nodes for new viewset media or sets data to associated viewset tree nodes and creates tree nodes for standard media.
        /// </summary>
        /// <param name="viewsetContainers">The collection of all viewsets with their associated <see cref="IMediaSummaryContainer"/>.</param>
        /// <param name="standardTreeNodes">The collection of all standard media with their associated <see cref="IMediaSummaryContainer"/>.</param>
        /// <returns>Returns a list of all sidexis models newly added to the media manager.</returns>
        private IList<IMediaBaseModel> UpdateAndCreateTreeNodesOnAdd(IEnumerable<KeyValuePair<TreeNode<LightDeskMediaData>, IMediaSummaryContainer>> viewsetContainers,
            IEnumerable<KeyValuePair<TreeNode<LightDeskMediaData>, IMediaSummaryContainer>> standardTreeNodes)
        {
            var returningModels = new List<IMediaBaseModel>();

            // NOTE: First handle viewsets and their contained media and placeholders. After that, handle the ungrouped media.
            foreach (var treeNode in viewsetContainers)
            {
                // Each viewset container must already carry an ExpandedViewset under
                // KeyAdditionalDataExpandedViewset before this runs.
                var expandedViewset = (ExpandedViewset)treeNode.Key.Data.AdditionalData[KeyAdditionalDataExpandedViewset];
                treeNode.Key.Data.Model = expandedViewset.ScanModel;
                // The container's constraint pairs the viewset's own guid with the region computed
                // in TryExpandViewset.
                treeNode.Key.Data.Constraint = new LayoutConstraint(treeNode.Key.Data.Model.Guid, expandedViewset.Roi);
                returningModels.Add(expandedViewset.ScanModel);

                // Media and placeholders are merged into one map keyed by order position, so
                // children are added in ascending layout order. Keys come from distinct view
                // boxes, and Add throws if two collide.
                var sortedChildren = new SortedDictionary<int, TreeNode<LightDeskMediaData>>();

                foreach (var positionedMediaContainer in expandedViewset.Media)
                {
                    // The child's rectangle is found by matching the image guid among the media
                    // constraints. SingleOrDefault throws if the same image sits in two view
                    // boxes.
                    var childNode = new TreeNode<LightDeskMediaData>
                    {
                        Data = new LightDeskMediaData
                        {
                            Model = MediaManager.GetMediaModel<IMediaBaseModel>(positionedMediaContainer.Value.Info.Guid),
                            Constraint = expandedViewset.MediaConstraints.Select(constraint => constraint.Value)
                                .SingleOrDefault(contraint => contraint?.ItemGuid == positionedMediaContainer.Value.Info.Guid)
                        }
                    };
                    // The order position is stored on the leaf, where the selection methods in
                    // this class match it later.
                    childNode.Data.AdditionalData[KeyAdditionalDataOrderPosition] = positionedMediaContainer.Key;
                    sortedChildren.Add(positionedMediaContainer.Key, childNode);
                    returningModels.Add(childNode.Data.Model);
                }

                foreach (var placeholderVersion in expandedViewset.Placeholders)
                {
                    // Placeholder children get no Model, only the placeholder and its constraint,
                    // so they add nothing to the returned list.
                    var childNode = new TreeNode<LightDeskMediaData>
                    {
                        Data = new LightDeskMediaData
                        {
                            Placeholder = placeholderVersion.Value,
                            Constraint = expandedViewset.PlaceholderConstraints.Select(constraint => constraint.Value)
                                .SingleOrDefault(constraint => constraint?.ItemGuid == placeholderVersion.Value.Guid)
                        }
                    };
                    childNode.Data.AdditionalData[KeyAdditionalDataOrderPosition] = placeholderVersion.Key;
                    sortedChildren.Add(placeholderVersion.Key, childNode);
                }

                // Iterating the SortedDictionary yields keys in ascending order, so the tree's
                // child order follows the viewset's order positions.
                foreach (var sortedChild in sortedChildren)
                {
                    treeNode.Key.Add(sortedChild.Value);
                }
            }

            // Standard media nodes already exist and only get their model loaded from the media
            // manager.
            foreach (var mediaVersion in standardTreeNodes)
            {
                mediaVersion.Key.Data.Model = MediaManager.GetMediaModel<IMediaBaseModel>(mediaVersion.Value.Info.Guid);
                returningModels.Add(mediaVersion.Key.Data.Model);
            }

            // Null models are dropped, so callers receive only models that were actually loaded.
            return returningModels.Where(mediaBaseModel => null != mediaBaseModel).ToList();
        }

        /// <summary>
        /// Updates all <see cref="LightDeskMediaData"/> (which the <see cref="TreeNode{T}"/> contain) within the viewset .
        /// </summary>
        /// <param name="viewsetContainers">The collection of all viewsets with their associated <see cref="IMediaSummaryContainer"/>.</param>
        private void UpdateViewsetContainerRelatedData(IEnumerable<TreeNode<LightDeskMediaData>> viewsetContainers)
        {
            foreach (var treeNode in viewsetContainers)
            {
                // The viewset is reloaded from the repository on every update rather than taken
                // from the cached AdditionalData.
                var expandedViewset = TryExpandViewset(treeNode.Data.Model.Guid);

                if (null == expandedViewset)
                {
                    Logger.Warn("The viewset data to be updated is invalid.");
                    // This returns instead of continuing, so one invalid viewset also skips
                    // updating every container after it.
                    return;
                }

                // PerformSwapUpdate runs first, and its result is passed on to
                // PerformContinueOrRetakeUpdate.
                PerformContinueOrRetakeUpdate(treeNode, expandedViewset, PerformSwapUpdate(treeNode, expandedViewset));

                // The freshly loaded metadata replaces what the node held under
                // KeyAdditionalDataViewset.
                treeNode.Data.AdditionalData[KeyAdditionalDataViewset] = expandedViewset.Viewset;

                // NOTE: Sort child elements in ascending order by their additional order position.
                var sortedChildren = treeNode.Children.OrderBy(child => child?.Data.AdditionalData != null && child.Data.AdditionalData.ContainsKey(KeyAdditionalDataOrderPosition) &&
                        child.Data.AdditionalData[KeyAdditionalDataOrderPosition] is int
                        ? (int)child.Data.AdditionalData[KeyAdditionalDataOrderPosition]
                        : 0).ToList();

                // NOTE: Clear the current collection of childeren and add them new in their sorted order. This actions triggers a corresponding event to update the view.
                treeNode.Clear();
                // sortedChildren was materialized with ToList before Clear, otherwise the deferred
                // OrderBy would read the emptied child list. OrderBy is stable, so children
                // without an int order position sort as 0 and keep their earlier relative order.
                foreach (var child in sortedChildren)
                {
                    treeNode.Add(child);
                }
            }
        }

        #endregion + Concerning Viewset Update +

        #endregion + Logic +
    }
}
