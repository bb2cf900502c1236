/*
 * Stores and loads the AcquisitionInfoPatch of a media item in its own metadata namespace, named
 * after this class and kept apart from the codec namespace used for acquisition data. Patches can
 * be loaded by model or by media Guid; AcquisitionInfoGateway uses the Guid form.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;

namespace Evvovik.MediaStorage
{
    public class AcquisitionInfoPatchGateway : IAcquisitionInfoPatchGateway
    {
        private readonly INamespace _namespace;

        public AcquisitionInfoPatchGateway(INamespaceRepository namespaceRepository)
        {
            _namespace = namespaceRepository.GetNamespaceFor(MetadataNamespace);
        }

        /// <summary>
        /// nameof yields the bare class name, so renaming the class changes the namespace key and
        /// patches stored under the old name would no longer be found.
        /// </summary>
        public static string MetadataNamespace => nameof(AcquisitionInfoPatchGateway);

        public void StorePatch(IMediaBaseModel mediaBaseModel, AcquisitionInfoPatch acquisitionInfoPatch)
        {
            _namespace.StoreMetadataFor(mediaBaseModel, acquisitionInfoPatch);
        }

        public AcquisitionInfoPatch TryLoadAcquisitionInfoPatch(IMediaBaseModel mediaBaseModel)
        {
            return _namespace.TryLoadMetadataFor<IMediaBaseModel, AcquisitionInfoPatch>(mediaBaseModel);
        }

        public AcquisitionInfoPatch TryLoadAcquisitionInfoPatch(Guid mediaGuid)
        {
            return _namespace.TryLoadMetadataFor<IMediaBaseModel, AcquisitionInfoPatch>(mediaGuid);
        }
    }
}
