/*
 * Immutable payload describing a viewset change. It carries the scan GUID, the selected order
 * position, whether to enforce the layout, whether only the preview changed, and whether a preview
 * update is needed.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Viewsets
{
    using System;

    public sealed class ViewsetChangedPayload
    {
        /// <summary>
        /// This constructor takes onlyUpdatePreview first, ahead of the GUID, so positional calls
        /// must follow the parameter order and not the property order.
        /// </summary>
        public ViewsetChangedPayload(bool onlyUpdatePreview, Guid viewsetScanGuid, int selectedOrderPosition, bool enforceLayout, bool previewUpdateNecessary)
        {
            ViewsetScanGuid = viewsetScanGuid;
            SelectedOrderPosition = selectedOrderPosition;
            EnforceLayout = enforceLayout;
            OnlyUpdatePreview = onlyUpdatePreview;
            PreviewUpdateNecessary = previewUpdateNecessary;
        }

        /// <summary>
        /// A change of the viewset itself (not only of its preview) that asks for no preview
        /// update.
        /// </summary>
        public ViewsetChangedPayload(Guid viewsetScanGuid, int selectedOrderPosition = 0, bool enforceLayout = false)
            : this(false, viewsetScanGuid, selectedOrderPosition, enforceLayout, false)
        {
        }

        public Guid ViewsetScanGuid { get; }

        public int SelectedOrderPosition { get; }

        public bool EnforceLayout { get; }

        public bool OnlyUpdatePreview { get; }

        public bool PreviewUpdateNecessary { get; }
    }
}
