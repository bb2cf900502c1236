namespace Evvovik.Api.Common.V2.ViewFilter
{
    /// <summary>
    ///  Defines the dimensions and format of an image.
    /// </summary>
    public class ImageHeader
    {
        /// <summary>
        /// Nothing ties Stride to Width and Format; a caller must pass a stride of at least one row
        /// of pixels, e.g. 1024 pixels at 2 bytes gives 2048 or more.
        /// </summary>
        public ImageHeader(int stride, int width, int height, PixelColorFormat format, int maxGrayValue)
        {
            Stride = stride;
            Width = width;
            Height = height;
            Format = format;
            MaxGrayValue = maxGrayValue;
        }

        /// <summary>
        /// The stride of an image is the number of bytes used to draw one row.
        /// </summary>
        public int Stride { get; private set; }

        /// <summary>
        /// The width of an image.
        /// </summary>
        public int Width { get; private set; }

        /// <summary>
        /// The height of an image.
        /// </summary>
        public int Height { get; private set; }

        /// <summary>
        /// The PixelColorFormat of an image.
        /// </summary>
        public PixelColorFormat Format { get; private set; }

        /// <summary>
        /// The MaxGrayValue of an image, e.g. 4095 (12 bit).
        /// </summary>
        public int MaxGrayValue { get; private set; }
    }
}
