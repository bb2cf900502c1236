/*
 * Translates between the MFType singletons held in MFTypes, localized label text,
 * VolumeProjectionType and OrientedRectangle, and derives an MFType from a media frame model.
 * GetMFType dispatches on the model's projection type. For slices, GetMFTypeOfSlice refines that
 * by model interface and slice rectangle. ToOrientedRectangle gives back the rectangle for the
 * directional types that GetMFTypeOfSlice returns. ToVolumeProjectionType and ToMFType form a
 * lossy pair: going to VolumeProjectionType drops the direction, and coming back yields one
 * general type per group.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Media;
using Evvovik.Sidexis.Common.Resources.Properties;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaFrame
{
    public static class MFTypeExtensions
    {
        /// <summary>
        /// Readonly lookup for getting language specific strings.
        /// </summary>
        private static readonly IDictionary<MFType, string> _textLookup;

        /// <summary>
        /// Runs once before first use; every key is a static field of MFTypes, so reading them
        /// initializes MFTypes first.
        /// </summary>
        static MFTypeExtensions()
        {
            // MFType defines no Equals or GetHashCode override, so keys compare by reference and
            // only the exact instances held in MFTypes are found; MFTypes.Any and MFTypes.Planar
            // have no entry.
            _textLookup = new Dictionary<MFType, string>
                          {
                              { MFTypes.PlanarSlice, MFTypeResources.Label_Slice },
                              { MFTypes.PlanarSliceAxial, MFTypeResources.Label_Slice_Axial },
                              { MFTypes.PlanarSliceAxialFromAbove, MFTypeResources.Label_Slice_Axial_FromAbove },
                              { MFTypes.PlanarSliceAxialFromBelow, MFTypeResources.Label_Slice_Axial_FromBelow },
                              { MFTypes.PlanarSliceSagittal, MFTypeResources.Label_Slice_Sagittal },
                              { MFTypes.PlanarSliceSagittalFromLeft, MFTypeResources.Label_Slice_Sagittal_FromLeft },
                              { MFTypes.PlanarSliceSagittalFromRight, MFTypeResources.Label_Slice_Sagittal_FromRight },
                              { MFTypes.PlanarSliceCoronal, MFTypeResources.Label_Slice_Coronal },
                              { MFTypes.PlanarSliceCoronalFromBack, MFTypeResources.Label_Slice_Coronal_FromBack },
                              { MFTypes.PlanarSliceCoronalFromFront, MFTypeResources.Label_Slice_Coronal_FromFront },
                              { MFTypes.PlanarCeph, MFTypeResources.Label_Ceph },
                              { MFTypes.PlanarCephFrontal, MFTypeResources.Label_Ceph_Frontal },
                              { MFTypes.PlanarCephFrontalAP, MFTypeResources.Label_Ceph_Frontal_AP },
                              { MFTypes.PlanarCephFrontalPA, MFTypeResources.Label_Ceph_Frontal_PA },
                              { MFTypes.PlanarCephLateral, MFTypeResources.Label_Ceph_Lateral },
                              { MFTypes.PlanarCephLateralFromLeft, MFTypeResources.Label_Ceph_Lateral_FromLeft },
                              { MFTypes.PlanarCephLateralFromRight, MFTypeResources.Label_Ceph_Lateral_FromRight },
                              { MFTypes.PlanarSliceLSA, MFTypeResources.Label_Slice_LSA }, 
                              { MFTypes.PlanarSliceTSA, MFTypeResources.Label_Slice_TSA }, 
                              { MFTypes.Panorama, MFTypeResources.Label_Panorama },
                              { MFTypes.Perspective3D, MFTypeResources.Label_Perspective3D },
                              { MFTypes.RasterImage, MFTypeResources.Label_RasterImage },
                          };
        }


        /// <summary>
        /// Label text of the MFType.
        /// </summary>
        /// <param name="type">Type to get the text for.</param>
        /// <returns>Text representation of the MFType. String.Empty if not found.</returns>
        public static string ToTextResource(this MFType type)
        {
            // Lookup by instance, e.g. MFTypes.PlanarCephLateral gives Label_Ceph_Lateral, while
            // MFTypes.Planar misses.
            if (_textLookup.TryGetValue(type, out string retString))
            {
                return retString;
            }
            // A miss is not treated as an error; callers get an empty label.
            return (string.Empty);
        }


        /// <summary>
        /// Converts an MFType to a VolumeProjectionType.
        /// </summary>
        /// <param name="type">The MFType.</param>
        /// <returns>The corresponding VolumeProjectionType.</returns>
        public static VolumeProjectionType ToVolumeProjectionType(this MFType type)
        {
            // Cases are tested top to bottom by runtime type, so a subclass lands in the first
            // case of any base it derives from.
            switch (type)
            {
                case MFTypePlanarSlice _:
                    // TSA and LSA derive from MFTypePlanarSlice, so they are split off here:
                    // PlanarSliceTSA gives SliceCurved, while PlanarSliceAxialFromAbove gives
                    // Slice.
                    return type is MFTypePlanarSliceTsa || type is MFTypePlanarSliceLsa ? VolumeProjectionType.SliceCurved : VolumeProjectionType.Slice;

                // Every ceph type, directional or not, becomes SliceThick.
                case MFTypePlanarCeph _:
                    return VolumeProjectionType.SliceThick;

                case MFTypePanorama _:
                    return VolumeProjectionType.Panorama;

                // Catches RasterImage, Perspective3D, Any, Planar and a null argument, all
                // yielding VolumeRender3D.
                default:
                    return VolumeProjectionType.VolumeRender3D;
            }
        }

        /// <summary>
        /// Returns the slice rectangle for directional types only; the pairs mirror
        /// GetMFTypeOfSlice, e.g. PlanarCephFrontalAP gives Coronal, and a thick slice at Coronal
        /// maps back to PlanarCephFrontalAP.
        /// </summary>
        public static OrientedRectangle ToOrientedRectangle(this MFType mfType)
        {
            if (mfType is MFTypePlanarSliceAxialFromAbove)
                return OrientedRectangle.Axial;

            if (mfType is MFTypePlanarSliceAxialFromBelow)
                return OrientedRectangle.FlippedAxial;

            // LSA shares the coronal rectangle and TSA the sagittal one, but GetMFTypeOfSlice maps
            // both the plain and the flipped rectangle to them, so a flipped curved slice does not
            // round-trip.
            if (mfType is MFTypePlanarSliceCoronalFromFront || mfType is MFTypePlanarCephFrontalAP || mfType is MFTypePlanarSliceLsa)
                return OrientedRectangle.Coronal;

            if (mfType is MFTypePlanarSliceCoronalFromBack || mfType is MFTypePlanarCephFrontalPA)
                return OrientedRectangle.FlippedCoronal;

            if (mfType is MFTypePlanarSliceSagittalFromRight || mfType is MFTypePlanarCephLateralFromRight || mfType is MFTypePlanarSliceTsa)
                return OrientedRectangle.Sagittal;

            if (mfType is MFTypePlanarSliceSagittalFromLeft || mfType is MFTypePlanarCephLateralFromLeft)
                return OrientedRectangle.FlippedSagittal;

            // Group types such as PlanarSlice, PlanarSliceAxial, PlanarCeph or PlanarCephLateral
            // carry no direction and end here with an exception.
            throw new OwsInvalidArgumentException(mfType.ToString());
        }

        /// <summary>
        /// Reverse of ToVolumeProjectionType, but it picks one representative per group, so
        /// direction is lost: PlanarSliceSagittalFromLeft goes to Slice and comes back as
        /// PlanarSlice.
        /// </summary>
        public static MFType ToMFType(this VolumeProjectionType type)
        {
            switch (type)
            {
                case VolumeProjectionType.Panorama: return MFTypes.Panorama;
                case VolumeProjectionType.Slice: return MFTypes.PlanarSlice;
                // Both curved types map to SliceCurved, and TSA is the representative, so LSA
                // comes back as TSA.
                case VolumeProjectionType.SliceCurved: return MFTypes.PlanarSliceTSA;
                case VolumeProjectionType.SliceThick: return MFTypes.PlanarCeph;
                case VolumeProjectionType.VolumeRender3D: //fallthrough
                // Values not listed also yield Perspective3D instead of failing.
                default: return MFTypes.Perspective3D;
            }
        }

        /// <summary>
        /// Determines the MFType of the specified media frame model.
        /// </summary>
        /// <param name="model">The media frame model.</param>
        /// <returns>The MFType of the specified media frame model.</returns>
        public static MFType GetMFType(this IMediaFrameModel model)
        {
            // Only volume projection models are inspected further; any other model, including
            // null, is taken as a raster image.
            if (model is IMediaFrameVolProjection projection)
            {
                switch (projection.ProjectionType)
                {
                    case VolumeProjectionType.Panorama:
                        return MFTypes.Panorama;
                    case VolumeProjectionType.VolumeRender3D:
                        return MFTypes.Perspective3D;
                    case VolumeProjectionType.Slice:
                    case VolumeProjectionType.SliceThick:
                    case VolumeProjectionType.SliceCurved:
                        // The cast assumes that a model reporting a slice projection type
                        // implements IMediaFrameVolSliceProjection; otherwise it throws
                        // InvalidCastException.
                        return GetMFTypeOfSlice((IMediaFrameVolSliceProjection) model);
                    default:
                        // Reached only for enum values not listed above.
                        throw new OwsInvalidArgumentException($"Internal error, unexpected {nameof(VolumeProjectionType)}: {projection.ProjectionType}");
                }
            }

            return MFTypes.RasterImage;
        }

        /// <summary>
        /// Determines the MFType of the specified slice projection from its slice orientation.
        /// </summary>
        /// <param name="mediaFrameModel"></param>
        /// <returns></returns>
        private static MFType GetMFTypeOfSlice(IMediaFrameVolSliceProjection mediaFrameModel)
        {
            // The orientation rectangle is compared with Equals against the standard rectangles
            // below.
            var rect = mediaFrameModel.Slice;

            // Interfaces are checked in this order, so a model implementing several is classified
            // by the first that matches.
            if (mediaFrameModel is IMediaFrameVolThickSliceModel)
            {
                if (rect.Equals(OrientedRectangle.Sagittal))
                    return MFTypes.PlanarCephLateralFromRight;
                if (rect.Equals(OrientedRectangle.FlippedSagittal))
                    return MFTypes.PlanarCephLateralFromLeft;
                if (rect.Equals(OrientedRectangle.Coronal))
                    return MFTypes.PlanarCephFrontalAP;
                if (rect.Equals(OrientedRectangle.FlippedCoronal))
                    return MFTypes.PlanarCephFrontalPA;
                // A thick slice at an axial or non-standard orientation keeps the general ceph
                // type.
                return MFTypes.PlanarCeph;
            }
            else if (mediaFrameModel is IMediaFrameVolSliceModel)
            {
                if (rect.Equals(OrientedRectangle.Axial))
                    return MFTypes.PlanarSliceAxialFromAbove;
                if (rect.Equals(OrientedRectangle.FlippedAxial))
                    return MFTypes.PlanarSliceAxialFromBelow;
                if (rect.Equals(OrientedRectangle.Coronal))
                    return MFTypes.PlanarSliceCoronalFromFront;
                if (rect.Equals(OrientedRectangle.FlippedCoronal))
                    return MFTypes.PlanarSliceCoronalFromBack;
                if (rect.Equals(OrientedRectangle.Sagittal))
                    return MFTypes.PlanarSliceSagittalFromRight;
                if (rect.Equals(OrientedRectangle.FlippedSagittal))
                    return MFTypes.PlanarSliceSagittalFromLeft;
                // Non-standard orientations keep the general slice type, which ToOrientedRectangle
                // cannot turn back into a rectangle.
                return MFTypes.PlanarSlice;
            }
            else if (mediaFrameModel is IMediaFrameVolSliceCurvedModel)
            {
                // Curved slices ignore the flip: Coronal and FlippedCoronal both give LSA, and
                // Sagittal and FlippedSagittal both give TSA.
                if (rect.Equals(OrientedRectangle.Coronal) || rect.Equals(OrientedRectangle.FlippedCoronal))
                    return MFTypes.PlanarSliceLSA;
                if (rect.Equals(OrientedRectangle.Sagittal) || rect.Equals(OrientedRectangle.FlippedSagittal))
                    return MFTypes.PlanarSliceTSA;
            }

            // Reached by a curved slice at any other orientation, such as Axial, or by a model
            // implementing none of the three interfaces.
            throw new OwsInvalidArgumentException($"Internal error, unexpected VolumeSliceProjectionType: {mediaFrameModel}");
        }
    }
}
