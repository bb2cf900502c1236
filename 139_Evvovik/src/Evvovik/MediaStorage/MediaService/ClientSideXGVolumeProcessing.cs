using System.IO;
using System.Xml.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.Xml;
using Evvovik.MediaStorage.RawInfo;

namespace Evvovik.MediaStorage.MediaService
{
    /// <summary>
    /// The client's part of loading an XG volume: the acquisition info comes from the volume's
    /// acquisition TIFF (its tags and private blocks) and the reconstruction (FBP) parameters XML,
    /// whose root holds the volume's reference points.
    /// </summary>
    internal static class ClientSideXGVolumeProcessing
    {
        internal static IAcquisitionInfoSource LoadAcquisitionInfo(MemoryStream acquisitionTiffStream, string fbpParamsXml)
        {
            var buffer = acquisitionTiffStream.ToArray();
            var tiffTags = FreeImageReader.GetTiffTags(null, buffer, EncodingHelper.GetCurrentEncoding());
            var supplemental = EvvovikTiffReader.GetTiffSupplemental(buffer, buffer.Length);
            var macros = EvvovikTiffReader.GetTiffMacros(buffer, buffer.Length);
            XElement libParams = fbpParamsXml.TryParse()?.Root;

            return new AcquisitionInfoSource(new EvvovikTiffRawInfo(tiffTags, supplemental, macros), libParams);
        }
    }
}
