/*
 * Finds the acquisition metadata stored for a media item in the codec metadata namespace, wraps it
 * in an AcquisitionInfoSource, and stores it back from a model. Every public lookup overload ends
 * in the Guid-based TryGetMainAcquisitionInfoSource. AcquisitionInfoS42 is preferred and is
 * combined with raw info and a patch from the patch gateway. Without S42, a single raw type is
 * used in a fixed fallback order, and null is returned if none is stored.
 */
using System;
using System.Linq.Expressions;
using System.Xml.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Infrastructure.Core.Assertions;
using Evvovik.MediaStorage.RawInfo;

namespace Evvovik.MediaStorage
{
    public class AcquisitionInfoGateway : IAcquisitionInfoGateway
    {
        /// <summary>
        /// All S42 and raw-info records are read from and written to this namespace, which the
        /// constructor resolves once.
        /// </summary>
        public const string CodecNamespace = "Evvovik.Business.Codecs";
        private readonly INamespace _namespace;
        private readonly IFilterLocator _filterLocator;
        private readonly IAcquisitionInfoPatchGateway _acquisitionInfoPatchGateway;

        public AcquisitionInfoGateway(INamespaceRepository namespaceRepository, IFilterLocator filterLocator, IAcquisitionInfoPatchGateway acquisitionInfoPatchGateway)
        {
            _namespace = namespaceRepository.GetNamespaceFor(CodecNamespace);
            _filterLocator = filterLocator;
            _acquisitionInfoPatchGateway = acquisitionInfoPatchGateway;
        }
        
        public IAcquisitionInfoSource TryGetAcquisitionInfoSource(IMediaBaseModel mediaBaseModel)
        {
            // Only this overload asserts a non-null model; the other model-taking overload reads
            // Guid without a check.
            Assertion.NotNull(mediaBaseModel, () => mediaBaseModel);

            return TryGetMainAcquisitionInfoSource(mediaBaseModel.Guid);
        }

        public IAcquisitionInfoSource TryGetAcquisitionInfoSource(Guid mediaGuid)
        {
            return TryGetMainAcquisitionInfoSource(mediaGuid);
        }

        public AcquisitionInfoSource TryGetMainAcquisitionInfoSource(IMediaBaseModel mediaBaseModel)
        {
            return TryGetMainAcquisitionInfoSource(mediaBaseModel.Guid);
        }

        public AcquisitionInfoSource TryGetMainAcquisitionInfoSource(Guid mediaGuid)
        {
            // When S42 is present, raw info only adds to it. DicomRawInfo is checked before
            // AcquisitionRawInfo, so if both are stored, the AcquisitionRawInfo is not used.
            if (_namespace.HasMetadataFor<IMediaBaseModel, AcquisitionInfoS42>(mediaGuid))
            {
                var acquisitionInfoS42 = _namespace.LoadMetadataFor<IMediaBaseModel, AcquisitionInfoS42>(mediaGuid);

                var dicomRawInfo = _namespace.TryLoadMetadataFor<IMediaBaseModel, DicomRawInfo>(mediaGuid);

                if (dicomRawInfo != null)
                {
                    // The patch is loaded only on the paths that also have raw info, and it is
                    // passed on as the gateway returns it, whether or not one is stored.
                    return new AcquisitionInfoSource(acquisitionInfoS42, _acquisitionInfoPatchGateway.TryLoadAcquisitionInfoPatch(mediaGuid), _filterLocator, dicomRawInfo);
                }

                var otherRawInfo = _namespace.TryLoadMetadataFor<IMediaBaseModel, AcquisitionRawInfo>(mediaGuid);

                if (otherRawInfo != null)
                {
                    return new AcquisitionInfoSource(acquisitionInfoS42, _acquisitionInfoPatchGateway.TryLoadAcquisitionInfoPatch(mediaGuid), _filterLocator, otherRawInfo);
                }

                // With S42 but no raw info, the source is built from S42 alone and no patch is
                // loaded.
                return new AcquisitionInfoSource(acquisitionInfoS42);
            }

            // Without S42 data, the fallback order is AcquisitionRawInfo, then DicomRawInfo, then
            // EvvovikTiffRawInfo, and no patch is loaded.
            if (_namespace.HasMetadataFor<IMediaBaseModel, AcquisitionRawInfo>(mediaGuid))
            {
                return new AcquisitionInfoSource(_namespace.LoadMetadataFor<IMediaBaseModel, AcquisitionRawInfo>(mediaGuid));
            }

            if (_namespace.HasMetadataFor<IMediaBaseModel, DicomRawInfo>(mediaGuid))
            {
                return new AcquisitionInfoSource(_namespace.LoadMetadataFor<IMediaBaseModel, DicomRawInfo>(mediaGuid));
            }

            if (_namespace.HasMetadataFor<IMediaBaseModel, EvvovikTiffRawInfo>(mediaGuid))
            {
                // The null cast to XElement selects the constructor overload that takes an
                // XElement and passes none.
                return new AcquisitionInfoSource(_namespace.LoadMetadataFor<IMediaBaseModel, EvvovikTiffRawInfo>(mediaGuid), (XElement)null);
            }

            // Null means none of the four known metadata types is stored for this Guid, so callers
            // must handle it.
            return null;
        }

        internal void SaveExternalMetadata(IMediaBaseModel model)
        {
            // A model without a source yields null here, and nothing is stored.
            var externalMetadata = model.AcquisitionInfoSource?.RawAcquisitionInfo;

            // These are separate ifs, not else-ifs, so an object matching several of the four
            // types is stored once per matching type. Any other type is silently not stored, and
            // patches are never stored here.
            if (externalMetadata is AcquisitionInfoS42 acquisitionInfoS42)
            {
                _namespace.StoreMetadataFor(model, acquisitionInfoS42);
            }

            if (externalMetadata is EvvovikTiffRawInfo evvovikTiffRawInfo)
            {
                _namespace.StoreMetadataFor(model, evvovikTiffRawInfo);
            }

            if (externalMetadata is DicomRawInfo dicomRawInfo)
            {
                _namespace.StoreMetadataFor(model, dicomRawInfo);
            }

            if (externalMetadata is AcquisitionRawInfo acquisitionRawInfo)
            {
                _namespace.StoreMetadataFor(model, acquisitionRawInfo);
            }
        }
    }
}
