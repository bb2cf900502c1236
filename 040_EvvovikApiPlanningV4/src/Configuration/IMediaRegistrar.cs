namespace Evvovik.Api.Planning.V4.Configuration
{
    /// <summary>
    /// Registers an extension's own media type: its descriptor and how its payload is made.
    /// </summary>
    public interface IMediaRegistrar
    {
        /// <summary>
        /// Payload type and storage file extension must each be unique among the registered media.
        /// </summary>
        void RegisterMedia(MediaDescriptorConfiguration mediaDescriptorConfiguration, MediaBaseConfiguration mediaBaseConfiguration);
    }
}
