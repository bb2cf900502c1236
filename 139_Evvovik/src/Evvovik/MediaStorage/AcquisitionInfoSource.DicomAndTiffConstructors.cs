using System.Xml.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using Evvovik.MediaStorage.RawConvert;
using Evvovik.MediaStorage.RawInfo;

namespace Evvovik.MediaStorage
{
    /// <summary>The constructors for DICOM and classic TIFF raw info that callers use.</summary>
    public partial class AcquisitionInfoSource
    {
        /// <summary>S42 data paired with the DICOM header it was stored with; as the AcquisitionRawInfo pairing.</summary>
        public AcquisitionInfoSource(AcquisitionInfoS42 acquisitionInfoS42, AcquisitionInfoPatch patch, IFilterLocator filterLocator, DicomRawInfo dicomRawInfo)
        {
            _rawAcquisitionInfo = acquisitionInfoS42;
            var unpatchedAcquisitionInfo = AcquisitionInfoS42Converter.ConvertToAcquisitionInfo(acquisitionInfoS42);
            _acquisitionInfo = unpatchedAcquisitionInfo;

            _unfilteredImage = TryGetUnfilteredImage(unpatchedAcquisitionInfo, filterLocator, patch);

            unpatchedAcquisitionInfo.Patch(patch?.OrientationMarkersBurnedIn ?? true, TryGetMediaFrameOverride(dicomRawInfo));
        }

        /// <summary>A classic TIFF's raw info; <paramref name="exifXml"/> holds the volume parameters of XG volumes (null for images).</summary>
        public AcquisitionInfoSource(EvvovikTiffRawInfo evvovikTiffRawInfo, XElement exifXml)
        {
            _rawAcquisitionInfo = evvovikTiffRawInfo;
            _acquisitionInfo = EvvovikTiffRawInfoConverter.ConvertToAcquisitionInfo(evvovikTiffRawInfo, exifXml);
        }
    }
}
