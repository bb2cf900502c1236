using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Business.MediaManagement.Contracts.Viewset
{
    /// <summary>
    /// Tells viewsets (scans that arrange several images in a layout) apart from other media by their
    /// descriptor: the logical names of viewset descriptors start with "Viewset." (e.g.
    /// "Viewset.XRay2D.Intraoral").
    /// </summary>
    public static class ViewsetHandlingSupporter
    {
        public const string ViewsetLogicalNamePrefix = "Viewset.";

        /// <summary>True if the descriptor logical name is that of a viewset; false for null or blank names.</summary>
        public static bool IsViewsetLogicalName(string logicalName)
        {
            return !string.IsNullOrWhiteSpace(logicalName) &&
                   logicalName.Trim().StartsWith(ViewsetLogicalNamePrefix, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>True if the scan is a viewset scan (its descriptor is that of a viewset); false for null.</summary>
        public static bool IsViewsetScan(IScanModel scan)
        {
            return scan?.MediaDescriptor != null && IsViewsetLogicalName(scan.MediaDescriptor.LogicalName);
        }

        /// <summary>True if a medium with this descriptor logical name and category is a viewset scan (a scan with a viewset descriptor).</summary>
        public static bool IsViewsetScan(string logicalName, MediaCategory category)
        {
            return category == MediaCategory.Scan && IsViewsetLogicalName(logicalName);
        }

        /// <summary>True if the order acquires a viewset (its kind of media is that of a viewset); false for null.</summary>
        public static bool IsViewsetScanOrder(this IOrderModel order)
        {
            return order?.OrderMediaType != null && IsViewsetLogicalName(order.OrderMediaType.LogicalName);
        }
    }
}
