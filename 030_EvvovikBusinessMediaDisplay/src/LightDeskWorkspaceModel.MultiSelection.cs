using System.Collections.Generic;
using System.Linq;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.LightDesk;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace Evvovik.Business.MediaDisplay
{
    /// <summary>
    /// The members of part 147's light desk contract that part 017's older contract did not have:
    /// the multi-selection, stepping through a viewset by order position, merging a raster image
    /// into a viewset and the view's loaded notification (taken over from part 091's model pieces).
    /// </summary>
    public partial class LightDeskWorkspaceModel : ILightDeskWorkspacePublicModel, IExportableMediaWorkspace, IPrintable
    {
        private readonly List<IMediaFrameModel> _multiSelectedFrames = new List<IMediaFrameModel>();

        int ILightDeskWorkspaceModel.TryGetOrderPositionOfCurrentElement() => TryGetOrderPositionOfCurrentElement();

        public void MultiSelectedFramesAdd(IMediaFrameModel model)
        {
            // A null model is ignored. Duplicates are not checked, so the same frame can be added
            // more than once. Remove takes out only one occurrence.
            if (model != null)
            {
                _multiSelectedFrames.Add(model);
            }
        }

        public void MultiSelectedFramesRemove(IMediaFrameModel model)
        {
            if (model != null)
            {
                _multiSelectedFrames.Remove(model);
            }
        }

        public IReadOnlyCollection<IMediaFrameModel> MultiSelectedFramesGet()
        {
            // Returns a copy, so callers can iterate while the selection changes.
            return _multiSelectedFrames.ToList();
        }

        public void ClearMultiSelection()
        {
            _multiSelectedFrames.Clear();
        }

        /// <summary>
        /// Steps to the neighbouring entry in viewsetOrderPositions and wraps around at both ends.
        /// For example, with positions [1, 3, 5], going up from 5 gives 1 and going down from 1
        /// gives 5.
        /// </summary>
        public IMediaFrameModel GetNextViewsetFrameByOrderPosition(int currentOrderPosition, IList<int> viewsetOrderPositions, bool increasing, out int nextOrderPosition)
        {
            // Order positions of 0 or below mean no current position, and an empty list has no
            // position to step to. In both cases the result is null and nextOrderPosition is 0.
            if (currentOrderPosition <= 0 || viewsetOrderPositions.Count == 0)
            {
                nextOrderPosition = 0;
                return null;
            }

            // If currentOrderPosition is not in the list, IndexOf returns -1. Going up then gives
            // the first entry, and going down gives the last one.
            var currentIndex = viewsetOrderPositions.IndexOf(currentOrderPosition) + (increasing ? 1 : -1);
            if (currentIndex >= viewsetOrderPositions.Count)
            {
                currentIndex = 0;
            }
            else if (currentIndex < 0)
            {
                currentIndex = viewsetOrderPositions.Count - 1;
            }

            nextOrderPosition = viewsetOrderPositions[currentIndex];

            // nextOrderPosition is still set when no frame exists for that position, so the caller
            // can keep stepping past gaps while the return value is null.
            var orderPosition = nextOrderPosition;
            return RepresentationTree.GetLeaves()
                .FirstOrDefault(leaf => leaf.Data?.Frame != null && GetOrderPositionFromTreeNode(leaf) == orderPosition)
                ?.Data.Frame;
        }

        /// <summary>
        /// The raster image is removed before the viewset change is signalled, so listeners never
        /// see it in both places.
        /// </summary>
        public void MergeRasterImageIntoViewset(IMediaFrameModel rasterImage, ViewsetChangedPayload viewsetUpdateInformation)
        {
            Remove(new List<IMediaFrameModel> { rasterImage });
            ViewsetChangedBroker.Signal(viewsetUpdateInformation);
        }

        /// <summary>
        /// Selections left over in the model are cleared once the view has loaded, and a layout
        /// requested before the view had a size is carried out.
        /// </summary>
        public void OnLightDeskViewLoaded()
        {
            ClearMultiSelection();
            TryToFulfillPendingLayoutRequest();
        }
    }
}
