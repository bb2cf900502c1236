/*
 * Extension that casts a model's acquisition info source and returns its raw acquisition info, or
 * null when the source is null.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace Evvovik.MediaStorage.RawConvert
{
    public static class MediaBaseModelExtensions
    {
        public static object GetAcquisitionRawInfo(this IMediaBaseModel mediaBaseModel)
        {
            return ((AcquisitionInfoSource)mediaBaseModel.AcquisitionInfoSource)?.RawAcquisitionInfo;
        }
    }
}
