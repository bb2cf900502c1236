namespace Evvovik.Sidexis.Business.Common.Contracts.MediaFrame
{
    /// <summary>
    /// Identifier class. Used to store/retrieve type information of a persisted frame tab.
    /// <para><description>Please keep derived classes only here, since <c>MFTypes</c> is searching for all fields, which are from <c>MFType</c>
    /// in this class, and adding them. So if you add some class for helper purposes, it will be added anyway.</description></para>
    /// </summary>
    [PersistenceID("Any")]
    public class MFType : PersistenceIDFromAttribute
    {
        /// <summary>
        /// Constructors are protected internal so that only the shared instances in MFTypes are
        /// created, which keeps reference equality meaningful for the lookup tables.
        /// </summary>
        protected internal MFType()
        { }
    }


    #region Plugin Specific types defined in respective plugins
    /// <summary>
    /// Used for images of all kinds (bitmaps, simple metadata, etc.)
    /// </summary>
    [PersistenceID("RasterImage")]
    public class MFTypeRasterImage : MFType
    {
        /// <summary>
        /// Persisted as "RasterImage"; changing this ID breaks the reading of stored frame tabs.
        /// </summary>
        protected internal MFTypeRasterImage()
        { }
    }


    /// <summary>
    /// used for all volume visualizations (slice projections, 3D prespectives, ...)
    /// </summary>
    [PersistenceID("Planar")]
    public class MFTypePlanar : MFType
    {
        /// <summary>
        /// Planar is the base for both slice and ceph types, so type checks against it match both
        /// families.
        /// </summary>
        protected internal MFTypePlanar()
        { }
    }


    /// <summary>
    /// used for custom slice projections
    /// </summary>
    [PersistenceID("SliceCustom")]//has to be unique -> name with slice
    public class MFTypePlanarSlice : MFTypePlanar
    {
        /// <summary>
        /// ID must be unique across all MFTypes, because MFTypes adds each one to a dictionary and
        /// a duplicate throws during static initialization.
        /// </summary>
        protected internal MFTypePlanarSlice()
        { }
    }

    /// <summary>
    /// Orientation-neutral axial type; GetMFTypeOfSlice never returns it, only the FromAbove and
    /// FromBelow variants.
    /// </summary>
    [PersistenceID("SliceAxial")]
    public class MFTypePlanarSliceAxial : MFTypePlanarSlice
    {
        protected internal MFTypePlanarSliceAxial()
        { }
    }

    [PersistenceID("Slice.Axial.FromAbove")]
    public class MFTypePlanarSliceAxialFromAbove : MFTypePlanarSliceAxial
    {
        protected internal MFTypePlanarSliceAxialFromAbove()
        { }
    }

    [PersistenceID("Slice.Axial.FromBelow")]
    public class MFTypePlanarSliceAxialFromBelow : MFTypePlanarSliceAxial
    {
        protected internal MFTypePlanarSliceAxialFromBelow()
        { }
    }

    [PersistenceID("SliceCoronal")]
    public class MFTypePlanarSliceCoronal : MFTypePlanarSlice
    {
        protected internal MFTypePlanarSliceCoronal()
        { }
    }
    
    /// <summary>
    /// The stored ID reads "FromAbove" while the class is FromFront; the ID must stay as it is so
    /// existing stored tabs still resolve.
    /// </summary>
    [PersistenceID("Slice.Coronal.FromAbove")]
    public class MFTypePlanarSliceCoronalFromFront : MFTypePlanarSliceCoronal
    {
        protected internal MFTypePlanarSliceCoronalFromFront()
        { }
    }

    /// <summary>
    /// The stored ID reads "FromBelow" while the class is FromBack; it is kept for the same reason.
    /// </summary>
    [PersistenceID("Slice.Coronal.FromBelow")]
    public class MFTypePlanarSliceCoronalFromBack : MFTypePlanarSliceCoronal
    {
        protected internal MFTypePlanarSliceCoronalFromBack()
        { }
    }

    [PersistenceID("SliceSagittal")]
    public class MFTypePlanarSliceSagittal : MFTypePlanarSlice
    {
        protected internal MFTypePlanarSliceSagittal()
        { }
    }
    
    [PersistenceID("Slice.Sagittal.FromLeft")]
    public class MFTypePlanarSliceSagittalFromLeft : MFTypePlanarSliceSagittal
    {
        protected internal MFTypePlanarSliceSagittalFromLeft()
        { }
    }

    [PersistenceID("Slice.Sagittal.FromRight")]
    public class MFTypePlanarSliceSagittalFromRight : MFTypePlanarSliceSagittal
    {
        protected internal MFTypePlanarSliceSagittalFromRight()
        { }
    }

    /// <summary>
    /// Curved slice type; ToVolumeProjectionType maps it to SliceCurved rather than Slice.
    /// </summary>
    [PersistenceID("TSA")]
    public class MFTypePlanarSliceTsa : MFTypePlanarSlice
    {
        protected internal MFTypePlanarSliceTsa()
        { }
    }

    [PersistenceID("LSA")]
    public class MFTypePlanarSliceLsa : MFTypePlanarSlice
    {
        protected internal MFTypePlanarSliceLsa()
        { }
    }

    /// <summary>
    /// Ceph types map to thick slices in ToVolumeProjectionType.
    /// </summary>
    [PersistenceID("CephCustom")]
    public class MFTypePlanarCeph : MFTypePlanar
    {
        protected internal MFTypePlanarCeph()
        { }
    }

    [PersistenceID("CephLateral")]
    public class MFTypePlanarCephLateral : MFTypePlanarCeph
    {
        protected internal MFTypePlanarCephLateral()
        { }
    }

    [PersistenceID("Ceph.Lateral.FromRight")]
    public class MFTypePlanarCephLateralFromRight : MFTypePlanarCephLateral
    {
        protected internal MFTypePlanarCephLateralFromRight()
        { }
    }

    [PersistenceID("Ceph.Lateral.FromLeft")]
    public class MFTypePlanarCephLateralFromLeft : MFTypePlanarCephLateral
    {
        protected internal MFTypePlanarCephLateralFromLeft()
        { }
    }

    [PersistenceID("Ceph.Frontal")]
    public class MFTypePlanarCephFrontal : MFTypePlanarCeph
    {
        protected internal MFTypePlanarCephFrontal()
        { }
    }

    /// <summary>
    /// PA and AP are children of Frontal, so checks against the Frontal type match both.
    /// </summary>
    [PersistenceID("CephPa")]
    public class MFTypePlanarCephFrontalPA : MFTypePlanarCephFrontal
    {
        protected internal MFTypePlanarCephFrontalPA()
        { }
    }

    [PersistenceID("CephAp")]
    public class MFTypePlanarCephFrontalAP : MFTypePlanarCephFrontal
    {
        protected internal MFTypePlanarCephFrontalAP()
        { }
    }

    /// <summary>
    /// used for volume PanLayouts (PanLayoutV2 and Fastbite)
    /// </summary>
    [PersistenceID("Panorama")]
    public class MFTypePanorama : MFType
    {
        protected internal MFTypePanorama()
        { }
    }

    /// <summary>
    /// Not a planar type; ToVolumeProjectionType reaches it through the default branch, returning
    /// VolumeRender3D.
    /// </summary>
    [PersistenceID("View3D")]   
    public class MFTypePerspective3D : MFType
    {
        protected internal MFTypePerspective3D()
        { }
    }
    #endregion
}
