/*
 * Describes a raster image's size and memory layout. The values -1 and an empty format mark fields
 * that are not yet set.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts
{
    public class RasterImageHeaderImExport
    {
        public int PixelWidth { get; set; } = -1;
        public int PixelHeight { get; set; } = -1;
        public string PixelFormat { get; set; } = string.Empty;
        public int Stride { get; set; } = -1;
        /// <summary>
        /// Physical pixel sizes stay null when they are unknown.
        /// </summary>
        public double? PhysicalPixelSizeX { get; set; } = null;
        public double? PhysicalPixelSizeY { get; set; } = null;
    }
}
