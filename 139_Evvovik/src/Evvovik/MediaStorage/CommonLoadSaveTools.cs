/*
 * Static helpers that build a space-separated parameter string from acquisition metadata, read
 * zero-terminated text fields from supplemental TIFF data, and load a TIFF held in a memory stream
 * into TiffData. GetFixedBitmap decodes the stream with FreeImage while listening to its messages,
 * then reads the TIFF tags. Plain TIFFs get a descriptor chosen by pixel format. Evvovik TIFFs, or
 * any TIFF when forced, also yield supplemental data, macros, a take type and a descriptor. A
 * reported decode error is tolerated only when the Software tag indicates JPEG compression, which
 * selects the JPEG-fix loader. The remaining helpers map DICOM modality, region and manufacturer
 * values.
 */
using FreeImageAPI;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.MediaFileIO.Tiff;
using Evvovik.MediaStorage.RawInfo;
using Evvovik.MediaStorage.Tools;
using Evvovik.MediaStorage.Save;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Media;

namespace Evvovik.MediaStorage
{
	public static class CommonLoadSaveTools
	{
		/// <summary>
		/// Each non-null field adds a "key,value " chunk in fixed order, null fields add nothing,
		/// and TrimEnd drops the final space. Voltage uses de-DE formatting, so 60.5 is written
		/// "kV,60,5". ForheadBrace is multiplied by 1000 first, and every other value uses the
		/// current culture.
		/// </summary>
		public static string BuildXRayParams(this AcquisitionInfoS42 acquisitionInfo)
		{
			return string.Concat(string.Empty,
				FormatIfNotNull("TXRay,{0} ", acquisitionInfo.ExposureTime),
				FormatIfNotNull("mA,{0} ", acquisitionInfo.XRayTubeCurrent),
			  	FormatIfNotNull("kV,{0} ", acquisitionInfo.XRayTubeVoltage, x => x.ToString(CultureInfo.CreateSpecificCulture("de-DE"))),
				FormatIfNotNull("SH,{0} ", acquisitionInfo.TripodPosition),
				FormatIfNotNull("SW,{0} ", acquisitionInfo.TempleWidth),
				FormatIfNotNull("SS,{0} ", acquisitionInfo.ForheadBrace, x => x * 1000),
				FormatIfNotNull("Vm,{0} ", acquisitionInfo.SoftwareVersion),
				FormatIfNotNull("S,{0} ", acquisitionInfo.SequenceID),
				FormatIfNotNull("C,{0} ", acquisitionInfo.CameraSerial),
				FormatIfNotNull("X,{0} ", acquisitionInfo.DeviceSerial),
				FormatIfNotNull("J,{0} ", acquisitionInfo.JawForm),
				FormatIfNotNull("M,{0} ",acquisitionInfo.OrientationMarker, GetLRMarker)
				).TrimEnd();
		}

		public static string ReadXRayParams(this SupplementalData supplementalData)
		{
			var macros = supplementalData.SzXRayParam;
			if (macros == null) return string.Empty;
			// Text stops at the first zero byte, or covers the whole array if there is none, so
			// {0x41,0x42,0,0x43} reads as "AB".
			int length = Array.IndexOf(macros, (byte)0);
			if (length < 0) length = macros.Length;
			return EncodingHelper.GetCurrentEncoding().GetString(macros, 0, length);
		}

		public static string GetAutoCorr(this SupplementalData supplementalData)
		{
			var macros = supplementalData.SzAutoCorr;
			if (macros == null) return string.Empty;
			int length = Array.IndexOf(macros, (byte)0);
			if (length < 0) length = macros.Length;
			// This field is decoded as IBM850, not with the encoding from EncodingHelper.
			return Encoding.GetEncoding("ibm850").GetString(macros, 0, length);
		}

		public static bool IsVolumeCategory(string logicalName)
		{
			// The prefix test ignores case, and a null name throws here.
			var upper = logicalName.ToUpper();
			return upper.StartsWith("XRAY3D.VOLUME") ||
				   upper.StartsWith("XRAY3D.MAINVOLUME");
		}

        private static bool IsError(string message)
        {
            // Every FreeImage message counts as an error except this one warning, compared
            // ignoring case.
            return !message.Equals("Warning: non-standard JFXX segment", StringComparison.InvariantCultureIgnoreCase);
        }

		public static TiffData GetFixedBitmap(this MemoryStream memoryStream, bool forceEvvovikTiff)
		{
			var error = false;
			var isOjpeg = false;

			void OutputMessageFunction(FREE_IMAGE_FORMAT fif, string message)
			{
				// Each message overwrites the captured flag, so only the last message received
				// decides.
				error = IsError(message);
			}

			FreeImageEngine.Message += OutputMessageFunction;
			using (var bitmap = new FreeImageBitmap(memoryStream))
			{
				// Unsubscribing straight after construction limits the flag to messages from
				// decoding this stream.
				FreeImageEngine.Message -= OutputMessageFunction;

				// GetBuffer can be longer than the data, so the real length i is passed to the
				// Evvovik readers.
				var memBuf = memoryStream.GetBuffer();
				var i = (int)memoryStream.Length;
				var tiffTags = FreeImageReader.GetTiffTags(bitmap, memBuf, EncodingHelper.GetCurrentEncoding());

				// An error is accepted only when IsOjpeg holds; any other decode error aborts the
				// load.
				if (error)
				{
					isOjpeg = IsOjpeg(tiffTags);
					if (!isOjpeg)
					{
						throw new Exception("Invalid data");
					}
				}

				// Here no supplemental data is read, and no take type is passed when choosing the
				// descriptor.
				if (!forceEvvovikTiff && !FreeImageReader.IsEvvovikTiff(tiffTags))
				{
					var descriptor = GetDescriptor(bitmap, null, string.Empty);
					return new TiffData(FreeImageReader.LoadRasterImageDataAndHeader(bitmap), tiffTags, descriptor);
				}

				var supplemental_tiff = EvvovikTiffReader.GetTiffSupplemental(memBuf, i);
				var macros = EvvovikTiffReader.GetTiffMacros(memBuf, i);
				var measurementInfo = new AcquisitionInfoSource(new EvvovikTiffRawInfo(tiffTags, supplemental_tiff, macros), null);
				var classicTackeType = supplemental_tiff.SzTakeType.GetCleanStringFromRawBytes();
				var descriptors = GetDescriptor(bitmap, classicTackeType, supplemental_tiff.ReadXRayParams());
				// Rewinds the stream, because the JPEG-fix loader reads it again from the start.
				memoryStream.Position = 0;

				IOwsRasterImage image;
				if (isOjpeg)
				{
					image = FreeImageReader.LoadRasterImageDataAndHeaderWithJpgFix(bitmap, tiffTags, memoryStream);
				}
				else
				{
					image = FreeImageReader.LoadRasterImageDataAndHeader(bitmap);
				}

				return new TiffData(image, tiffTags, descriptors, measurementInfo, classicTackeType);
			}
		}

