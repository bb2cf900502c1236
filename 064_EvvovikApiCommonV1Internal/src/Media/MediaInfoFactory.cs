using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;

namespace Evvovik.Api.Common.V1.Internal.Media
{
    /// <summary>
    /// Turns the application's media into the media information handed to add-ons of the first API version: the
    /// second version's media container factory.
    /// </summary>
    internal class MediaInfoFactory : V2.Internal.Media.MediaContainerFactory
    {
        public MediaInfoFactory(IMediaBaseModelToSummaryHelper mediaBaseModelToSummaryHelper, IMediaManager mediaManager)
            : base(mediaBaseModelToSummaryHelper, mediaManager)
        {
        }
    }
}
