namespace Evvovik.Api.Common.V2.Media
{
    /// <summary>
    /// Defines logic names for common descriptors.
    /// </summary>
    public static class DescriptorLogicalNames
    {
        /// <summary>
        /// The logical name of an X-Ray flat detector panorama media.
        /// </summary>
        public static readonly string XRay2D_Extraoral_Panorama = "XRay2D.Extraoral.Panorama";

        /// <summary>
        /// The logical name of an X-Ray flat detector ceph media.
        /// </summary>
        public static readonly string XRay2D_Extraoral_Ceph = "XRay2D.Extraoral.Ceph";

        /// <summary>
        /// The logical name of an X-Ray 3D panorama media.
        /// </summary>
        public static readonly string XRay3D_Volume = "XRay3D.Volume";
    }
}
