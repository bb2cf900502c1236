using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.MediaFileIO.DicomTagGroups;
using System;
using System.Windows.Media;

#nullable enable
namespace Evvovik.MediaStorage;

/// <summary>
/// Provides extension methods for <see cref="T:VelnoLin.Tools.MediaFileIO.DicomReader" />.
/// </summary>
public static class DicomReaderExtensions
{
  /// <summary>
  /// Gets an <see cref="T:VelnoLin.Tools.Extensions.Media.OwsRasterImage" /> from a <see cref="T:VelnoLin.Tools.MediaFileIO.DicomReader" />.
  /// </summary>
  /// <param name="dicomReader">The dicom reader.</param>
  /// <param name="loadRaw">
  /// If <see langword="true" />, the rendered pixel data of the <see cref="T:VelnoLin.Tools.MediaFileIO.DicomReader" /> is loaded instead of the
  /// "raw" pixel data. This value should only be used with DICOM images that are used for display purposes or have not
  /// been preprocessed/mathematically altered using GDCM or DCMTK.
  /// </param>
  /// <param name="applyWindowing">
  /// If <see langword="true" />, the DICOM's <see cref="T:VelnoLin.Tools.MediaFileIO.DicomTagGroups.DicomImagingGroup" />
  /// values for RescaleSlope and RescaleIntercept will be applied to the DICOM before obtaining the rasterized pixel data.
  /// </param>
  /// <returns>A <see cref="T:VelnoLin.Tools.Extensions.Media.OwsRasterImage" />.</returns>
  public static OwsRasterImage? GetRasterImageDataAndHeader(this DicomReader dicomReader, bool loadRaw, bool applyWindowing)
  {
    // Columns, Rows and BitsAllocated must all be present; any missing one yields null rather than
    // an exception, which is why BitsAllocated.Value below cannot fail.
    if (!dicomReader.DicomImaging.Columns.HasValue)
      return null;
    if (!dicomReader.DicomImaging.Rows.HasValue)
      return null;
    if (!dicomReader.DicomImaging.BitsAllocated.HasValue)
      return null;
    ushort columns = dicomReader.DicomImaging.Columns.Value;
    ushort rows = dicomReader.DicomImaging.Rows.Value;
    double? pixelSpacingX = new double?();
    double? pixelSpacingY = new double?();
    // Either path may hand back the reader's buffer, and the RGB branch swaps bytes in place in
    // whatever array is returned here.
    byte[] pixelData = loadRaw ? dicomReader.PixelDataForDisplay(applyWindowing) : dicomReader.ByteImage();
    PixelFormat pixelFormat;
    if (dicomReader.DicomImaging.PhotometricInterpretation == DicomImagingGroup.Photometric_Interpretation.RGB.ToString())
    {
      ushort? samplesPerPixel = dicomReader.DicomImaging.SamplesPerPixel;
      // A missing SamplesPerPixel is taken as 3, one byte per channel.
      int bytesPerPixel = !samplesPerPixel.HasValue ? 3 : samplesPerPixel.Value;
      // Clamped to the buffer length so short pixel data is never indexed past its end. Example:
      // 512 x 512 x 3 = 786432 bytes, unless the buffer holds fewer.
      long pixelBytes = Math.Min((long) columns * rows * bytesPerPixel, pixelData.Length);
      // Swaps the first and last byte of each pixel, so RGB becomes BGR for Bgr24; with 4 samples
      // only bytes 0 and 3 trade places. The bound stops before a partial trailing pixel, and the
      // bytesPerPixel > 0 test keeps a zero sample count from looping forever.
      for (int index = 0; bytesPerPixel > 0 && index + bytesPerPixel <= pixelBytes; index += bytesPerPixel)
      {
        byte firstByte = pixelData[index];
        pixelData[index] = pixelData[index + (bytesPerPixel - 1)];
        pixelData[index + (bytesPerPixel - 1)] = firstByte;
      }
      pixelFormat = PixelFormats.Bgr24;
    }
    else
    {
      ushort? bitsAllocated = dicomReader.DicomImaging.BitsAllocated;
      // Any BitsAllocated other than 16 maps to Gray8.
      pixelFormat = bitsAllocated.Value == 16 ? PixelFormats.Gray16 : PixelFormats.Gray8;
    }
    // ImagerPixelSpacing wins over PixelSpacing when both exist. Both are stored row spacing
    // first, so index 0 is Y and index 1 is X.
    if (dicomReader.DicomImaging.ImagerPixelSpacing != null)
    {
      pixelSpacingY = new double?(dicomReader.DicomImaging.ImagerPixelSpacing[0]);
      pixelSpacingX = new double?(dicomReader.DicomImaging.ImagerPixelSpacing[1]);
    }
    else if (dicomReader.DicomImaging.PixelSpacing != null)
    {
      pixelSpacingY = new double?(dicomReader.DicomImaging.PixelSpacing[0]);
      pixelSpacingX = new double?(dicomReader.DicomImaging.PixelSpacing[1]);
    }
    return new OwsRasterImage(new RasterImageHeader(columns, rows, pixelFormat, pixelSpacingX, pixelSpacingY), pixelData);
  }

