namespace Evvovik.Sidexis.Presentation.Common.Contracts.Imaging3D
{
    /// <summary>
    /// Hosts all supported subset layout configurations of Imaging 3D.
    /// </summary>
    public enum Imaging3DLayoutModus
    {
        /// <summary>
        /// Describes a Cephalometry x Lateral view.
        /// </summary>
        Lateral,

        /// <summary>
        /// Describes a Cephalometry x ApPa view.
        /// </summary>
        ApPa,

        /// <summary>
        /// Describes a Panorama x Lateral View
        /// </summary>
        Galaxis,

        /// <summary>
        /// Describes a Multiplanar View. (GALAXIS MPR and MPR in general)
        /// </summary>
        Mpr,

        /// <summary>
        /// Describes a Sidexis Endo
        /// </summary>
        Endo
    }
}
