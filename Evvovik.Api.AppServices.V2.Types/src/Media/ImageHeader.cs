namespace Evvovik.Api.AppServices.V2.Types.Media
{
    /// <summary>
    /// Size and pixel layout of a raster image's pixel data.
    /// </summary>
    public class ImageHeader
    {
        public int PixelWidth { get; set; }

        public int PixelHeight { get; set; }

        public PixelFormat PixelFormat { get; set; }
    }
}
