/*
 * Turns a stored viewset (an FMX series) into the data a light desk workspace needs, then builds
 * the workspace tree from that data. TryExpandViewset loads the root scan model for a viewset Guid
 * and returns null for an empty Guid, a failed or locked load, deleted data while deleted data is
 * hidden, a different patient, or a viewset with no view boxes. Otherwise it files every view box
 * under its order position, either as media or as a placeholder, and packs the results into an
 * ExpandedViewset. UpdateAndCreateTreeNodesOnAdd needs that ExpandedViewset stored in each
 * container node's AdditionalData, then adds child nodes in order-position order and gives the
 * standard nodes their models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Shapes;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Tools.Extensions;
using Evvovik.MediaDisplay.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using Evvovik.Sidexis.Business.Common.MediaWorkspace;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using Rect = System.Windows.Rect;

namespace Evvovik.MediaDisplay.Model
{
    /// <summary>
    /// Defines a light desk workspace where a clinical study is displayed.
    /// </summary>
    public partial class LightDeskWorkspaceModel : DynamicMediaWorkspaceBase, ILightDeskWorkspaceModel
    {
        #region methods

        /// <summary>
        /// Reads the expanded viewset information necessary to prepare the media workspace for display.
        /// </summary>
        private ExpandedViewset TryExpandViewset(Guid viewsetGuid)
        {
            // Summaries of every medium the viewset contains, looked up below to match each view
            // box's assigned media Guid.
            var allViewSetContainedMediaSummaries = new List<IMediaSummaryContainer>();

            // basic viewset structure
            var rois = new List<Rect>();

            // The four dictionaries below are all keyed by view box order position, and Add throws
            // if two boxes share a position.
            var scanModels = new Dictionary<int, IMediaSummaryContainer>();
            var medias = new Dictionary<int, LayoutConstraint>();
            var placeholders = new Dictionary<int, IPlaceholderModel>();
            var placeholderConstraints = new Dictionary<int, LayoutConstraint>();

            // An empty Guid is rejected before any lookup; null is the only "cannot expand" result
            // callers get.
            if (Guid.Empty == viewsetGuid)
            {
                return null;
            }

            IScanModel expandedRootModel = null;
            try
            {
                // If this call throws, expandedRootModel stays null, so the check after the catch
                // blocks returns null.
                expandedRootModel = MediaManager.GetMediaModel<IScanModel>(viewsetGuid);

                // A deleted viewset is opened only while the media filter shows deleted data.
                if (expandedRootModel.IsDeleted && !VelnoLin.Business.MediaManagement.MediaFilter.ShowDeletedData)
                {
                    return null;
                }
            }
            catch (LockException lockException)
            {
                // A direct lock conflict is logged and also shown to the user as a confirm
                // message, because the viewset cannot be opened.
                Logger.Error("A lock exception occurred while loading the viewset data.", lockException);
                EventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(VelnoLin.Business.Model.Contracts.Locking.LockerDefinitions.CreateLockFailedMessage(lockException, viewsetGuid, lockException.BlockingLockInfos), Resources.Properties.Resources.ViewsetLockedCloseStudy));
            }
            catch (Exception ex)
            {
                // Lock exceptions may arrive wrapped, so the InnerException chain is walked until
                // a LockException is found. For example, a wrapper around a wrapper around a
                // LockException stops on the LockException; if none exists, unboxedEx ends as
                // null.
                Exception unboxedEx = ex.InnerException;
                while (unboxedEx != null && !(unboxedEx is LockException))
                {
                    unboxedEx = unboxedEx.InnerException;
                }

                // Every other failure is only logged as a warning; the user sees a message only
                // when a nested LockException was found.
                Logger.Warn("An exception occurred while loading the viewset data. It might have been deleted since last usage. See exception for more details.", ex);

                LockException lockException = unboxedEx as LockException;
                if (lockException != null)
                {
                    Logger.Error("A lock exception occurred while loading the viewset data.", lockException);
                    EventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(VelnoLin.Business.Model.Contracts.Locking.LockerDefinitions.CreateLockFailedMessage(lockException, viewsetGuid, lockException.BlockingLockInfos), Resources.Properties.Resources.ViewsetLockedCloseStudy));
                }
            }

            // A viewset is also rejected when its root's patient differs from the current patient.
            if (expandedRootModel == null
            ||  expandedRootModel.Root.Patient.Guid != _patientRegistrationManager.CurrentPatient.Guid)
            {
                return null;
            }

            var viewset = ViewsetRepository.LoadViewset(expandedRootModel);

            // A missing viewset, or one with null or empty ViewBoxes, is reported to the log and
            // to the user before returning null.
            if (viewset?.ViewBoxes == null || !viewset.ViewBoxes.Any())
            {
                Logger.Warn($"Cannot open FMX series with scan model Guid '{expandedRootModel.Guid}' in light desk, because the FMX series is empty and invalid.");
                EventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(string.Format(Resources.Properties.Resources.WarnOpenViewset, expandedRootModel.Guid)));
                return null;
            }

            // The contained summaries are loaded once and reused for every view box.
            allViewSetContainedMediaSummaries.AddRange(this.ViewsetRepository.GetContainedMediaSummaries(viewset));

            foreach (var viewBox in viewset.ViewBoxes)
            {
                // Every box rectangle is collected, placeholders included, so the overall region
                // covers the whole layout.
                var viewBoxRoi = viewBox.Rectangle.ToRectangle();
                rois.Add(viewBoxRoi);

                // A box with no assigned media becomes a placeholder, stored in both placeholder
                // dictionaries under the same order position.
                if (viewBox.AssignedMediaGuid == Guid.Empty)
                {
                    var irPlaceholder = new PlaceholderModel(viewsetGuid, viewBox.OrderPosition);
                    placeholders.Add(irPlaceholder.OrderPosition, irPlaceholder);
                    placeholderConstraints.Add(irPlaceholder.OrderPosition, new LayoutConstraint(irPlaceholder.Guid, viewBoxRoi));
                    continue;
                }

                // SingleOrDefault throws if two contained summaries share the assigned Guid.
                var irMedia = allViewSetContainedMediaSummaries.SingleOrDefault(m => m.Info.Guid == (viewBox).AssignedMediaGuid);
                if (irMedia != null)
                {
                    // Both dictionaries use the same order position, so Media and MediaConstraints
                    // line up key by key in ExpandedViewset.
                    medias.Add(viewBox.OrderPosition, new LayoutConstraint(viewBox.AssignedMediaGuid, viewBoxRoi));
                    scanModels.Add(viewBox.OrderPosition, irMedia);
                }
                else
                {
                    // Assigned media that is not among the contained summaries is handled the same
                    // way as an empty box.
                    var placeholder = new PlaceholderModel(viewsetGuid, viewBox.OrderPosition);
                    placeholders.Add(placeholder.OrderPosition, placeholder);
                    placeholderConstraints.Add(placeholder.OrderPosition, new LayoutConstraint(placeholder.Guid, viewBoxRoi));
                }
            }

            // FitToRoi reduces the box rectangles to the single Rect stored as Roi; scanModels
            // becomes Media and medias becomes MediaConstraints.
            return new ExpandedViewset(viewsetGuid, viewset, expandedRootModel, ViewsetDefinitions.FitToRoi(rois), scanModels, medias, placeholders, placeholderConstraints);
        }

        /// <summary>
        /// Verifies and updates all non-null nodes incl. the root node and generates all missing tree nodes as well
        /// </summary>
        /// <param name="viewsetContainers">containers (incl. root) as KeyValuePair with referenced media summary container </param>
        /// <param name="standardTreeNodes">externally managed tree nodes (ToothMaps, patient and study)</param>
        /// <returns>the list of IMediaModels or empty, if no media or no FMX-series is available. </returns>
        private IList<IMediaBaseModel> UpdateAndCreateTreeNodesOnAdd(IEnumerable<KeyValuePair<TreeNode<LightDeskMediaData>, IMediaSummaryContainer>> viewsetContainers, IEnumerable<KeyValuePair<TreeNode<LightDeskMediaData>, IMediaSummaryContainer>> standardTreeNodes)
        {
            // Collects, in order, each viewset's scan model, then its media models, then the
            // standard nodes' models.
            var initialMediaModels = new List<IMediaBaseModel>();
            foreach (var viewsetContainer in viewsetContainers)
            {
                // The cast requires an ExpandedViewset stored under this key; a missing entry or
                // another type throws.
                var additionalData = (ExpandedViewset)viewsetContainer.Key.Data.AdditionalData[LightDeskWorkspaceModelSupporter.KeyAdditionalDataExpandedViewset];
                viewsetContainer.Key.Data.Model = additionalData.ScanModel;
                // The container node shows the scan model, constrained to the combined viewset
                // region.
                viewsetContainer.Key.Data.Constraint = new LayoutConstraint(viewsetContainer.Key.Data.Model.Guid, additionalData.Roi);
                initialMediaModels.Add(additionalData.ScanModel);

                // Sorting by order position interleaves media and placeholders in layout order.
                // For example, media at positions 1 and 3 and a placeholder at 2 are added as 1,
                // 2, 3. Add throws if a position appears in both maps, which TryExpandViewset
                // prevents by filing each box in only one.
                var indexedViewsetTreeNodes = new SortedDictionary<int, TreeNode<LightDeskMediaData>>();
                // now, continue with all valid (existing) media models and create a tree node for these media models
                foreach (var keyValuePair in additionalData.Media)
                {
                    // The live model is fetched by the summary's Guid, and its constraint is found
                    // by matching ItemGuid.
                    var media = new TreeNode<LightDeskMediaData>
                    {
                        Data = new LightDeskMediaData
                        {
                            Model = base.MediaManager.GetMediaModel<IMediaBaseModel>(keyValuePair.Value.Info.Guid),
                            Constraint = additionalData.MediaConstraints.Select(c => c.Value).SingleOrDefault(c => c.ItemGuid == keyValuePair.Value.Info.Guid)
                        }
                    };
                    // The order position is kept on the node so it can later be mapped back to its
                    // view box.
                    media.Data.AdditionalData[LightDeskWorkspaceModelSupporter.KeyAdditionalDataOrderPosition] = keyValuePair.Key;
                    indexedViewsetTreeNodes.Add(keyValuePair.Key, media);
                    initialMediaModels.Add(media.Data.Model);
                }

                // This runs over the whole list gathered so far, so it also includes the scan
                // model and models from viewsets handled in earlier iterations.
                initialMediaModels.ForEach(m => m.Accept(Sender));

                foreach (var keyValuePair in additionalData.Placeholders)
                {
                    // Placeholder nodes carry no model, only the placeholder and the constraint
                    // whose Guid matches it.
                    var placeholder = new TreeNode<LightDeskMediaData>
                    {
                        Data = new LightDeskMediaData
                        {
                            Placeholder = keyValuePair.Value,
                            Constraint = additionalData.PlaceholderConstraints.Select(c => c.Value).SingleOrDefault(c => c.Guid == keyValuePair.Value.Guid)
                        }
                    };
                    placeholder.Data.AdditionalData[LightDeskWorkspaceModelSupporter.KeyAdditionalDataOrderPosition] = keyValuePair.Key;
                    indexedViewsetTreeNodes.Add(keyValuePair.Key, placeholder);
                }

                // add all media and placeholder to the container including empty positions a place holders
                foreach (var viewsetTreeNode in indexedViewsetTreeNodes)
                {
                    // Children are appended in ascending order position because the
                    // SortedDictionary enumerates by key.
                    viewsetContainer.Key.Add(viewsetTreeNode.Value);
                }
            }

            // Standard nodes get their models after all viewsets, and Accept is not called on
            // these models.
            foreach (var standardTreeNode in standardTreeNodes)
            {
                var model = MediaManager.GetMediaModel<IMediaBaseModel>(standardTreeNode.Value.Info.Guid);
                // A disposed cached model is useless, so its cache entry is invalidated and the
                // model is fetched again.
                if (model.IsDisposed)
                {
                    MediaManager.InvalidateCache(standardTreeNode.Value.Info.Guid.AsArray());
                    model = MediaManager.GetMediaModel<IMediaBaseModel>(standardTreeNode.Value.Info.Guid);
                }

                standardTreeNode.Key.Data.Model = model;
                initialMediaModels.Add(standardTreeNode.Key.Data.Model);
            }

            // Null models are dropped from the returned list; the list is empty only when nothing
            // was collected.
            return initialMediaModels.Where(m => m != null).ToList();
        }
        #endregion

        /// <summary>
        /// Holds the result of TryExpandViewset. All four maps are keyed by order position, and
        /// every key appears in exactly one of Media or Placeholders.
        /// </summary>
        protected class ExpandedViewset
        {
            /// <summary>
            /// ctor is required to store all information as stateful objects in the instance
            /// </summary>
            public ExpandedViewset(Guid viewsetGuid, ViewsetDto viewset, IScanModel scanModel, Rect roi,
                Dictionary<int, IMediaSummaryContainer> media, Dictionary<int, LayoutConstraint> mediaConstraints,
                Dictionary<int, IPlaceholderModel> placeholders, Dictionary<int, LayoutConstraint> placeholderConstraints)
            {
                ViewsetGuid = viewsetGuid;
                Viewset = viewset;
                ScanModel = scanModel;
                Roi = roi;
                // Each dictionary is copied, so later changes to the caller's dictionaries do not
                // reach this instance.
                Media = new Dictionary<int, IMediaSummaryContainer>(media);
                MediaConstraints = new Dictionary<int, LayoutConstraint>(mediaConstraints);
                Placeholders = new Dictionary<int, IPlaceholderModel>(placeholders);
                PlaceholderConstraints = new Dictionary<int, LayoutConstraint>(placeholderConstraints);
            }

            /// <summary>
            /// Gets the Guid of the viewset.
            /// </summary>
            public Guid ViewsetGuid { get; }

            /// <summary>
            /// Gets the viewset info. (stores viewset for saving procedure)
            /// </summary>
            public ViewsetDto Viewset { get; }

            /// <summary>
            /// Gets the scan model. (used as root model)
            /// </summary>
            public IScanModel ScanModel { get; }

            /// <summary>
            /// Gets the viewset layout region of interest.
            /// </summary>
            public Rect Roi { get; }

            /// <summary>
            /// Gets the media 
            /// </summary>
            public Dictionary<int, IMediaSummaryContainer> Media { get; }
            /// <summary>
            /// MediaConstraints shares keys with Media, and PlaceholderConstraints shares keys with
            /// Placeholders.
            /// </summary>
            public Dictionary<int, LayoutConstraint> MediaConstraints { get; }
            public Dictionary<int, IPlaceholderModel> Placeholders { get; }
            public Dictionary<int, LayoutConstraint> PlaceholderConstraints { get; }
        }
    }
}
