/*
 * Extends the base query service with a lookup of legacy scan metadata for a volume. The volume's
 * media summaries are fetched from the gateway and built into a tree. That tree must have exactly
 * one top-level node, whose root summary Guid identifies the scan. Metadata for that Guid is then
 * loaded from the "ExternalLegacyMetadata" namespace and wrapped in a LegacyRoot. The gateway and
 * builder are shared with the base class and also kept here for this lookup.
 */
using IQueryServiceWithLegacyData = Evvovik.Api.Planning.V5.Runtime.QueryService.IQueryServiceWithLegacyData;
using System;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.PatientManagement.Contracts;
using Evvovik.Api.Planning.V5.Internal.MediaManagement;
using Evvovik.Api.Planning.V5.Runtime.QueryService;
using Evvovik.Api.Planning.V5.Runtime.Legacy;
using Evvovik.Api.Planning.V5.Runtime;
using Evvovik.MediaStorage.ExternalLegacyMetadata;

namespace Evvovik.Api.Planning.V5.Internal.Other
{
    internal class QueryServiceWithLegacyData : QueryService, IQueryServiceWithLegacyData
    {
        private readonly IMediaSummaryGateway _mediaSummaryGateway;
        private readonly IMediaSummaryContainerBuilder _mediaSummaryContainerBuilder;
        /// <summary>
        /// Resolved once in the constructor and reused by every lookup, so later changes to the
        /// repository do not affect an existing instance.
        /// </summary>
        private readonly INamespace _metadataNamespace;

        public QueryServiceWithLegacyData(IMediaSessionManager mediaSessionManager, IPatientRegistrationManager patientRegistrationManager,
            IMediaSummaryGateway mediaSummaryGateway, IMediaSummaryContainerBuilder mediaSummaryContainerBuilder,
            VolumeHeaderDataCache volumeHeaderDataCache, Func<MediaRegistrar> mediaRegistrar, INamespaceRepository namespaceRepository) :
            base(mediaSessionManager, patientRegistrationManager, mediaSummaryGateway, mediaSummaryContainerBuilder, volumeHeaderDataCache, mediaRegistrar)
        {
            _mediaSummaryGateway = mediaSummaryGateway;
            _mediaSummaryContainerBuilder = mediaSummaryContainerBuilder;
            _metadataNamespace = namespaceRepository.GetNamespaceFor("ExternalLegacyMetadata");
        }

        public override LegacyRoot TryGetLegacyDataForVolume(Guid volumeGuid)
        {
            IMediaSummarySet summarySet = _mediaSummaryGateway.GetSummarySet(volumeGuid);
            // Single() throws when the built tree has no top-level node or more than one, so such
            // volumes fail here instead of returning null.
            Guid firstScanGuid = _mediaSummaryContainerBuilder.BuildTree(summarySet).Single().Root.MediaSummary.Guid;

            // The pattern match sends any other result, including null, to the null return below.
            if (_metadataNamespace.TryLoadMetadataFor(firstScanGuid, typeof(IScanModel), typeof(LegacyMetadataScan)) is
                    LegacyMetadataScan legacyMetadata)
            {
                return new LegacyRoot(legacyMetadata);
            }

            return null;
        }
    }
}