  /// <summary>
  /// Extracts a <see cref="T:VelnoLin.Tools.Extensions.Media.Contracts.VolumeHeader" /> from a Slice dicom.
  /// </summary>
  /// <param name="sliceReader">The slice dicom.</param>
  /// <param name="numberOfElements">The number of elements within the dicom folder.</param>
  /// <returns>A <see cref="T:VelnoLin.Tools.Extensions.Media.Contracts.VolumeHeader" /> containing the volume header.</returns>
  /// <exception cref="T:VelnoLin.Tools.Exceptions.OwsReadException">This exception is thrown if the volume header could not be built.</exception>
  public static VolumeHeader BuildVolumeHeaderFromSlice(
    this DicomReader sliceReader,
    int numberOfElements)
  {
    VolumeHeader volumeHeader;
    try
    {
      // Any failure, including a missing frame count or an absent header value in MapToHeader,
      // surfaces as a single OwsReadException with no inner exception.
      volumeHeader = MapToHeader(sliceReader, GetVoxelCountZ(numberOfElements, sliceReader.DicomImaging));
    }
    catch
    {
      throw new OwsReadException("Could not build volume header from slice DICOM");
    }
    return volumeHeader;
  }

  /// <summary>
  /// Tries to build a <see cref="T:VelnoLin.Tools.Extensions.Media.Contracts.VolumeHeader" /> from a multiframe DICOM.
  /// </summary>
  /// <param name="dicomReader">The multiframe DICOM reader.</param>
  /// <returns>A <see cref="T:VelnoLin.Tools.Extensions.Media.Contracts.VolumeHeader" /> if the volume header could be built; otherwise, <see langword="null" />.</returns>
  public static VolumeHeader? TryBuildVolumeHeaderFromMultiframe(
    this DicomReader dicomReader)
  {
    try
    {
      int? numberOfFrames = dicomReader.DicomImaging.NumberOfFrames;
      // A missing NumberOfFrames throws inside the try and ends in a null result, as do failures
      // in MapToHeader.
      return new VolumeHeader?(MapToHeader(dicomReader, numberOfFrames.Value));
    }
    catch
    {
    }
    return new VolumeHeader?();
  }

  private static int GetVoxelCountZ(int numberOfElements, DicomImagingGroup imaging)
  {
    // More than one element means one slice per element; with one or fewer, the slice is treated
    // as multi-frame and its frame count gives the depth.
    if (numberOfElements > 1)
      return numberOfElements;
    int? numberOfFrames = imaging.NumberOfFrames;
    if (!numberOfFrames.HasValue)
      throw new OwsReadException("InputEntityNoReadableDataStream");
    numberOfFrames = imaging.NumberOfFrames;
    return numberOfFrames.Value;
  }

  private static VolumeHeader MapToHeader(DicomReader dicomReader, int voxelCountZ)
  {
    double[] voxelSize = dicomReader.GetVoxelSize();
    DicomImagingGroup dicomImagingGroup = dicomReader.DicomImaging;
    // Columns, Rows, BitsAllocated and BitsStored must all be set; a missing one throws, and the
    // callers turn that into a read error or null.
    ushort columns = dicomImagingGroup.Columns.Value;
    ushort rows = dicomImagingGroup.Rows.Value;
    double pixelSizeX = voxelSize[0];
    double pixelSizeY = voxelSize[1];
    double pixelSizeZ = voxelSize[2];
    ushort bitsAllocated = dicomImagingGroup.BitsAllocated.Value;
    ushort bitsStored = dicomImagingGroup.BitsStored.Value;
    return new VolumeHeader(columns, rows, voxelCountZ, pixelSizeX, pixelSizeY, pixelSizeZ, bitsAllocated, bitsStored);
  }
}
