/*
 * Raster image media that holds a lock through MediaDataBase and carries the raw pixel bytes with
 * their layout: pixel width and height, pixel size, pixel format and stride. It also holds
 * optional physical pixel sizes and acquisition info. Everything is set once by the internal
 * constructor, and GetAcquisitionInfo turns the stored IAcquisitionInfo into a fresh
 * RasterImageAcquisitionInfo on each call.
 */
using VelnoLin.Services.ReadWriteLockService.Contracts;
using System;
using System.Windows;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions;

namespace Evvovik.Api.Planning.V5.MediaModelTypes
{
	/// <summary>
	/// Represents a V5 raster image media data transfer object
	/// </summary>
	public class RasterImageMediaData : MediaDataBase
	{
		private readonly IAcquisitionInfo _acquisitionInfo;
		private readonly byte[] _pixelData;
		private readonly int _pixelWidth;
		private readonly int _pixelHeight;
		private readonly Size _pixelSize;
		private readonly PixelFormat _format;
		private readonly int _stride;
		private readonly double? _physicalPixelSizeX;
		private readonly double? _physicalPixelSizeY;

		internal RasterImageMediaData(byte[] pixelData, int pixelWidth, int pixelHeight, Size pixelSize, PixelFormat format, int stride, double? physicalPixelSizeX, double? physicalPixelSizeY, IAcquisitionInfo acquisitionInfo, LockLevel lockLevel, Guid rasterImageGuid, Action unlock, ILogger logger) : base(lockLevel, rasterImageGuid, unlock, logger)
		{
			_acquisitionInfo = acquisitionInfo;
			_pixelData = pixelData;

			_pixelWidth = pixelWidth;
			_pixelHeight = pixelHeight;
			_pixelSize = pixelSize;

			_format = format;
			_stride = stride;

			_physicalPixelSizeX = physicalPixelSizeX;
			_physicalPixelSizeY = physicalPixelSizeY;
		}
		
		public byte[] PixelData => _pixelData;

		public int PixelWidth => _pixelWidth;

		public int PixelHeight => _pixelHeight;

		public Size PixelSize => _pixelSize;

		public PixelFormat Format => _format;

		/// <summary>
		/// Stride is stored as given; in WPF bitmap terms it is the byte length of one row, for
		/// example at least 400 for a Bgra32 image 100 pixels wide.
		/// </summary>
		public int Stride => _stride;

		/// <summary>
		/// Null when no physical pixel size was supplied for that axis.
		/// </summary>
		public double? PhysicalPixelSizeX => _physicalPixelSizeX;

		public double? PhysicalPixelSizeY => _physicalPixelSizeY;

		public RasterImageAcquisitionInfo GetAcquisitionInfo()
		{
			// Missing acquisition info, or a missing General part, yields a default-constructed
			// result instead of null.
			if(_acquisitionInfo?.General == null) return new RasterImageAcquisitionInfo();

			// Only hardware, image processing software version and acquisition time are carried
			// over from General.
			return new RasterImageAcquisitionInfo(_acquisitionInfo.General.Hardware, _acquisitionInfo.General.ImageProcessingSoftwareVersion, _acquisitionInfo.General.AcquisitionDateTime);
		}
	}
}
