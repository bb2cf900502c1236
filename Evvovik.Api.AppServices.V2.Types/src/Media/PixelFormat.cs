namespace Evvovik.Api.AppServices.V2.Types.Media
{
    /// <summary>
    /// The layout of the pixels of a raster image sent to the app services.
    /// </summary>
    public enum PixelFormat
    {
        /// <summary>8 bit gray.</summary>
        Gray8,

        /// <summary>16 bit gray (X-ray images).</summary>
        Gray16,

        /// <summary>24 bit color, blue-green-red.</summary>
        Bgr24,

        /// <summary>24 bit color, red-green-blue.</summary>
        Rgb24,

        /// <summary>32 bit color with alpha, blue-green-red-alpha.</summary>
        Bgra32
    }
}
