using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.MediaFileIO.Tiff;

namespace Evvovik.MediaStorage.Save
{
	/// <summary>
	///     Transports data necessary for saving a tiff file
	/// </summary>
	public class TiffData
	{
		private readonly List<FreeImageTiffTag> _tags;

		private readonly IOwsRasterImage _image;
		private readonly IAcquisitionInfoSource _rawInfo;
		private readonly string _descriptor;
		private readonly string _classicTakeType;

		/// <summary>
		/// The raw info and take type may be null, and the shorter constructor always passes null
		/// for both.
		/// </summary>
		public TiffData(
			IOwsRasterImage image,
			List<FreeImageTiffTag> tags,
			string descriptor,
			AcquisitionInfoSource rawInfo,
			string classicTakeType
		)
		{
			_image = image;
			_tags = tags;
			// The parameter is the concrete AcquisitionInfoSource type, but it is stored and
			// exposed as the interface.
			_rawInfo = rawInfo;
			_descriptor = descriptor;
			_classicTakeType = classicTakeType;
		}

		public TiffData(IOwsRasterImage image, List<FreeImageTiffTag> tags, string descriptor) : this(
			image,
			tags,
			descriptor,
			null,
			null)
		{
		}

		/// <summary>
		///     Associated tiff tags
		/// </summary>
		public List<FreeImageTiffTag> Tags => _tags;

		/// <summary>
		///     Image
		/// </summary>
		public IOwsRasterImage Image => _image;

		/// <summary>
		///     Additional information of a camera.
		/// </summary>
		public IAcquisitionInfoSource RawInfo => _rawInfo;

		/// <summary>
		///     Descriptor (Source or Target) of the origin of the image.
		/// </summary>
		public string Descriptor => _descriptor;

		/// <summary>
		///     Image type e.g. front
		/// </summary>
		public string ClassicTakeType => _classicTakeType;
	}
}
