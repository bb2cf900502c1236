using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;

namespace VelnoLin.Business.MediaManagement.Contracts
{
    /// <summary>
    /// Drops images the image repository keeps in its cache, so that the next request reads them
    /// anew (after they were changed).
    /// </summary>
    public interface IImageRepoCacheController
    {
        /// <summary>Drops the cached (small) icon of the media descriptor.</summary>
        void InvalidateDescriptorIcon(IMediaBaseDescriptorModel descriptor);

        /// <summary>Drops the cached big icon of the media descriptor.</summary>
        void InvalidateBigDescriptorIcon(IMediaBaseDescriptorModel descriptor);
    }
}
