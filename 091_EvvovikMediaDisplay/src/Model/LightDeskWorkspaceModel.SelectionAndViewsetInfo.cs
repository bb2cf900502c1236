using System.Linq;
using System.Threading.Tasks;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Types;
using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using VelnoLin.Business.MediaManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.LightDesk;
using Evvovik.Sidexis.Business.Common.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts;
using ILightDeskWorkspaceModel = Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay.ILightDeskWorkspaceModel;
using System.Collections;
using VelnoLin.Business.MediaManagement.Viewset;
using VelnoLin.Tools.Extensions.Mixins;
using Evvovik.Sidexis.Common.Resources;
using Evvovik.Sidexis.Presentation.Common.Contracts;

namespace Evvovik.MediaDisplay.Model
{
    /// <summary>
    /// Serves as Model for professional workspaces that display (and display only) the MediaFrame (including frame description and frame decoration).
    /// Frames are displayed as they are. Professional workspaces do NOT have a thumbnail bar.
    /// Professional workspaces may be arranged in multiple frames with the number and the layout of the frames given by the active layout.
    /// Maximized frame functionality is supported, that means that any one workspace frame can be temporarily maximized while all others are minimized.
    /// </summary>
    public partial class LightDeskWorkspaceModel : DynamicMediaWorkspaceBase, ILightDeskWorkspaceModel
    {
        #region Maximize Frame Management

        private void ResetMaximizeFrame(bool performUpdate)
        {
            // The change listener is stopped only when no more than one restore entry remains.
            // With several maximized frames the listener keeps running.
            if (_maximizedFramesRestoreInfos.Count <= 1)
                MaximizedFrameChangeListener.StopListening();

            // With a protected frame, only that frame is restored. The restore dictionary is left
            // as it is, so other entries survive.
            if (ProtectedMaximizedFrame != null)
            {
                RestoreMaximizedFrameInfo?.Restore(ProtectedMaximizedFrame);
                // Re-fits the restored frame to user fit, because its size changed when it was
                // maximized.
                ProtectedMaximizedFrame.AdaptVisibleSize(FrameAdaptMode.UserFit);
            }
            else
            {
                foreach (var restoreInfo in _maximizedFramesRestoreInfos)
                {
                    // Entries with a null key have no frame to restore and are skipped.
                    if (restoreInfo.Key == null)
                        continue;

                    restoreInfo.Value?.Restore(restoreInfo.Key);
                }

                _maximizedFramesRestoreInfos.Clear();
            }

            // Both fields are cleared on either path, so a later reset never restores the same
            // frame twice.
            ProtectedMaximizedFrame = null;
            RestoreMaximizedFrameInfo = null;

            // With performUpdate, the layout update is queued to the dispatcher from a background
            // task, so it runs after the current call returns. Otherwise the update runs
            // synchronously on the calling thread.
            if (performUpdate)
                Task.Factory.StartNew(() => Dispatcher.Current.Invoke(UpdateLayout));
            else
                UpdateLayout();
        }
        #endregion

        #region Event Listener

