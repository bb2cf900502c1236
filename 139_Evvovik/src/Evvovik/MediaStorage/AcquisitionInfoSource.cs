/*
 * Wraps one of three raw acquisition records (the S42 form, AcquisitionRawInfo or DicomRawInfo)
 * together with the IAcquisitionInfo converted from it, and keeps the raw object available to
 * callers. The constructor that takes a patch also pulls an unfiltered raster image out of the
 * patch when every view filter can be located. It then patches the converted info, passing a media
 * frame override only when no such image was recovered.
 */
using VelnoLin.Business.MediaManagement.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using System;
using System.IO;
using System.Linq;
using System.Windows.Media;
using Evvovik.MediaStorage.RawConvert;
using Evvovik.MediaStorage.RawInfo;
using Acquisition = VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.Filters;

namespace Evvovik.MediaStorage
{
    public partial class AcquisitionInfoSource : IAcquisitionInfoSource
    {
        /// <summary>
        /// Holds whichever raw record the constructor received; it is typed as object because the
        /// constructors accept unrelated types.
        /// </summary>
        private readonly object _rawAcquisitionInfo;
        private readonly AcquisitionInfo _acquisitionInfo;
        /// <summary>
        /// Set only by the patch constructor, and null for the other constructors or whenever
        /// TryGetUnfilteredImage rejects the patch.
        /// </summary>
        private readonly OwsRasterImage _unfilteredImage;

        public AcquisitionInfoSource(AcquisitionInfoS42 acquisitionInfoS42)
        {
            _rawAcquisitionInfo = acquisitionInfoS42;
            _acquisitionInfo = AcquisitionInfoS42Converter.ConvertToAcquisitionInfo(acquisitionInfoS42);
        }

        private MediaFrameConfiguration TryGetMediaFrameOverride(DicomRawInfo dicomRawInfo)
        {
            // With an unfiltered image present no override is given; otherwise the DICOM windowing
            // settings are used, or a default configuration if none are found, so this branch
            // never yields null.
            if (_unfilteredImage != null) return null;

            return DicomWindowingHelpers.TryGetMediaFrameConfiguration(dicomRawInfo) ?? new MediaFrameConfiguration();
        }

        public AcquisitionInfoSource(AcquisitionInfoS42 acquisitionInfoS42, AcquisitionInfoPatch patch, IFilterLocator filterLocator, AcquisitionRawInfo acquisitionRawInfo)
        {
            _rawAcquisitionInfo = acquisitionInfoS42;
            var unpatchedAcquisitionInfo =
                AcquisitionInfoS42Converter.ConvertToAcquisitionInfo(acquisitionInfoS42);
            // _acquisitionInfo refers to the same object that Patch is called on below.
            _acquisitionInfo = unpatchedAcquisitionInfo;

            // Must run before TryGetMediaFrameOverride, which reads _unfilteredImage to decide
            // whether to return an override.
            _unfilteredImage = TryGetUnfilteredImage(unpatchedAcquisitionInfo, filterLocator, patch);

            // A missing patch or a null OrientationMarkersBurnedIn is treated as markers burned in
            // (true).
            unpatchedAcquisitionInfo.Patch(patch?.OrientationMarkersBurnedIn ?? true, TryGetMediaFrameOverride(acquisitionRawInfo));
        }

        private MediaFrameConfiguration TryGetMediaFrameOverride(AcquisitionRawInfo acquisitionRawInfo)
        {
            // Returns null when the patch supplied an unfiltered image; otherwise it converts the
            // raw info again and keeps only its MediaFrameConfiguration.
            if (_unfilteredImage != null) return null;

            return AcquisitionRawInfoConverter.ConvertToAcquisitionInfo(acquisitionRawInfo)
                .MediaFrameConfiguration;
        }

        public AcquisitionInfoSource(AcquisitionRawInfo acquisitionRawInfo)
        {
            _rawAcquisitionInfo = acquisitionRawInfo;
            _acquisitionInfo = AcquisitionRawInfoConverter.ConvertToAcquisitionInfo(acquisitionRawInfo);
        }

        public AcquisitionInfoSource(DicomRawInfo dicomRawInfo)
        {
            _rawAcquisitionInfo = dicomRawInfo;
            _acquisitionInfo = DicomRawInfoConverter.ConvertToAcquisitionInfo(dicomRawInfo);
        }

        public OwsRasterImage UnfilteredImage => _unfilteredImage;
        public object RawAcquisitionInfo => _rawAcquisitionInfo;
        public IAcquisitionInfo AcquisitionInfo => _acquisitionInfo;
        
        /// <summary>
        /// PixelFormat is stored as its string name and parsed back here.
        /// </summary>
        private static RasterImageHeader Convert(SerializableRasterImageHeader header)
        {
            // ConvertFromString returns object, hence the cast to PixelFormat when the header is
            // built.
            object pixelFormat = new PixelFormatConverter().ConvertFromString(header.PixelFormat);
            
            return new RasterImageHeader(header.PixelWidth,
                                                         header.PixelHeight,
                                                         (PixelFormat)pixelFormat, 
                                                         header.PhysicalPixelSizeX,
                                                         header.PhysicalPixelSizeY,
                                                         header.Stride);
        }

        private static OwsRasterImage TryGetUnfilteredImage(IAcquisitionInfo acquisitionInfo, IFilterLocator filterLocator,
            AcquisitionInfoPatch patch)
        {
            // Patch pixels are used only if the converted info names at least one view filter and
            // filterLocator has every one of them; any failed check returns null.
            var filterHandles = acquisitionInfo.MediaFrameConfiguration.ViewFilterParameter
                .ToList();

            if (!filterHandles.Any()) return null;
            if (!filterHandles.All(filterLocator.HasFilter)) return null;
            if (patch?.Pixels == null) return null;
            if (patch.Header == null) return null;

            // At runtime Pixels must be a MemoryStream or this cast throws InvalidCastException;
            // ToArray then copies the whole buffer regardless of the stream's Position.
            var unpackedStream = (MemoryStream) (Stream) patch.Pixels;

            return new OwsRasterImage(
                Convert(patch.Header),
                unpackedStream.ToArray());
        }
    }
}
