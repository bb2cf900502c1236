namespace Evvovik.Sidexis.Common.Resources.Properties
{
    /// <summary>
    ///   Display labels of the media frame types (slice orientations, ceph views, panorama, 3D,
    ///   raster image). No localized resource table of these labels is at hand, so the English
    ///   labels are given here.
    /// </summary>
    public class MFTypeResources
    {
        internal MFTypeResources()
        {
        }

        public static string Label_Slice => "Slice";

        public static string Label_Slice_Axial => "Axial slice";

        public static string Label_Slice_Axial_FromAbove => "Axial slice (from above)";

        public static string Label_Slice_Axial_FromBelow => "Axial slice (from below)";

        public static string Label_Slice_Sagittal => "Sagittal slice";

        public static string Label_Slice_Sagittal_FromLeft => "Sagittal slice (from left)";

        public static string Label_Slice_Sagittal_FromRight => "Sagittal slice (from right)";

        public static string Label_Slice_Coronal => "Coronal slice";

        public static string Label_Slice_Coronal_FromBack => "Coronal slice (from back)";

        public static string Label_Slice_Coronal_FromFront => "Coronal slice (from front)";

        public static string Label_Slice_LSA => "LSA slice";

        public static string Label_Slice_TSA => "TSA slice";

        public static string Label_Ceph => "Ceph";

        public static string Label_Ceph_Frontal => "Frontal ceph";

        public static string Label_Ceph_Frontal_AP => "Frontal ceph (AP)";

        public static string Label_Ceph_Frontal_PA => "Frontal ceph (PA)";

        public static string Label_Ceph_Lateral => "Lateral ceph";

        public static string Label_Ceph_Lateral_FromLeft => "Lateral ceph (from left)";

        public static string Label_Ceph_Lateral_FromRight => "Lateral ceph (from right)";

        public static string Label_Panorama => "Panorama";

        public static string Label_Perspective3D => "3D";

        public static string Label_RasterImage => "Image";

        /// <summary>Tooltip of a change-view menu item; {0} is the label of the frame type.</summary>
        public static string ContextMenu_Tooltip_ChangeProjection => "Change the view to {0}";
    }
}
