using VelnoLin.Data.MediaManagement.Contracts;
using Evvovik.Api.Common.V1.Media;

namespace Evvovik.Api.Common.V1.Internal.Media
{
    /// <summary>
    /// The first API version's media descriptor service: the second version's.
    /// </summary>
    internal class MediaDescriptorService : V2.Internal.Media.MediaDescriptorService, IMediaDescriptorService
    {
        public MediaDescriptorService(IMediaBaseDescriptorDataService owsDescriptorService)
            : base(owsDescriptorService)
        {
        }
    }
}
