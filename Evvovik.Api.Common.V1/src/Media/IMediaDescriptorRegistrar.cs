namespace Evvovik.Api.Common.V1.Media
{
    /// <summary>
    /// Registers media descriptors of add-ons of the first API version.
    /// </summary>
    public interface IMediaDescriptorRegistrar : Evvovik.Api.Common.V2.Media.IMediaDescriptorRegistrar
    {
    }
}
