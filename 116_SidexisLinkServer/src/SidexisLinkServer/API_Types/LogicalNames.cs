/*
 * Known media logical names, written from general to specific with dots, so one name can be a
 * prefix of another. MaskLogicalName uses this and picks the longest matching name.
 */
namespace SidexisLinkServer.API_Types {
    using System.Diagnostics.CodeAnalysis;

    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class LogicalNames {
        #region Static Fields

        public const string Image2D = "Image2D";

        public const string Image2DColorPhoto = "Image2D.ColorPhoto";

        public const string ViewsetXRay2DIntraoral = "Viewset.XRay2D.Intraoral";

        public const string XRay2D = "XRay2D";

        public const string XRay2DIntraoral = "XRay2D.Intraoral";

        public const string XRay2DExtraoral = "XRay2D.Extraoral";

        public const string XRay2DExtraoralCeph = "XRay2D.Extraoral.Ceph";

        public const string XRay2DExtraoralPanorama = "XRay2D.Extraoral.Panorama";

        public const string XRay2DExtraoralTransversal = "XRay2D.Extraoral.Transversal";

        public const string XRay3DVolume = "XRay3D.Volume";

        public const string XRay3DProjection = "XRay3D.Projection";

        public const string FSProjection = "FS.Projection";

        /// <summary>
        /// Matched like the other names, but MaskLogicalName then reports it as XRay3DVolume.
        /// </summary>
        public const string XRay3DMainVolume = "XRay3D.MainVolume";

        #endregion
    }
}
