using System;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using Evvovik.Api.Common.V2.ViewFilter;

namespace Evvovik.Api.Common.V2.Internal.ViewFilter
{
    static class TypeConversionExtensions
    {
        /// <summary>
        /// Casts the header fields to int; values above int.MaxValue would overflow.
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
        /// Undefined and any format without a case throw ArgumentOutOfRangeException rather than
        /// mapping to a default.
        /// </summary>
        public static PixelColorFormat ToApiType(this VelnoLin.Tools.Extensions.Media.PixelColorFormat owsPixelColorFormat)
        {
            switch (owsPixelColorFormat)
            {
                case VelnoLin.Tools.Extensions.Media.PixelColorFormat.Grayscale12:
                    return PixelColorFormat.Grayscale12;
                case VelnoLin.Tools.Extensions.Media.PixelColorFormat.Grayscale14:
                    return PixelColorFormat.Grayscale14;
                case VelnoLin.Tools.Extensions.Media.PixelColorFormat.Grayscale16:
                    return PixelColorFormat.Grayscale16;
                case VelnoLin.Tools.Extensions.Media.PixelColorFormat.Grayscale10:
                    return PixelColorFormat.Grayscale10;
                case VelnoLin.Tools.Extensions.Media.PixelColorFormat.GrayscaleUint16:
                    return PixelColorFormat.GrayscaleUint16;
                case VelnoLin.Tools.Extensions.Media.PixelColorFormat.YUVy416Packed:
                    return PixelColorFormat.YUVy416Packed;
                case VelnoLin.Tools.Extensions.Media.PixelColorFormat.YUVy416PackedInverted:
                    return PixelColorFormat.YUVy416PackedInverted;
                case VelnoLin.Tools.Extensions.Media.PixelColorFormat.YUVy416PackedLow:
                    return PixelColorFormat.YUVy416PackedLow;
                case VelnoLin.Tools.Extensions.Media.PixelColorFormat.YUVy416PackedInvertedLow:
                    return PixelColorFormat.YUVy416PackedInvertedLow;
                case VelnoLin.Tools.Extensions.Media.PixelColorFormat.RGBx:
                    return PixelColorFormat.RGBx;
                case VelnoLin.Tools.Extensions.Media.PixelColorFormat.BGRx:
                    return PixelColorFormat.BGRx;
                case VelnoLin.Tools.Extensions.Media.PixelColorFormat.xRGB:
                    return PixelColorFormat.xRGB;
                case VelnoLin.Tools.Extensions.Media.PixelColorFormat.xBGR:
                    return PixelColorFormat.xBGR;
                case VelnoLin.Tools.Extensions.Media.PixelColorFormat.RGBa:
                    return PixelColorFormat.RGBa;
                case VelnoLin.Tools.Extensions.Media.PixelColorFormat.BGRa:
                    return PixelColorFormat.BGRa;
                case VelnoLin.Tools.Extensions.Media.PixelColorFormat.aRGB:
                    return PixelColorFormat.aRGB;
                case VelnoLin.Tools.Extensions.Media.PixelColorFormat.Undefined:
                default:
                    throw new ArgumentOutOfRangeException(nameof(owsPixelColorFormat), owsPixelColorFormat, null);
            }
        }
    }
}
