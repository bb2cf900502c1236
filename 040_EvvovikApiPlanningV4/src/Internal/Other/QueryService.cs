/*
 * Answers read-only queries about the current media session, the current patient and stored media.
 * It fetches summary sets from the gateway, turns them into containers or trees through the
 * container builder, and maps the matches to API info objects. The extension-media lookups share
 * one private pipeline. That pipeline keeps only containers that are API-compatible, visible by
 * deletion state and of the logical name registered for the requested media type. Volume header
 * data comes from a cache keyed by GUID. The derived class replaces the base legacy-data lookup,
 * which always returns null, with one that loads legacy scan metadata for the root of a volume's
 * tree.
 */
namespace Evvovik.Api.Planning.V4.Internal.Other
{
    using MediaManagement;
    using VelnoLin.Business.MediaManagement;
    using VelnoLin.Business.MediaManagement.Contracts;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;
    using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
    using VelnoLin.Business.Model.Contracts.ExternalMetadata;
    using VelnoLin.Business.PatientManagement.Contracts;
    using VelnoLin.Tools;
    using Evvovik.Api.Planning.V4.Internal.Framework;
    using static Evvovik.Api.Planning.V5.Internal.Framework.TreeNodeExtensions;
    using Evvovik.Api.Planning.V4.Runtime.Legacy;
    using Evvovik.Api.Planning.V4.Runtime.QueryService;
    using IQueryServiceWithLegacyData = Evvovik.Api.Planning.V4.Runtime.QueryService.IQueryServiceWithLegacyData;
    using Evvovik.MediaStorage.ExternalLegacyMetadata;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class QueryService : IQueryService
    {
        private readonly IMediaSessionManager _mediaSessionManager;
        private readonly IMediaSummaryGateway _mediaSummaryGateway;
        /// <summary>
        /// The factory is invoked on each extension-media query; the registrar it returns is not
        /// stored.
        /// </summary>
        private readonly Func<MediaRegistrar> _mediaRegistrar;
        private readonly IPatientManager _patientManager;
        private readonly IMediaSummaryContainerBuilder _mediaSummaryContainerBuilder;
        private readonly VolumeHeaderDataCache _volumeHeaderDataCache;

        public QueryService(IMediaSessionManager mediaSessionManager, IPatientManager patientManager,
                            IMediaSummaryGateway mediaSummaryGateway, IMediaSummaryContainerBuilder mediaSummaryContainerBuilder, VolumeHeaderDataCache volumeHeaderDataCache,
                            Func<MediaRegistrar> mediaRegistrar)
        {
            _mediaSessionManager = mediaSessionManager;
            _patientManager = patientManager;
            _mediaSummaryGateway = mediaSummaryGateway;
            _mediaRegistrar = mediaRegistrar;
            _mediaSummaryContainerBuilder = mediaSummaryContainerBuilder;
            _volumeHeaderDataCache = volumeHeaderDataCache;
        }

        #region Implementation of IQueryService

        public IEnumerable<OpenWorkspaceInfo> GetOpenWorkspaces()
        {
            // With no current session the null-conditional gives null and an empty sequence is
            // returned; otherwise ToList materializes the result, so it reflects the workspaces
            // open at call time.
            return _mediaSessionManager.CurrentMediaSession?.OpenMediaWorkspaces.Select(
                mediaWorkspaceModel =>
                {
                    return new OpenWorkspaceInfo(mediaWorkspaceModel);
                }).ToList() ?? Enumerable.Empty<OpenWorkspaceInfo>();
        }

        public PatientInfo TryGetCurrentPatient()
        {
            IPatientModel patientModel = _patientManager.CurrentPatientModel;
            // A missing current patient gives null rather than an exception.
            if (patientModel == null)
            {
                return null;
            }

            // Only Sex is converted, through ToApiType; every other field passes through
            // unchanged.
            return new PatientInfo(patientModel.Guid, 
                                   patientModel.LastName, 
                                   patientModel.FirstName, 
                                   patientModel.Sex.ToApiType(), 
                                   patientModel.BirthDate, 
                                   patientModel.EntryDate, 
                                   patientModel.InsuranceNumber, 
                                   patientModel.CardId, 
                                   patientModel.Birthplace, 
                                   patientModel.LatestMediaDate);
        }

        public V4.MediaModelTypes.ExtensionMediaInfo GetExtensionMedia<TMedia>(Guid mediaGuid)
        {
            // This is the throwing counterpart of TryGetExtensionMedia: a null result becomes an
            // exception naming the media type and GUID.
            V4.MediaModelTypes.ExtensionMediaInfo extensionMedia = TryGetExtensionMedia<TMedia>(mediaGuid);
            if (extensionMedia == null)
            {
                throw new Exception($"Extension media of type {typeof(TMedia).Name} with GUID {mediaGuid} could not be found.");
            }
            return extensionMedia;
        }

        public V4.MediaModelTypes.ExtensionMediaInfo TryGetExtensionMedia<TMedia>(Guid mediaGuid)
        {
            // The filter keeps only the container whose own GUID equals the requested one;
            // FirstOrDefault yields null when nothing passes the pipeline.
            return DoGetExtensionMedia<TMedia>(_mediaSummaryGateway.GetSummarySet(mediaGuid), extensionContainer => extensionContainer.Info.Guid == mediaGuid).FirstOrDefault();
        }

        public IEnumerable<V4.MediaModelTypes.ExtensionMediaInfo> GetExtensionMediaByParent<TMedia>(Guid parentGuid)
        {
            // This matches on the Anchor GUID rather than the container's own GUID, so it returns
            // every extension of the requested type attached to that parent, or an empty list.
            return DoGetExtensionMedia<TMedia>(_mediaSummaryGateway.GetSummarySet(parentGuid), extensionContainer => extensionContainer.Anchor.Guid == parentGuid);
        }

        public IEnumerable<V4.MediaModelTypes.ExtensionMediaInfo> GetExtensionMediaByPatient<TMedia>(Guid patientGuid)
        {
            // No extra filter is passed, so every extension of the requested type in the patient's
            // summary set is returned.
            return DoGetExtensionMedia<TMedia>(_mediaSummaryGateway.GetSummarySetByPatientGuid(patientGuid));
        }

        public IEnumerable<V4.MediaModelTypes.MediaInfo> GetMediaByPatient(Guid patientGuid)
        {
            // Containers of any kind are kept here, with no API-compatibility check. Those whose
            // logical name contains "3rdParty" are dropped by an ordinal, case-sensitive match,
            // and the same deletion-state visibility rule applies.
            return _mediaSummaryContainerBuilder.BuildContainer(_mediaSummaryGateway.GetSummarySetByPatientGuid(patientGuid))
                                                .Where(mediaSummaryContainer => mediaSummaryContainer.IsVisibleByDeletionState(MediaFilter.ShowDeletedData)
                                                                             && !mediaSummaryContainer.Info.MediaDescriptor.LogicalName.Contains("3rdParty"))
                                                .Select(mediaSummaryContainer => mediaSummaryContainer.ToMediaInfo())
                                                .ToList();
        }

        public V4.MediaModelTypes.VolumeMediaInfo TryGetParentFor(Guid extensionMediaGuid)
        {
            // The lightweight typed tree is built first, so the parent can be found before the
            // costlier container build; an empty summary set returns null.
            List<IRootTreeNode<TypedMediaSummary>> nodeTree = _mediaSummaryContainerBuilder.BuildTypedTree(_mediaSummaryGateway.GetSummarySet(extensionMediaGuid)).ToList();
            if (!nodeTree.Any())
            {
                return null;
            }
            // First throws when no node in the first tree carries the requested id. A root node
            // passed in here has no parent and gives null.
            ITreeNode<TypedMediaSummary> parentSummary = nodeTree.First().Flatten().First(treeNode => treeNode.MediaSummary.Guid == extensionMediaGuid).Parent;
            if (parentSummary == null)
            {
                return null;
            }

            // Note: This is not optimal because it builds the container and thus loads all 3D.
            V4.MediaModelTypes.VolumeMediaInfo parent = _mediaSummaryContainerBuilder.BuildContainer(nodeTree.First()).OfType<IVolumeContainer>().FirstOrDefault(container => container.Info.Guid == parentSummary.MediaSummary.Guid)?.ToMediaInfo();
            return parent;
        }

        public V4.MediaModelTypes.VolumeMediaInfo TryGetVolume(Guid volumeGuid)
        {
            // All volume containers in the set are gathered first so that two failures can be told
            // apart: no volume at all, or volumes that don't include the requested GUID. Both
            // cases throw rather than return null.
            List<IVolumeContainer> matchingVolume = _mediaSummaryContainerBuilder.BuildContainer(_mediaSummaryGateway.GetSummarySet(volumeGuid))
                                                                                 .OfType<IVolumeContainer>()
                                                                                 .ToList();
            if (!matchingVolume.Any())
            {
                throw new Exception($"The media with guid {volumeGuid} was not found.");
            }

            IVolumeContainer volumeContainer = matchingVolume.FirstOrDefault(container => container.Info.Guid == volumeGuid);
            if (volumeContainer == null)
            {
                throw new Exception($"The media with guid {volumeGuid} is not a volume.");
            }

            return volumeContainer.ToMediaInfo();
        }

        public V4.MediaModelTypes.VolumeHeaderInfo TryLoadHeaderData(V4.MediaModelTypes.VolumeMediaInfo volumeMediaInfo)
        {
            // Only the GUID of the passed info is used for the lookup; what a cache miss returns
            // depends on the cache.
            return _volumeHeaderDataCache.Get(volumeMediaInfo.Guid);
        }

        public virtual LegacyRoot TryGetLegacyDataForVolume(Guid volumeGuid)
        {
            // The base class has no legacy source and always reports none;
            // QueryServiceWithLegacyData overrides this.
            return null;
        }

        #endregion

        private IEnumerable<V4.MediaModelTypes.ExtensionMediaInfo> DoGetExtensionMedia<TMedia>(IMediaSummarySet summarySet, Func<IExtensionContainer, bool> filter = null)
        {
            // Item1 is the descriptor configuration whose logical name identifies the media type,
            // and it is resolved once before the pipeline runs.
            Tuple<V4.Configuration.MediaDescriptorConfiguration, V4.Configuration.MediaBaseConfiguration> mediaConfig = _mediaRegistrar().GetConfigurationFor(typeof (TMedia));
            // ToList runs the pipeline at once, so the caller's filter is applied now and
            // enumerating the result does not query the gateway again.
            return _mediaSummaryContainerBuilder.BuildContainer(summarySet)
                                                .OfType<IExtensionContainer>()
                                                .Where(extensionContainer => extensionContainer.IsApiCompatible())
                                                .Where(extensionContainer => filter == null || filter(extensionContainer))
                                                .Where(extensionContainer => extensionContainer.Info.MediaDescriptor.LogicalName == mediaConfig.Item1.LogicalName)
                                                .Where(extensionContainer => extensionContainer.IsVisibleByDeletionState(MediaFilter.ShowDeletedData))
                                                .Select(extensionContainer => extensionContainer.ToMediaInfo())
                                                .ToList();
        }
    }

