namespace Evvovik.Api.Common.V1.Media
{
    /// <summary>
    /// Reads the media descriptors for add-ons of the first API version.
    /// </summary>
    public interface IMediaDescriptorService : Evvovik.Api.Common.V2.Media.IMediaDescriptorService
    {
    }
}
