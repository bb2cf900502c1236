/*
 * Writes each media model's legacy metadata mixins into a single metadata namespace and then saves
 * the model tree. Before the tree is saved, every model returned by GetSelfAndAllChildrenModels is
 * checked for scan, raster-image and volume metadata. The namespace is looked up once, when the
 * object is built, and every later save reuses it. SaveTreeAndGeneratePreview adds a preview
 * refresh on the models that the tree save returns.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Extensions.Mixins;
using Evvovik.MediaStorage.ExternalLegacyMetadata;
using Evvovik.Sidexis.Business.Common.Contracts.MediaManagement;
using INamespaceLocator = VelnoLin.Business.Model.Contracts.ExternalMetadata.INamespaceLocator;

namespace Evvovik.Sidexis.Business.Common.Media
{
    public class MediaSaver : IMediaSaver
    {
        /// <summary>
        /// Fetched once in the constructor under the "ExternalLegacyMetadata" key and shared by all
        /// later saves.
        /// </summary>
        private readonly INamespace _legacyNamespace;

        public MediaSaver(INamespaceRepository namespaceRepository)
        {
            _legacyNamespace = namespaceRepository.GetNamespaceFor("ExternalLegacyMetadata");
        }

        public void SaveTreeAndGeneratePreview(IMediaBaseModelRoot root)
        {
            // Previews are refreshed only for the models listed by SaveTreeOnly, and only after
            // the whole tree has been saved.
            foreach (var mediaBaseModel in SaveTreeOnly(root))
            {
                mediaBaseModel.CreateOrRefreshPreviewImage();
            }
        }

        public List<IMediaBaseModel> SaveTreeOnly(IMediaBaseModelRoot root, bool keepMediaStateIncomplete = false)
        {
            // Metadata for the root and all of its children is stored before root.SaveTree runs,
            // so it is in place before the save.
            foreach (var mediaBaseModel in root.GetSelfAndAllChildrenModels())
            {
                SaveLegacyMetadata(mediaBaseModel);
            }
            return root.SaveTree(keepMediaStateIncomplete);
        }

        private void SaveLegacyMetadata(IMediaBaseModel mediaBaseModel)
        {
            Assertion.NotNull(mediaBaseModel, () => mediaBaseModel);

            // The three mixin checks are independent, so a model that carries more than one kind
            // has each kind stored.
            if (mediaBaseModel.Mixin().Has<LegacyMetadataScan>())
            {
                _legacyNamespace.StoreMetadataFor<IScanModel, LegacyMetadataScan>(
                    (IScanModel)mediaBaseModel,
                    mediaBaseModel.Mixin().Get<LegacyMetadataScan>());
            }
            if (mediaBaseModel.Mixin().Has<LegacyMetadataRasterImage>())
            {
                _legacyNamespace.StoreMetadataFor<IRasterImageModel, LegacyMetadataRasterImage>(
                    (IRasterImageModel)mediaBaseModel,
                    mediaBaseModel.Mixin().Get<LegacyMetadataRasterImage>());
            }
            if (mediaBaseModel.Mixin().Has<LegacyMetadataVolume>())
            {
                // Volume metadata goes through the non-generic overload, which is keyed by the
                // IVolumeModel type and the model's Guid rather than by a typed model instance.
                var namespaceType = typeof(IVolumeModel);
                _legacyNamespace.StoreMetadataFor(
                    mediaBaseModel.Mixin().Get<LegacyMetadataVolume>(),
                    namespaceType, 
                    mediaBaseModel.Guid);
            }
        }
    }
}
