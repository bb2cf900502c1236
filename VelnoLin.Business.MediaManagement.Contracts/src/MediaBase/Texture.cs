using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>Where the first pixel row of a texture lies.</summary>
    public enum TextureOrientation
    {
        /// <summary>The first row is the top row (rows run top down).</summary>
        TopLeft = 0,

        /// <summary>The first row is the bottom row (rows run bottom up).</summary>
        LeftBottom = 1,

        LeftTop = TopLeft,

        TopDown = TopLeft,
    }

    /// <summary>
    /// The pixels of a texture and how they are laid out (rows without padding).
    /// </summary>
    public class Texture
    {
        public byte[] Pixel { get; set; }

        public int BitsPerPixel { get; set; }

        public PixelColorFormat ColorFormat { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public TextureOrientation Orientation { get; set; }
    }
}
