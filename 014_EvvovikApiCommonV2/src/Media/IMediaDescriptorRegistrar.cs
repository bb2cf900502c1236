namespace Evvovik.Api.Common.V2.Media
{
    /// <summary>
    /// <see cref="IMediaDescriptorRegistrar"/> offers the functionality to register or update media descriptors at 
    /// application start.
    /// </summary>
    public interface IMediaDescriptorRegistrar
    {
        /// <summary>
        /// Registers or updates a media descriptor based on the passed <see cref="MediaDescriptorConfiguration"/>.
        /// </summary>
        /// <param name="mediaDescriptorConfiguration">A media descriptor configuration.</param>
        /// <returns>the updated or registered <see cref="IMediaDescriptorSummary"/>.</returns>
        IMediaDescriptorSummary RegisterOrUpdateMediaDescriptor(MediaDescriptorConfiguration mediaDescriptorConfiguration);
    }
}
