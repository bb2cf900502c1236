
namespace VelnoLin.Business.MediaManagement.Contracts.Acquisition
{
    /// <summary>
    /// A raster image header in a form that can be serialized.
    /// </summary>
    public class SerializableRasterImageHeader
    {
        public int PixelWidth { get; set; }

        public int PixelHeight { get; set; }

        public string PixelFormat { get; set; }

        public int Stride { get; set; }

        public double? PhysicalPixelSizeX { get; set; }

        public double? PhysicalPixelSizeY { get; set; }
    }
}
