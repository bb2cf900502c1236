/*
 * Decides whether a media frame in a 3D imaging workspace can be rotated about its U or V axis,
 * based on the workspace's layout and the frame's slice orientation. Both methods return false for
 * any workspace that is not an IImaging3DWorkspace and for any frame that is not a volume slice
 * projection.
 */
namespace Evvovik.MediaDisplay.Widgets.ObjectBrowser.MediaFrames
{
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
    using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
    using Evvovik.Sidexis.Presentation.Common.Contracts.Imaging3D;
    using VelnoLin.Tools.Extensions.Media;

    public class CapabilityConfiguration
    {
        /// <summary>
        /// In a Galaxis layout, only slice projections that are not thick slices and are not axial
        /// qualify; in an MPR layout, only sagittal slices qualify. For example, a coronal slice
        /// gives true in Galaxis but false in MPR.
        /// </summary>
        public static bool CanRotateByU(IMediaWorkspaceBase workspace, IMediaFrameModel frame)
        {
            if (workspace is not IImaging3DWorkspace imaging3DWorkspace)
                return false;

            if (imaging3DWorkspace.Layout is IGalaxisLayout)
            {
                if (frame is IMediaFrameVolSliceProjection frameVolSliceProjection)
                {
                    // The thick-slice test runs before the orientation test, so a thick slice is
                    // refused even when its slice is not axial.
                    if (frame is IMediaFrameVolThickSliceModel)
                        return false;

                    if (frameVolSliceProjection.Slice != OrientedRectangle.Axial)
                        return true;

                    return false;
                }

                return false;
            }

            if (imaging3DWorkspace.Layout is IMprLayout)
            {
                if (frame is IMediaFrameVolSliceProjection mprSliceProjection)
                    return mprSliceProjection.Slice == OrientedRectangle.Sagittal;

                return false;
            }

            return false;
        }

        /// <summary>
        /// V rotation is allowed only in MPR layouts, for every slice projection except sagittal.
        /// This is the reverse of the MPR rule in CanRotateByU, so in MPR each slice projection
        /// allows exactly one of U and V.
        /// </summary>
        public static bool CanRotateByV(IMediaWorkspaceBase workspace, IMediaFrameModel frame)
        {
            if (workspace is not IImaging3DWorkspace imaging3DWorkspace)
                return false;

            if (imaging3DWorkspace.Layout is not IMprLayout)
                return false;

            if (frame is not IMediaFrameVolSliceProjection frameVolSliceProjection)
                return false;

            if (frameVolSliceProjection.Slice == OrientedRectangle.Sagittal)
                return false;

            return true;
        }
    }
}
