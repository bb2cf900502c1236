/*
 * Enumerates pixel color formats with explicit values grouped by hundreds: the 100s for
 * black-white and gray, the 200s for indexed and the 300s for color.
 */
namespace Evvovik.Api.Common.V2.ViewFilter
{
    public enum PixelColorFormat
    {
        /// <summary>
        /// Zero, so a default-initialized value reads as Undefined.
        /// </summary>
        Undefined = 0,

        BlackWhite = 100,

        Gray2 = 101,
        Gray4 = 102,
        Gray8 = 103,
        Gray16 = 104,

        Indexed1 = 200,
        Indexed2 = 201,
        Indexed4 = 202,
        Indexed8 = 203,

        Rgb24 = 300,
        Bgr24 = 301,
        Bgr32 = 302,
        Bgra32 = 303,
        Rgb48 = 304,
        Rgba64 = 305,
        Pbgra32 = 306,
    }
}
