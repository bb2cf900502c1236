using System;
using Evvovik.Api.Planning.V4.MediaModelTypes;

namespace Evvovik.Api.Planning.V4.Runtime.Media
{
    /// <summary>
    /// Loads the media an extension works on.
    /// </summary>
    public interface IMediaFactory
    {
        VolumeMediaData LoadVolume(Guid volumeGuid);

        RasterImageMediaData LoadRasterImage(Guid rasterImageGuid);

        ExtensionModelBag<TModel> LoadExtensionModel<TModel>(Guid extensionMediaGuid);
    }
}