        /// <summary>
        /// Picks the element to select once itemsToRemove are gone from the current item list. This
        /// must run before the items are actually removed, because it looks up their indices.
        /// </summary>
        private void SelectElementOnRemove(IEnumerable<IIdentifyable> itemsToRemove, IIdentifyable currentElement)
        {
            var identifiableItems = GetItems();
            var currentIndex = identifiableItems.IndexOf(currentElement);
            // Items not present in the list give -1 and are ignored, so removing an unknown item
            // changes nothing.
            var removingIndices = itemsToRemove
                .Select(i => identifiableItems.IndexOf(i))
                .Where(i => i >= 0)
                .ToList();
            // Holds positions of the remaining items. Because IndexOf returns the first match, a
            // duplicate item maps to its first position, and the SortedSet below drops repeats.
            var identifiableIndices = identifiableItems
                .Select(identifiableItems.IndexOf)
                .Where(i => !removingIndices.Contains(i))
                .ToList();

            var indicesBeforeCurrent = new SortedSet<int>();
            var indicesAfterCurrent = new SortedSet<int>();

            // If currentElement is not in the list, currentIndex is -1, so every remaining index
            // counts as after it and the first remaining item is chosen.
            foreach (var index in identifiableIndices)
            {
                if (index < currentIndex)
                    indicesBeforeCurrent.Add(index);
                else
                    indicesAfterCurrent.Add(index);
            }

            // Prefers the nearest remaining item at or after the current position, then the nearest
            // remaining item before it. Example: with items 0..4, current 2, and 2 and 3 removed,
            // the after-set is {4} and 4 is selected. If nothing remains, null clears both
            // selections.
            var newCurrentElement = indicesAfterCurrent.Any()
                ? identifiableItems[indicesAfterCurrent.First()]
                : indicesBeforeCurrent.Any()
                    ? identifiableItems[indicesBeforeCurrent.Last()]
                    : null;

            // Exactly one of these two becomes non-null, or both become null, depending on the
            // element's runtime type.
            CurrentPlaceholder = newCurrentElement as IPlaceholderModel;
            CurrentMediaFrame = newCurrentElement as IMediaFrameModel;
        }

        /// <summary>
        /// Chooses the selection after a viewset update. A leaf bound to the selected order
        /// position wins; otherwise the first leaf with an unbound frame (-1) is used;
        /// otherwise the previous frame is kept or the first frame or placeholder is used.
        /// </summary>
        private void SetSelectedElementForViewsetUpdate(IEnumerable<TreeNode<LightDeskMediaData>> viewsetContainers, ViewsetChangedPayload payload)
        {
            var viewsetGuid = payload.ViewsetScanGuid;
            var currentViewsetContainer = viewsetContainers.FirstOrDefault(c => c.Data.Guid == viewsetGuid);

            // Updates for other viewsets are ignored, and the selection is left untouched.
            if (currentViewsetContainer == null)
                return;

            var selectedVispoPosition = payload.SelectedOrderPosition;
            var currentViewsetLeaves = currentViewsetContainer.GetLeaves();
            // Make sure that the desicion after the updating operation 
            // doesn´t is influenced by this values
            var currentFrame = CurrentMediaFrame;
            var currentPlaceholder = CurrentPlaceholder;
            CurrentPlaceholder = null;
            CurrentMediaFrame = null;

            // None of the two cases apply:
            // 1. currentViewsetLeaves contain a media frame that contained the currently selected OrderPosition
            // 2. currentViewsetLeaves contain a leaf that represents the currently selected OrderPosition
            if (currentViewsetLeaves.FirstOrDefault(l => l.Data.Frame != null && l.Data.Frame.GetSelectedOrderPosition() == selectedVispoPosition) == null &&
                currentViewsetLeaves.FirstOrDefault(l => l.Data.Frame != null && l.Data.Frame.GetSelectedOrderPosition() == -1) == null)
            {
                // Decide best fallback which is:
                // 1. Current visible frame remains
                // 2. Take the frame previously assigned to the selected OrderPosition
                // else: chose random/first available assigned leaf frame
                // else: select first placeholder
                if (currentFrame == null && currentPlaceholder == null)
                {
                    var firstFrame = MediaFrames.FirstOrDefault();
                    if (firstFrame == null)
                        CurrentPlaceholder = Placeholders.FirstOrDefault();
                    else
                        CurrentMediaFrame = firstFrame;
                }
                else
                {
                    // The old frame is kept only if it still exists after the update. The old
                    // placeholder is restored together with it.
                    if (MediaFrames.Contains(currentFrame))
                    {
                        CurrentPlaceholder = currentPlaceholder;
                        CurrentMediaFrame = currentFrame;
                    }
                    else
                    {
                        var firstFrame = MediaFrames.FirstOrDefault();
                        if (firstFrame == null)
                            CurrentPlaceholder = Placeholders.FirstOrDefault();
                        else
                            CurrentMediaFrame = firstFrame;
                    }
                }
            }
            else
            {
                var selectedVispoGroupLeaf = currentViewsetLeaves.FirstOrDefault(l => l.Data.Frame != null && l.Data.Frame.GetSelectedOrderPosition() == selectedVispoPosition);
                if (selectedVispoGroupLeaf != null)
                {
                    // Check whether we have to select a placeholder or a proper frame
                    if (selectedVispoGroupLeaf.Data.RepresentsPlaceholder())
                        CurrentPlaceholder = selectedVispoGroupLeaf.Data.Placeholder;
                    else
                        CurrentMediaFrame = selectedVispoGroupLeaf.Data.Frame;
                }
                else
                {
                    // This is reached only when some leaf has a frame at position -1, and it takes
                    // the first such leaf.
                    var unboundLeaf = currentViewsetLeaves.FirstOrDefault(l => l.Data.Frame != null && l.Data.Frame.GetSelectedOrderPosition() == -1);
                    if (unboundLeaf == null)
                        return;

                    // Check whether we have to select a placeholder or a proper frame
                    if (unboundLeaf.Data.RepresentsPlaceholder())
                        CurrentPlaceholder = unboundLeaf.Data.Placeholder;
                    else
                        CurrentMediaFrame = unboundLeaf.Data.Frame;
                }
            }
        }
        #endregion

