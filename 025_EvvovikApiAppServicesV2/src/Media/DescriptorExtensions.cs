using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using Evvovik.Api.AppServices.V2.Types.Media;

namespace Evvovik.Api.AppServices.V2.Media
{
    internal static class DescriptorExtensions
    {
        /// <summary>
        /// The app services' view of a media descriptor; null stays null.
        /// </summary>
        public static DescriptorInfo ToAppServiceDto(this IMediaBaseDescriptorModel descriptor)
        {
            if (descriptor == null)
                return null;

            return new DescriptorInfo
            {
                LogicalName = descriptor.LogicalName,
                ClassicTakeType = descriptor.ClassicTakeType
            };
        }
    }
}
