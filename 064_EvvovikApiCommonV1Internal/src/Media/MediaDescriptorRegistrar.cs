using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using Evvovik.Api.Common.V1.Media;

namespace Evvovik.Api.Common.V1.Internal.Media
{
    /// <summary>
    /// The first API version's media descriptor registrar: the second version's.
    /// </summary>
    internal class MediaDescriptorRegistrar : V2.Internal.Media.MediaDescriptorRegistrar, IMediaDescriptorRegistrar
    {
        public MediaDescriptorRegistrar(IMediaBaseDescriptorManager mediaBaseDescriptorManager)
            : base(mediaBaseDescriptorManager)
        {
        }
    }
}