        #region Frame Navigation

        /// <summary>
        /// Shaped to match a dispatcher-style object-in, object-out callback, and it always returns
        /// null. Null data still clears any existing information.
        /// </summary>
        private object SetViewsetInfo(object data)
        {
            // A direct cast, so data that is neither null nor a ViewsetWorkspaceHelperDto throws
            // InvalidCastException before anything is cleared.
            var viewsetInfo = (ViewsetWorkspaceHelperDto)data;
            ViewsetInformation.Clear();
            if (viewsetInfo == null)
                return null;
            ViewsetInformation.Add(viewsetInfo);
            return null;
        }

        /// <summary>
        /// Tries to rebuild viewset information for a session that does not carry it, using the
        /// frames bound to the current layout constraints.
        /// </summary>
        private ViewsetWorkspaceHelperDto TryCreateViewsetWorkspaceHelperForOutdatedSessions(
           ICollection<IMediaFrameModel> frames,
           ICollection<IPlaceholderModel> placeholders,
           ICollection<LayoutConstraint> layoutConstraints)
        {
            var viewsetWorkspaceHelperDto = new ViewsetWorkspaceHelperDto();
            var mediaBases = new List<IMediaBaseModel>();
            // This iterates the LayoutConstraints property, not the layoutConstraints parameter. A
            // constraint with no frame is skipped, so FrameGuids and mediaBases stay parallel and
            // follow constraint order.
            foreach (var layoutConstraint in LayoutConstraints)
            {
                var constraintFrame = frames.FirstOrDefault(f => f.Constraints.Contains(layoutConstraint));
                if (constraintFrame == null)
                    continue;

                viewsetWorkspaceHelperDto.FrameGuids.Add(constraintFrame.Guid);
                mediaBases.Add(constraintFrame.MediaRoot);
            }

            // Only a single matching viewset scan is accepted. Zero matches, or several, count as
            // failure: the helper becomes null and the caller's placeholder and constraint
            // collections are emptied in place.
            IList <IScanModel> result = ViewsetQueryService.FindViewsetScanModels(mediaBases);
            if (result.Count == 1)
                viewsetWorkspaceHelperDto.ViewsetGuid = result[0].Guid;
            else
            {
                viewsetWorkspaceHelperDto = null;
                placeholders.Clear();
                layoutConstraints.Clear();
            }

            return viewsetWorkspaceHelperDto;
        }

        #endregion
    }
}
