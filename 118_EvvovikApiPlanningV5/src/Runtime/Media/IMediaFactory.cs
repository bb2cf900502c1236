using System;
using System.Collections.Generic;
using Evvovik.Api.Planning.V5.MediaModelTypes;

namespace Evvovik.Api.Planning.V5.Runtime.Media
{
    /// <summary>
    /// Loads media for a workspace (<c>destinationWorkspace</c>), taking the locks that workspace needs.
    /// </summary>
    public interface IMediaFactory
    {
        VolumeMediaData LoadVolume(Guid destinationWorkspace, Guid volumeGuid);

        RasterImageMediaData LoadRasterImage(Guid destinationWorkspace, Guid rasterImageGuid);

        IList<MeshMediaData> LoadMeshMediaDataListForCadCamCase(Guid destinationWorkspace, Guid cadCamCaseGuid);

        IList<MeshMediaInfo> LoadMeshMediaInfoListForCadCamCase(Guid destinationWorkspace, Guid cadCamCaseGuid);

        ExtensionModelBag<TModel> LoadExtensionModel<TModel>(Guid destinationWorkspace, Guid extensionMediaGuid);
    }
}