        /// <summary>
        /// The four overloads split nullable structs from references, each with and without a
        /// formatter. A null value yields an empty string, so its chunk is omitted.
        /// </summary>
        private static string FormatIfNotNull<T>(string pattern, T? container, Func<T,object> formatter) where T:struct
		{
			return container == null ? string.Empty : string.Format(pattern, formatter(container.Value));	
		}


		private static string FormatIfNotNull<T>(string pattern, T? container) where T : struct
		{
			return container == null ? string.Empty : string.Format(pattern, container.Value);
		}


		private static string FormatIfNotNull<T>(string pattern, T reference, Func<T, object> formatter) where T : class
		{
			return reference == null ? string.Empty : string.Format(pattern, formatter(reference));
		}


		private static string FormatIfNotNull<T>(string pattern, T reference) where T : class
		{
			return reference == null ? string.Empty : string.Format(pattern, reference);
		}

		private static string GetLRMarker(OrientationMarkerS41 orientationMarkerS41)
		{
			// Gives "0:" plus LogicalPosition as an integer, "=", then LRMark, so position 2
			// starts "0:2=".
			return string.Format("{0}:{1}={2}",0, (int)orientationMarkerS41.LogicalPosition,orientationMarkerS41.LRMark);
		}

		private static string GetDescriptor(FreeImageBitmap bitmap, string classicTakeType, string xRayParams)
		{
			string descriptor;
			if ((descriptor = VelnoLin.Business.MediaManagement.Contracts.MediaBase.DDMediaTypeConverter.TryGetLogicalNameForClassicTakeType(classicTakeType, xRayParams)) == null)
			{
				// With no logical name for the take type, a grayscale pixel format gives XRay2D
				// and anything else a colour photo.
				return FreeImageReader.IsGrayScale(FreeImageReader.GetMappedPixelFormat(bitmap)) ?  "XRay2D"  : "Image2D.ColorPhoto";
			}
			if (IsVolumeCategory(descriptor))
				return "XRay3D.Projection";
			return descriptor;
		}

		private static bool IsOjpeg(List<FreeImageTiffTag> tiffTags)
		{
			return new XGSoftwareString(tiffTags.Find(t => t.TagKey == "Software")?.TagValue).GetIsJpegCompressed();
		}

		/// <summary>
		/// Returns null unless the tag text parses with invariant culture as an integer in
		/// 0..65535.
		/// </summary>
		public static ushort? ToShort(this FreeImageTiffTag tag)
	    {
		    if (!ushort.TryParse(tag.TagValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out var val ))
		    {
				return null;
            }
		    else
		    {
				return val;
		    }
		}

		public static string TryGetClassicTypeFromModality(DicomReader dicomReader)
		{
			string retVal = null;
			string modalityMapped = dicomReader.DicomMediaInfo.Modality;
			// Only IO and PX map to XI and XP, and every other modality returns null.
			if (modalityMapped == "IO") retVal = "XI";
			if (modalityMapped == "PX") retVal = "XP";

			if (string.IsNullOrWhiteSpace(retVal))
			{
				return null;
			}
			else return retVal;

		}

		public static string TryGetClassicRegionFromAnatomicStructureSequence(DicomReader dicomReader)
		{
			string retVal = null;
			string modalityMapped = dicomReader.DicomMediaInfo.Modality;

			if (modalityMapped == "IO")
			{
				var regions = AnatomicRegionConverter.GetClassicRegionsFromDicom(dicomReader);
				// Null regions give null, and an empty sequence makes First throw.
				return regions?.First();
			}

			return retVal;
		}

		public static bool HasEvvovikManufacturer(this DicomReader dicomReader)
		{
			var manufacturer = dicomReader.DicomMediaInfo.Manufacturer;
			// A null manufacturer gives false, and the prefix test ignores case.
			return manufacturer?.ToUpper().StartsWith("EVVOVIK") == true;
		}

		internal static string GetCleanStringFromRawBytes(this byte[] rawBytes)
		{
		    if (rawBytes == null)
		    {
				return string.Empty;
		    }

			var retVal = EncodingHelper.GetCurrentEncoding().GetString(rawBytes);
			// The whole array is decoded before cutting at the first '\0', unlike ReadXRayParams,
			// which cuts the bytes first.
			return retVal.IndexOf('\0') != -1 ? retVal.Substring(0, retVal.IndexOf('\0')) : retVal;
		}
	}
}
