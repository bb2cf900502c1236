/*
 * Clears the mirroring setting of a raster image by loading its metadata from a namespace, setting
 * mirroring to none, and storing it back under the same Guid.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Tools.Extensions.Media.Contracts;
using System;

namespace Evvovik.MediaImExport.GenericImExport.Import
{
    public class MetadataImporter
    {
        private readonly INamespace _namespace;

        public MetadataImporter(INamespaceRepository namespaceRepository)
        {
            // The namespace is resolved once here and reused for every reset.
            _namespace = namespaceRepository.GetNamespaceFor("OWS.Internal.MediaBaseModel");
        }

        public void ResetRasterImageMirroring(Guid rasterImageModelGuid)
        {
            // The direct cast throws if the loaded object is not a RasterImageMetadata.
            RasterImageMetadata metadata = (RasterImageMetadata)_namespace.LoadMetadataFor(rasterImageModelGuid, typeof(IMediaBaseModel), typeof(RasterImageMetadata));

            metadata.Mirroring = AxisAligned2DMirroring.None;

            _namespace.StoreMetadataFor(metadata, typeof(IMediaBaseModel), rasterImageModelGuid);
        }
    }
}
