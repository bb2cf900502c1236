/*
 * Lists the kinds of media object as enum members, each with an explicit value from 0 to 14.
 */
namespace Evvovik.Api.Common.V2.Media
{
    /// <summary>
    /// The category of a media object.
    /// </summary>
    public enum MediaCategory
    {
        /// <summary>
        /// RasterImage is 0, so a default-initialized MediaCategory reads as RasterImage.
        /// </summary>
        RasterImage = 0,
        VectorImage = 1,
        Scan = 2,
        Volume = 3,
        VolumeSequence = 4,
        Extension = 5,
        Mesh = 6,
        TextureSequence = 7,
        Report = 8,
        VideoSequence = 9,
        Audio = 10,
        Protocol = 11,
        Documentation = 12,
        Blob = 13,
        Surface = 14
    }
}
