namespace Evvovik.Business.Imaging3D.Contracts
{
    /// <summary>
    /// The layouts the 3D workspace can show. Callers use several names for the same layout
    /// (e.g. ApPa and CephApPa); those names are aliases of one value, so a layout reports the
    /// modus it was asked for, whichever of its names was used. The values are those of the common
    /// contracts' modus of the same name, so each casts to the other.
    /// </summary>
    public enum Imaging3DLayoutModus
    {
        /// <summary>
        /// Lateral ceph projection with a coronal slice.
        /// </summary>
        CephLateral,

        /// <summary>
        /// Frontal (AP/PA) ceph projection with a sagittal slice.
        /// </summary>
        CephApPa,

        /// <summary>
        /// Panorama with transversal (TSA) and lateral (LSA) slices, 3D view and axial slice.
        /// </summary>
        Galaxis,

        /// <summary>
        /// Multiplanar reconstruction: axial, coronal and sagittal slices with a 3D view.
        /// </summary>
        Mpr,

        /// <summary>
        /// Endo layout: axial, coronal and sagittal Sidexis slices with a 3D view.
        /// </summary>
        Endo,

        /// <summary>
        /// The Galaxis layout (its slice views are thin projections).
        /// </summary>
        GalaxisWithThinProjections = Galaxis,

        /// <summary>
        /// The layout a workspace starts with (and computes its memory cost for): Galaxis.
        /// </summary>
        TrueIsotropicTriSliceMaximized = Galaxis,

        /// <summary>
        /// Same as <see cref="CephApPa"/>.
        /// </summary>
        ApPa = CephApPa,

        /// <summary>
        /// Same as <see cref="CephLateral"/>.
        /// </summary>
        Lateral = CephLateral,

        /// <summary>
        /// Same as <see cref="Mpr"/>.
        /// </summary>
        MPR = Mpr,

        /// <summary>
        /// Same as <see cref="Mpr"/>.
        /// </summary>
        MultiplanarReconstruction = Mpr
    }
}
