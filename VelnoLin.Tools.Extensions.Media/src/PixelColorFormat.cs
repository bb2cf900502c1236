namespace VelnoLin.Tools.Extensions.Media
{
    /// <summary>
    /// The pixel layout of image data. Values are grouped by hundreds (100s gray, 200s indexed,
    /// 300s color, 400s YUV) and fixed, because they are stored and exchanged as numbers.
    /// </summary>
    public enum PixelColorFormat
    {
        Undefined = 0,

        BlackWhite = 100,
        Gray2 = 101,
        Gray4 = 102,
        Gray8 = 103,
        Gray16 = 104,
        Grayscale10 = 110,
        Grayscale12 = 111,
        Grayscale14 = 112,
        Grayscale16 = 113,
        GrayscaleUint16 = 114,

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
        RGBx = 310,
        BGRx = 311,
        xRGB = 312,
        xBGR = 313,
        RGBa = 314,
        BGRa = 315,
        aRGB = 316,

        YUVy416Packed = 400,
        YUVy416PackedInverted = 401,
        YUVy416PackedLow = 402,
        YUVy416PackedInvertedLow = 403,
    }
}
