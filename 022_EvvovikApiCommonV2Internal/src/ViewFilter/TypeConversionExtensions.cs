/*
 * Converts platform filter input metadata and pixel formats into the public view-filter API types.
 * ImageHeader is built from the input's stride, width, height, format and maximum gray value, with
 * the numeric fields narrowed to int. Formats map one-to-one by name, and any format without an
 * API counterpart throws.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using Evvovik.Api.Common.V2.ViewFilter;

namespace Evvovik.Api.Common.V2.Internal.ViewFilter
{
    static class TypeConversionExtensions
    {
        /// <summary>
        /// Argument order is stride, width, height, format, max gray value; e.g. a Gray16 image
        /// 1024 pixels wide with stride 2048 and height 768 gives ImageHeader(2048, 1024, 768,
        /// Gray16, maxGray). An unsupported format throws from the nested conversion.
        /// </summary>
        public static ImageHeader ToApiType(this IFilterData2D filterData2D)
        {
            return new ImageHeader(
                (int) filterData2D.Stride,
                (int) filterData2D.Width,
                (int) filterData2D.Height,
                filterData2D.Format.ToApiType(),
                (int) filterData2D.MaxGrayValue);
        }

        /// <summary>
        /// Sixteen platform formats are listed, and each maps to the API member with the same name.
        /// </summary>
        public static PixelColorFormat ToApiType(this VelnoLin.Tools.Extensions.Media.PixelColorFormat owsPixelColorFormat)
        {
            switch (owsPixelColorFormat)
            {
                case VelnoLin.Tools.Extensions.Media.PixelColorFormat.BlackWhite:
                    return PixelColorFormat.BlackWhite;
                case VelnoLin.Tools.Extensions.Media.PixelColorFormat.Gray2:
                    return PixelColorFormat.Gray2;
                case VelnoLin.Tools.Extensions.Media.PixelColorFormat.Gray4:
                    return PixelColorFormat.Gray4;
                case VelnoLin.Tools.Extensions.Media.PixelColorFormat.Gray8:
                    return PixelColorFormat.Gray8;
                case VelnoLin.Tools.Extensions.Media.PixelColorFormat.Gray16:
                    return PixelColorFormat.Gray16;
                case VelnoLin.Tools.Extensions.Media.PixelColorFormat.Indexed1:
                    return PixelColorFormat.Indexed1;
                case VelnoLin.Tools.Extensions.Media.PixelColorFormat.Indexed2:
                    return PixelColorFormat.Indexed2;
                case VelnoLin.Tools.Extensions.Media.PixelColorFormat.Indexed4:
                    return PixelColorFormat.Indexed4;
                case VelnoLin.Tools.Extensions.Media.PixelColorFormat.Indexed8:
                    return PixelColorFormat.Indexed8;
                case VelnoLin.Tools.Extensions.Media.PixelColorFormat.Rgb24:
                    return PixelColorFormat.Rgb24;
                case VelnoLin.Tools.Extensions.Media.PixelColorFormat.Bgr24:
                    return PixelColorFormat.Bgr24;
                case VelnoLin.Tools.Extensions.Media.PixelColorFormat.Bgr32:
                    return PixelColorFormat.Bgr32;
                case VelnoLin.Tools.Extensions.Media.PixelColorFormat.Bgra32:
                    return PixelColorFormat.Bgra32;
                case VelnoLin.Tools.Extensions.Media.PixelColorFormat.Rgb48:
                    return PixelColorFormat.Rgb48;
                case VelnoLin.Tools.Extensions.Media.PixelColorFormat.Rgba64:
                    return PixelColorFormat.Rgba64;
                case VelnoLin.Tools.Extensions.Media.PixelColorFormat.Pbgra32:
                    return PixelColorFormat.Pbgra32;
                // Undefined, and any value not listed above, throws ArgumentOutOfRangeException;
                // the exception reaches whoever called the IFilterData2D conversion.
                case VelnoLin.Tools.Extensions.Media.PixelColorFormat.Undefined:
                default:
                    throw new ArgumentOutOfRangeException(nameof(owsPixelColorFormat), owsPixelColorFormat, null);
            }
        }
    }
}
