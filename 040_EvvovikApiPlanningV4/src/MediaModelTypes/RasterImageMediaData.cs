/*
 * Carries a raster image's pixel buffer and its layout (size, format, stride, optional physical
 * pixel size). On request it turns the stored acquisition contract into the public
 * RasterImageAcquisitionInfo. All values are stored as given, and the constructor does not check
 * them against each other.
 */
using System.Windows;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;

namespace Evvovik.Api.Planning.V4.MediaModelTypes
{
    public class RasterImageMediaData
    {
        private readonly IAcquisitionInfo _acquisitionInfo;

        internal RasterImageMediaData(byte[] pixelData, int pixelWidth, int pixelHeight, Size pixelSize,
            PixelFormat format, int stride, double? physicalPixelSizeX, double? physicalPixelSizeY, IAcquisitionInfo acquisitionInfo)
        {
            _acquisitionInfo = acquisitionInfo;
            PixelData = pixelData;
            PixelWidth = pixelWidth;
            PixelHeight = pixelHeight;
            PixelSize = pixelSize;
            Format = format;
            Stride = stride;
            PhysicalPixelSizeX = physicalPixelSizeX;
            PhysicalPixelSizeY = physicalPixelSizeY;
        }

        public byte[] PixelData { get; }
        public int PixelWidth { get; }
        public int PixelHeight { get; }
        public Size PixelSize { get; }
        public PixelFormat Format { get; }
        public int Stride { get; }
        public double? PhysicalPixelSizeX { get; }
        public double? PhysicalPixelSizeY { get; }

        public RasterImageAcquisitionInfo GetAcquisitionInfo()
        {
            // A missing contract or a missing General section both yield an info object whose
            // three properties are null, not null itself.
            if (_acquisitionInfo == null)
                return new RasterImageAcquisitionInfo();

            if (_acquisitionInfo.General == null)
                return new RasterImageAcquisitionInfo();

            // Hardware becomes DeviceTypeId and the image-processing software version becomes
            // DeviceSoftwareVersion; each call builds a new object.
            return new RasterImageAcquisitionInfo(
                _acquisitionInfo.General.Hardware, 
                _acquisitionInfo.General.ImageProcessingSoftwareVersion,
                _acquisitionInfo.General.AcquisitionDateTime);
        }
    }
}
