/*
 * Answers read-only queries about the open workspaces, the registered patient and stored media by
 * mapping internal models to API info objects. Most media lookups share one path: fetch a summary
 * set from the gateway for a guid, build typed containers from it, then filter by container type,
 * deletion state and logical name. Extension media queries all go through DoGetExtensionMedia,
 * which looks up the logical name configured for TMedia through the registrar factory on each
 * call. GetExtensionMedia throws where TryGetExtensionMedia returns null.
 */
using VelnoLin.Business.MediaManagement;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.MediaBase;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using Evvovik.Api.Planning.V5.Configuration;
using Evvovik.Api.Planning.V5.Internal.Framework;
using Evvovik.Api.Planning.V5.Internal.MediaManagement;
using Evvovik.Api.Planning.V5.MediaModelTypes;
using Evvovik.Api.Planning.V5.Runtime.Legacy;
using Evvovik.Api.Planning.V5.Runtime.QueryService;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Api.Planning.V5.Internal.Other
{
    internal class QueryService : Evvovik.Api.Planning.V5.Runtime.QueryService.IQueryService
    {
        #region Private Fields

        private readonly IMediaSessionManager _mediaSessionManager;
        private readonly IMediaSummaryGateway _mediaSummaryGateway;
        private readonly IMediaSummaryContainerBuilder _mediaSummaryContainerBuilder;
        private readonly VolumeHeaderDataCache _volumeHeaderDataCache;
        /// <summary>
        /// A factory rather than an instance, so DoGetExtensionMedia gets the registrar when a
        /// query runs, not when the service is built.
        /// </summary>
        private readonly Func<MediaRegistrar> _mediaRegistrar;
        private readonly IPatientRegistrationManager _patientRegistrationManager;

        #endregion

        public QueryService(
            IMediaSessionManager mediaSessionManager,
            IPatientRegistrationManager patientRegistrationManager,
            IMediaSummaryGateway mediaSummaryGateway,
            IMediaSummaryContainerBuilder mediaSummaryContainerBuilder,
            VolumeHeaderDataCache volumeHeaderDataCache,
            Func<MediaRegistrar> mediaRegistrar)
        {
            _mediaSessionManager = mediaSessionManager;
            _patientRegistrationManager = patientRegistrationManager;
            _mediaSummaryGateway = mediaSummaryGateway;
            _mediaRegistrar = mediaRegistrar;
            _mediaSummaryContainerBuilder = mediaSummaryContainerBuilder;
            _volumeHeaderDataCache = volumeHeaderDataCache;
        }

        #region IQueryService members

        /// <summary>
        /// With no current media session the null-conditional gives null, so callers get an empty
        /// sequence rather than null; otherwise the list is a snapshot taken at call time.
        /// </summary>
        public IEnumerable<OpenWorkspaceInfo> GetOpenWorkspaces()
        {
            var mediaSession = _mediaSessionManager.CurrentMediaSession;
            var result = mediaSession?.OpenMediaWorkspaces.Select(workspaceModel => new 
                OpenWorkspaceInfo(workspaceModel))
                .ToList();

            return result ?? Enumerable.Empty<OpenWorkspaceInfo>();
        }

        /// <summary>
        /// Returns null when no patient is registered; otherwise copies the patient's fields, with
        /// gender converted by ToApiType.
        /// </summary>
        public PatientInfo TryGetCurrentPatient()
        {
            var patient = _patientRegistrationManager.RegisteredPatient;
            if (patient == null)
                return null;

            return new PatientInfo(
                patient.Guid,
                patient.LastName,
                patient.FirstName,
                patient.Gender.ToApiType(),
                patient.BirthDate,
                patient.EntryDate,
                patient.InsuranceNumber,
                patient.CardId,
                patient.Birthplace,
                patient.LatestMediaDate);
        }

        /// <summary>
        /// Turns a null from TryGetExtensionMedia into an exception naming the media type and guid.
        /// </summary>
        public ExtensionMediaInfo GetExtensionMedia<TMedia>(Guid mediaGuid)
        {
            var result = TryGetExtensionMedia<TMedia>(mediaGuid);
            if (result == null)
                throw new Exception($"Extension media of type {typeof(TMedia).Name} with GUID {mediaGuid} could not be found.");

            return result;
        }

        /// <summary>
        /// The summary set fetched for the guid can hold other containers too, so the filter keeps
        /// only the container whose own guid matches, and FirstOrDefault yields null when none
        /// passes.
        /// </summary>
        public ExtensionMediaInfo TryGetExtensionMedia<TMedia>(Guid mediaGuid)
        {
            return DoGetExtensionMedia<TMedia>(_mediaSummaryGateway.GetSummarySet(mediaGuid),
                    extensionContainer => extensionContainer.Info.Guid == mediaGuid)
                .FirstOrDefault();
        }

        /// <summary>
        /// Keeps only extension containers whose anchor is the given parent, after the type,
        /// compatibility and deletion checks in DoGetExtensionMedia.
        /// </summary>
        public IEnumerable<ExtensionMediaInfo> GetExtensionMediaByParent<TMedia>(Guid parentGuid)
        {
            return DoGetExtensionMedia<TMedia>(
                _mediaSummaryGateway.GetSummarySet(parentGuid),
                extensionContainer => extensionContainer.Anchor.Guid == parentGuid);
        }

        /// <summary>
        /// No filter here, so every visible, API-compatible extension of type TMedia in the
        /// patient's summary set is returned.
        /// </summary>
        public IEnumerable<ExtensionMediaInfo> GetExtensionMediaByPatient<TMedia>(Guid patientGuid)
        {
            return DoGetExtensionMedia<TMedia>(
                _mediaSummaryGateway.GetSummarySetByPatientGuid(patientGuid));
        }

        public IEnumerable<MediaInfo> GetMediaByPatient(Guid patientGuid)
        {
            var mediaSummarySet = _mediaSummaryGateway.GetSummarySetByPatientGuid(patientGuid);

            // Only summaries in the complete state go into container building.
            var mediaSummaryContainers = _mediaSummaryContainerBuilder
                .BuildContainer(mediaSummarySet.OnlyStateComplete(), false);

            // Drops containers hidden by deletion state under MediaFilter.ShowDeletedData and any
            // whose logical name contains "3rdParty", matched case-sensitively.
            return mediaSummaryContainers
                .Where(mediaSummaryContainer => mediaSummaryContainer.IsVisibleByDeletionState(MediaFilter.ShowDeletedData))
                .Where(mediaSummaryContainer => !mediaSummaryContainer.Info.MediaDescriptor.LogicalName.Contains("3rdParty"))
                .Select(x => x.ToMediaInfo())
                .ToList();
        }

        public VolumeMediaInfo TryGetParentFor(Guid extensionMediaGuid)
        {
            // Materialized because the tree list is read several times below; an empty result
            // means nothing is known for the guid.
            var summaryTree = _mediaSummaryContainerBuilder.BuildTypedTree(_mediaSummaryGateway.GetSummarySet(extensionMediaGuid)).ToList();
            if (!summaryTree.Any())
                return null;

            // Finds the node for the requested id in the first tree and takes its parent; First
            // throws when the id is absent from that tree, and a root node without a parent
            // gives null.
            var parentSummary = summaryTree.First().Flatten().First(treeNode => treeNode.MediaSummary.Guid == extensionMediaGuid).Parent;
            if (parentSummary == null)
                return null;

            // Only the first tree is turned into containers, so the parent has to be found in the
            // same tree that held the extension.
            var containerBuilder = _mediaSummaryContainerBuilder.BuildContainer(summaryTree.First());

            // A parent that is not a volume container is not matched, so such a parent also gives
            // null.
            var parentContainer = containerBuilder
                .OfType<IVolumeContainer>()
                .FirstOrDefault(container => container.Info.Guid == parentSummary.MediaSummary.Guid);

            if (parentContainer == null)
                return null;

            return parentContainer.ToSummaryInfo();
        }

        /// <summary>
        /// Throws instead of returning null: one message when the set has no volume containers at
        /// all, another when none of them has the requested guid.
        /// </summary>
        public VolumeMediaInfo TryGetVolume(Guid volumeGuid)
        {
            var containers = _mediaSummaryContainerBuilder
                .BuildContainer(_mediaSummaryGateway.GetSummarySet(volumeGuid), false)
                .OfType<IVolumeContainer>().ToList();

            if (!containers.Any())
                throw new Exception($"The media with guid {volumeGuid} was not found.");

            var container = containers.FirstOrDefault(c => c.Info.Guid == volumeGuid);
            if (container == null)
                throw new Exception($"The media with guid {volumeGuid} is not a volume.");

            return container.ToSummaryInfo();
        }

        public VolumeHeaderInfo TryLoadHeaderData(VolumeMediaInfo volumeMediaInfo)
        {
            // Header data comes only from the cache, keyed by the volume's guid.
            return _volumeHeaderDataCache.Get(volumeMediaInfo.Guid);
        }

        /// <summary>
        /// Virtual, and this class returns null, so legacy data exists only where a subclass
        /// overrides it.
        /// </summary>
        public virtual LegacyRoot TryGetLegacyDataForVolume(Guid volumeGuid)
        {
            return null;
        }

        #endregion

        #region Private Functions

        private IEnumerable<ExtensionMediaInfo> DoGetExtensionMedia<TMedia>(
            IMediaSummarySet summarySet,
            Func<IExtensionContainer, bool> filter = null)
        {
            // Item1 of the configuration tuple supplies the logical name that containers must
            // match exactly.
            var mediaConfig = _mediaRegistrar().GetConfigurationFor(typeof(TMedia));

            // Filters run in order: API compatibility, the optional caller filter, logical name
            // equal to TMedia's, then deletion visibility; ToList evaluates the query once so
            // callers can enumerate freely.
            return _mediaSummaryContainerBuilder.BuildContainer(summarySet, false)
                .OfType<IExtensionContainer>()
                .Where(extensionContainer => extensionContainer.IsApiCompatible())
                .Where(extensionContainer =>
                {
                    // A null filter accepts every container.
                    if(filter != null)
                        return filter(extensionContainer);

                    return true;
                })
                .Where(extensionContainer => extensionContainer.Info.MediaDescriptor.LogicalName == mediaConfig.Item1.LogicalName)
                .Where(extensionContainer => extensionContainer.IsVisibleByDeletionState(MediaFilter.ShowDeletedData))
                .Select(extensionContainer => extensionContainer.ToSummaryInfo())
                .ToList();
        }

        #endregion
    }
}
