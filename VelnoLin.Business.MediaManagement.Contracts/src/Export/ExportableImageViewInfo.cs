using System;
using System.Windows;
using System.Windows.Media.Imaging;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions.Rendering;

namespace VelnoLin.Business.MediaManagement.Contracts.Export
{
    /// <summary>
    /// One view (frame) of a workspace that can be exported as an image.
    /// </summary>
    public class ExportableImageViewInfo
    {
        /// <summary>
        /// Stores every argument as given without checks, so a null workspace shows up only when
        /// RenderBitmap is called.
        /// </summary>
        public ExportableImageViewInfo(Guid viewId, IMediaBaseModel mediaBase, string mediaDescriptorName, string mediaFrameTypeName, string workspaceTypeName, string workspaceTitle, string viewTitle, IImageViewExportProvider workspaceInstance)
        {
            ViewId = viewId;
            MediaBase = mediaBase;
            MediaDescriptorName = mediaDescriptorName;
            MediaFrameTypeName = mediaFrameTypeName;
            WorkspaceTypeName = workspaceTypeName;
            WorkspaceTitle = workspaceTitle;
            ViewTitle = viewTitle;
            WorkspaceInstance = workspaceInstance;
        }

        public Guid ViewId { get; }

        public IMediaBaseModel MediaBase { get; }

        public string MediaDescriptorName { get; }

        public string MediaFrameTypeName { get; }

        public string WorkspaceTypeName { get; }

        public string WorkspaceTitle { get; }

        public string ViewTitle { get; }

        public IImageViewExportProvider WorkspaceInstance { get; }

        /// <summary>
        /// Renders this view through the workspace that offers it.
        /// </summary>
        public BitmapSource RenderBitmap(Size desiredSize, VisualScaling overlayScalingFactor, out double? resolution)
        {
            // With no workspace there is nothing to render through; this throws
            // InvalidOperationException instead of failing on a null reference.
            if (WorkspaceInstance == null)
                throw new InvalidOperationException($"The view {ViewId} has no workspace to render it.");

            // Passes this view itself so the workspace knows which view to render; resolution is
            // whatever the workspace reports, and may be null.
            return WorkspaceInstance.RenderExportableImageView(this, desiredSize, overlayScalingFactor, out resolution);
        }
    }
}
