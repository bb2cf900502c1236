using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Business.MediaManagement.MediaModels
{
    /// <summary>The kinds of media model the media factory makes.</summary>
    public enum MediaModelKind
    {
        Scan,
        RasterImage,
        Volume,
        Mesh,
        Surface,
        Extension,
        TextureSequence,
        CadCamCase
    }

    /// <summary>
    /// Which kind of model the media factory makes for a descriptor: the kind of the descriptor's
    /// category when the category has one, else the kind the caller asks for; null when neither
    /// tells one.
    /// </summary>
    public static class MediaModelKinds
    {
        /// <summary>
        /// The kind of model that holds media of the category (the API contract's names and the stored descriptors'
        /// names of the same media); null for categories no model of the media management holds.
        /// </summary>
        public static MediaModelKind? ForCategory(MediaCategory category)
        {
            switch (category)
            {
                case MediaCategory.Scan:
                case MediaCategory.ThreeDimensional:
                    return MediaModelKind.Scan;
                case MediaCategory.RasterImage:
                case MediaCategory.XRay:
                case MediaCategory.Photo:
                    return MediaModelKind.RasterImage;
                case MediaCategory.Volume:
                case MediaCategory.VolumeData:
                case MediaCategory.Dicom:
                    return MediaModelKind.Volume;
                case MediaCategory.Mesh:
                    return MediaModelKind.Mesh;
                case MediaCategory.Surface:
                    return MediaModelKind.Surface;
                case MediaCategory.Extension:
                case MediaCategory.ExternalFile:
                    return MediaModelKind.Extension;
                case MediaCategory.TextureSequence:
                    return MediaModelKind.TextureSequence;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The kind to make: that of the descriptor's category (when the descriptor is known and its
        /// category has a kind), else the kind asked for.
        /// </summary>
        public static MediaModelKind? Choose(MediaCategory? descriptorCategory, MediaModelKind? requestedKind)
        {
            var byCategory = descriptorCategory.HasValue ? ForCategory(descriptorCategory.Value) : null;
            return byCategory ?? requestedKind;
        }

        /// <summary>The kind of model the requested model type stands for; null for the general media types.</summary>
        public static MediaModelKind? ForModelType(Type requested)
        {
            if (typeof(ICadCamCaseModel).IsAssignableFrom(requested))
            {
                return MediaModelKind.CadCamCase;
            }

            if (typeof(ITextureSequenceModel).IsAssignableFrom(requested))
            {
                return MediaModelKind.TextureSequence;
            }

            if (typeof(ISurfaceModel).IsAssignableFrom(requested))
            {
                return MediaModelKind.Surface;
            }

            if (typeof(IMeshModel).IsAssignableFrom(requested))
            {
                return MediaModelKind.Mesh;
            }

            if (typeof(IScanModel).IsAssignableFrom(requested))
            {
                return MediaModelKind.Scan;
            }

            if (typeof(IRasterImageModel).IsAssignableFrom(requested))
            {
                return MediaModelKind.RasterImage;
            }

            if (typeof(IVolumeModel).IsAssignableFrom(requested))
            {
                return MediaModelKind.Volume;
            }

            if (typeof(IExtensionMediaModel).IsAssignableFrom(requested))
            {
                return MediaModelKind.Extension;
            }

            return null;
        }
    }
}
