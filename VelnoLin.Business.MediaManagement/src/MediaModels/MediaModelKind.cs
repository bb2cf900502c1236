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
        /// <summary>The kind of model that holds media of the category; null for categories no model of the media management holds.</summary>
        public static MediaModelKind? ForCategory(MediaCategory category)
        {
            switch (category)
            {
                case MediaCategory.Scan:
                    return MediaModelKind.Scan;
                case MediaCategory.RasterImage:
                    return MediaModelKind.RasterImage;
                case MediaCategory.Volume:
                    return MediaModelKind.Volume;
                case MediaCategory.Mesh:
                    return MediaModelKind.Mesh;
                case MediaCategory.Surface:
                    return MediaModelKind.Surface;
                case MediaCategory.Extension:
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
    }
}
