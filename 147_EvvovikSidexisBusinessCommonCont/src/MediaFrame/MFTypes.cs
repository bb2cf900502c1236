using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaFrame
{
    public static class MFTypes
    {
        /// <summary>
        /// Reverse lookup static helper dictionary.
        /// </summary>
        /// <remarks>Initialized with static constructor</remarks>
        public readonly static Dictionary<string, MFType> _nameToType = new Dictionary<string, MFType>();

        /// <summary>
        /// Field initializers run before this static constructor body, so all instances already
        /// exist when reflection reads them.
        /// </summary>
        static MFTypes()
        {
            foreach (var info in typeof(MFTypes).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
            {
                // Every public static field of type MFType is registered, including Any and
                // Planar; adding one with a duplicate ID throws a TypeInitializationException.
                if (info.GetValue(null) is MFType type)
                {
                    _nameToType.Add(type.PersistenceID, type);
                }
            }
        }

        /// <summary>
        /// Try to get the registered media frame model typ by storage id.
        /// </summary>
        /// <param name="id">Storage id to search for.</param>
        /// <param name="type">Output repesentation if found.</param>
        /// <returns>True if found, false if not.</returns>
        public static bool TryGetByPersistenceID(string id, out MFType type)
        {
            // A null id throws ArgumentNullException from the dictionary.
            if (_nameToType.ContainsKey(id))
            {
                type = _nameToType[id];
                return true;
            }
            type = null;
            return false;
        }

        //***************************************************
        //frequently Used
        //***************************************************
        /// <summary>
        /// Base type used for catch all kind of MFTypes with a basic type at runtime.
        /// </summary>
        public static readonly MFType Any = new MFType();

        /// <summary>
        /// Raster image.
        /// </summary>
        public static readonly MFTypeRasterImage RasterImage = new MFTypeRasterImage();

        /// <summary>
        /// Panoramic coordinate visualization.
        /// </summary>
        public static readonly MFTypePanorama Panorama = new MFTypePanorama();

        /// <summary>
        /// 3 dimensional projection.
        /// </summary>
        public static readonly MFTypePerspective3D Perspective3D = new MFTypePerspective3D();

        /// <summary>
        /// Planar projections.
        /// </summary>
        public static readonly MFTypePlanar Planar = new MFTypePlanar();

        /// <summary>
        /// A ceph projection.
        /// </summary>
        public static readonly MFTypePlanarCeph PlanarCeph = new MFTypePlanarCeph();

        /// <summary>
        /// A ceph frontal projection.
        /// </summary>
        public static readonly MFTypePlanarCephFrontal PlanarCephFrontal = new MFTypePlanarCephFrontal();

        /// <summary>
        /// A ceph frontal projection from anterieur to posterieur.
        /// </summary>
        public static readonly MFTypePlanarCephFrontalAP PlanarCephFrontalAP = new MFTypePlanarCephFrontalAP();

        /// <summary>
        /// A ceph frontal projection from posterieur to anterieur.
        /// </summary>
        public static readonly MFTypePlanarCephFrontalPA PlanarCephFrontalPA = new MFTypePlanarCephFrontalPA();

        /// <summary>
        /// A ceph lateral projection.
        /// </summary>
        public static readonly MFTypePlanarCephLateral PlanarCephLateral = new MFTypePlanarCephLateral();

        /// <summary>
        /// A ceph lateral projection from left to right.
        /// </summary>
        public static readonly MFTypePlanarCephLateralFromLeft PlanarCephLateralFromLeft = new MFTypePlanarCephLateralFromLeft();

        /// <summary>
        /// A ceph lateral projection from right to left.
        /// </summary>
        public static readonly MFTypePlanarCephLateralFromRight PlanarCephLateralFromRight = new MFTypePlanarCephLateralFromRight();

        /// <summary>
        /// A slice projection.
        /// </summary>
        public static readonly MFTypePlanarSlice PlanarSlice = new MFTypePlanarSlice();

        /// <summary>
        /// A axial slice projection.
        /// </summary>
        public static readonly MFTypePlanarSliceAxial PlanarSliceAxial = new MFTypePlanarSliceAxial();

        /// <summary>
        /// A axial slice projection from below.
        /// </summary>
        public static readonly MFTypePlanarSliceAxialFromBelow PlanarSliceAxialFromBelow = new MFTypePlanarSliceAxialFromBelow();

        /// <summary>
        /// A axial slice projection from above.
        /// </summary>
        public static readonly MFTypePlanarSliceAxialFromAbove PlanarSliceAxialFromAbove = new MFTypePlanarSliceAxialFromAbove();

        /// <summary>
        /// A coronal slice projection.
        /// </summary>
        public static readonly MFTypePlanarSliceCoronal PlanarSliceCoronal = new MFTypePlanarSliceCoronal();

        /// <summary>
        /// A coronal slice projection from the front.
        /// </summary>
        public static readonly MFTypePlanarSliceCoronalFromFront PlanarSliceCoronalFromFront = new MFTypePlanarSliceCoronalFromFront();

        /// <summary>
        /// A coronal slice projection from the back.
        /// </summary>
        public static readonly MFTypePlanarSliceCoronalFromBack PlanarSliceCoronalFromBack = new MFTypePlanarSliceCoronalFromBack();

        /// <summary>
        /// A sagittal slice projection.
        /// </summary>
        public static readonly MFTypePlanarSliceSagittal PlanarSliceSagittal = new MFTypePlanarSliceSagittal();

        /// <summary>
        /// A sagittal slice projection from the left.
        /// </summary>
        public static readonly MFTypePlanarSliceSagittalFromLeft PlanarSliceSagittalFromLeft = new MFTypePlanarSliceSagittalFromLeft();

        /// <summary>
        /// A sagittal slice projection from the right.
        /// </summary>
        public static readonly MFTypePlanarSliceSagittalFromRight PlanarSliceSagittalFromRight = new MFTypePlanarSliceSagittalFromRight();

        /// <summary>
        /// A TSA slice projection.
        /// </summary>
        public static readonly MFTypePlanarSliceTsa PlanarSliceTSA = new MFTypePlanarSliceTsa();

        /// <summary>
        /// A LSA slice projection.
        /// </summary>
        public static readonly MFTypePlanarSliceLsa PlanarSliceLSA = new MFTypePlanarSliceLsa();
    }
}