    /// <summary>
    /// It keeps its own references to the gateway and the builder because the base class fields are
    /// private.
    /// </summary>
    internal class QueryServiceWithLegacyData : QueryService, IQueryServiceWithLegacyData
    {
        private readonly IMediaSummaryGateway _mediaSummaryGateway;
        private readonly IMediaSummaryContainerBuilder _mediaSummaryContainerBuilder;
        private readonly INamespace _metadataNamespace;

        public QueryServiceWithLegacyData(IMediaSessionManager mediaSessionManager, IPatientManager patientManager,
                                          IMediaSummaryGateway mediaSummaryGateway, IMediaSummaryContainerBuilder mediaSummaryContainerBuilder, VolumeHeaderDataCache volumeHeaderDataCache,
                                          Func<MediaRegistrar> mediaRegistrar, INamespaceRepository namespaceRepository) : base(mediaSessionManager, patientManager, mediaSummaryGateway, mediaSummaryContainerBuilder, volumeHeaderDataCache, mediaRegistrar)
        {
            _mediaSummaryGateway = mediaSummaryGateway;
            _mediaSummaryContainerBuilder = mediaSummaryContainerBuilder;
            // The namespace is resolved once in the constructor, and every legacy lookup reads
            // from it.
            _metadataNamespace = namespaceRepository.GetNamespaceFor("ExternalLegacyMetadata");       
        }

        public override LegacyRoot TryGetLegacyDataForVolume(Guid volumeGuid)
        {
            IMediaSummarySet summarySet = _mediaSummaryGateway.GetSummarySet(volumeGuid);
            List<IRootTreeNode<IMediaSummary>> nodeTree = _mediaSummaryContainerBuilder.BuildTree(summarySet).ToList();
            // A GUID whose summary set yields no tree returns null.
            if (!nodeTree.Any())
            {
                return null;
            }
            // Single throws if the set forms more than one tree. Metadata is keyed by the root's
            // GUID, so a volume nested under the root still finds the scan-level data.
            Guid rootGuid = nodeTree.Single().Root.MediaSummary.Guid;

                        // Metadata is requested for the scan model type as LegacyMetadataScan; a
                        // null or any other result falls through to return null.
                        object metadata = _metadataNamespace.TryLoadMetadataFor(rootGuid, typeof(IScanModel), typeof(LegacyMetadataScan));
                        if (metadata is LegacyMetadataScan legacyMetadataScan)
                        {
                            return new LegacyRoot(legacyMetadataScan);
                        }

                        return null;
        }
    }
}
