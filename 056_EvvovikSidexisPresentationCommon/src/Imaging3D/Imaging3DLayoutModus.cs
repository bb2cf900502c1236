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
        Endo,

        // Other names callers use for the same layouts; each is an alias of one value above, so a
        // layout reports the modus it was asked for under any of its names.

        /// <summary>
        /// The layout a workspace starts with: Galaxis.
        /// </summary>
        SimpleLayout = Galaxis,

        /// <summary>
        /// Same as <see cref="Galaxis"/>.
        /// </summary>
        GalaxisLayout = Galaxis,

        /// <summary>
        /// Same as <see cref="Galaxis"/> (the panorama layout).
        /// </summary>
        Panorama = Galaxis,

        /// <summary>
        /// Same as <see cref="ApPa"/> (the ceph layout with the coronal projection).
        /// </summary>
        CephApPa = ApPa,

        /// <summary>
        /// Same as <see cref="ApPa"/>.
        /// </summary>
        CephFrontalLayout = ApPa,

        /// <summary>
        /// Same as <see cref="ApPa"/> (the ceph layout the factory builds from the coronal rectangle).
        /// </summary>
        LeftLat = ApPa,

        /// <summary>
        /// Same as <see cref="Lateral"/>.
        /// </summary>
        CephLateral = Lateral,

        /// <summary>
        /// Same as <see cref="Lateral"/>.
        /// </summary>
        CephLateralLayout = Lateral,

        /// <summary>
        /// Same as <see cref="Lateral"/> (the ceph layout the factory builds from the sagittal rectangle).
        /// </summary>
        RightLat = Lateral,

        /// <summary>
        /// Same as <see cref="Mpr"/>.
        /// </summary>
        CephMPRLayout = Mpr,

        /// <summary>
        /// Same as <see cref="Endo"/>.
        /// </summary>
        EndoLayout = Endo
    }
}
