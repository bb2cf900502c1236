using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Media;
using VelnoLin.Business.MediaManagement.MediaBase;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Media;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement
{
    /// <summary>
    /// Reads media summaries from the stored media records, without loading the media. A medium is
    /// read with the whole tree it belongs to (its root scan and every node made from it), so the
    /// container builder can group the nodes that are opened together.
    /// </summary>
    public class MediaSummaryGateway : IMediaSummaryGateway
    {
        private readonly IMediaBaseDataService _mediaBaseDataService;
        private readonly IPatientDataService _patientDataService;

        public MediaSummaryGateway(IMediaBaseDataService mediaBaseDataService, IPatientDataService patientDataService)
        {
            _mediaBaseDataService = mediaBaseDataService ?? throw new ArgumentNullException(nameof(mediaBaseDataService));
            _patientDataService = patientDataService ?? throw new ArgumentNullException(nameof(patientDataService));
        }

        /// <summary>
        /// All media of the patient, those still being stored included (callers narrow the set with
        /// <see cref="IMediaSummarySet.OnlyStateComplete"/>); empty without patient.
        /// </summary>
        public IMediaSummarySet GetSummarySet(IPatientModel patient)
        {
            if (patient == null)
            {
                return new EmptyMediaSummarySet();
            }

            return GetSummarySetByPatientGuid(patient.Guid, true);
        }

        /// <summary>
        /// The tree of the medium: every node stored under the same root. Empty when the medium is
        /// not stored.
        /// </summary>
        public IMediaSummarySet GetSummarySet(Guid mediaGuid, bool includeIncomplete = false)
        {
            return GetSummarySet(new[] { mediaGuid }, includeIncomplete);
        }

        /// <summary>
        /// The trees of the media, each once; media that are not stored are left out.
        /// </summary>
        public IMediaSummarySet GetSummarySet(IEnumerable<Guid> mediaGuids)
        {
            return GetSummarySet(mediaGuids, false);
        }

        public IMediaSummarySet GetSummarySetByPatientGuid(Guid patientGuid, bool includeIncomplete = false)
        {
            // An unknown patient guid gives an empty set rather than an error.
            var patient = _patientDataService.GetByGuid(patientGuid);
            if (patient == null)
            {
                return new EmptyMediaSummarySet();
            }

            var query = new AndQueryList();
            query.AddQueryEntry(nameof(MediaBaseDto.PatientKey), patient.Key);
            // Limit int.MaxValue at offset 0 reads every record of the patient in one page; a null
            // result counts as no records.
            var records = _mediaBaseDataService.SearchMediaBaseDtos(query, int.MaxValue, 0) ?? new List<MediaBaseDto>();

            // The patient is already read, so the guid cache starts with it and its records cost
            // no further patient lookup.
            var patientGuids = new Dictionary<int, Guid?> { { patient.Key, patient.Guid } };
            return ToSummarySet(records, patientGuids, includeIncomplete);
        }

        private IMediaSummarySet GetSummarySet(IEnumerable<Guid> mediaGuids, bool includeIncomplete)
        {
            if (mediaGuids == null) throw new ArgumentNullException(nameof(mediaGuids));

            var records = new List<MediaBaseDto>();
            // Two requested media of one tree read it once; without this set the tree's summaries
            // would be added once per requested medium.
            var readRoots = new HashSet<Guid>();
            foreach (var medium in _mediaBaseDataService.GetByGuids(mediaGuids))
            {
                var rootGuid = MediaBaseRecords.RootGuidOf(medium);
                if (!readRoots.Add(rootGuid))
                {
                    continue;
                }

                var query = new AndQueryList();
                query.AddQueryEntry(nameof(MediaBaseDto.RootNode), rootGuid);
                var tree = _mediaBaseDataService.SearchMediaBaseDtos(query, int.MaxValue, 0) ?? new List<MediaBaseDto>();

                // A medium stored without root reference is its own tree.
                if (tree.All(node => node.Guid != medium.Guid))
                {
                    // The tree query did not return the medium itself, so it is added by hand.
                    records.Add(medium);
                }

                records.AddRange(tree);
            }

            // The guid cache starts empty here; each distinct patient key is read once, when first
            // needed.
            return ToSummarySet(records, new Dictionary<int, Guid?>(), includeIncomplete);
        }

        private IMediaSummarySet ToSummarySet(IEnumerable<MediaBaseDto> records, IDictionary<int, Guid?> patientGuids, bool includeIncomplete)
        {
            // Null records are dropped before conversion; the completeness filter runs on the
            // finished summary.
            var summaries = records.Where(record => record != null)
                                   .Select(record => ToSummary(record, patientGuids))
                                   .Where(summary => includeIncomplete || summary.IsStateComplete);
            return new MediaSummarySet(summaries);
        }

        private MediaSummary ToSummary(MediaBaseDto record, IDictionary<int, Guid?> patientGuids)
        {
            var descriptor = record.Descriptor == null ? null : new MediaSummaryDescriptor(record.Descriptor);
            // A root never gets a parent guid, even when its record has one.
            var parentGuid = MediaBaseRecords.IsRoot(record) ? null : record.Parent;

            // The summary counts as complete only in state ActiveAndComplete; DateUpdated falls
            // back to the insertion time when the medium was never modified.
            return new MediaSummary(record.Guid, record.Key, record.Name, descriptor, parentGuid, MediaBaseRecords.RootGuidOf(record),
                                    record.State == MediaState.ActiveAndComplete)
            {
                Hash = record.ImportHash,
                PatientGuid = GetPatientGuid(record.PatientKey, patientGuids),
                CreationTimeStamp = record.CreationTimeStamp,
                DateCreated = record.InsertionTimeStamp,
                DateUpdated = record.MediaModified ?? record.InsertionTimeStamp,
                AnatomicRegions = ClassicRegionCollection.SafeDeserialize(record.AnatomicRegions).ToList(),
                IsOutsourced = record.IsOutsourced(),
                OutsourcingInfo = new MediaOutsourcingInfo(record.OutsourcingVolume, record.OutsourcedFile, record.FilePath, record.OutsourcedDate),
                WasCreatedOnSite = record.WasCreatedOnSite,
                PreviewImagePath = record.PreviewFilePath,
                IsHidden = record.IsHidden,
                IsDeleted = record.IsDeleted,
                IsInitial = record.IsInitial,
                InsertionTimeStamp = record.InsertionTimeStamp
            };
        }

        private Guid? GetPatientGuid(int? patientKey, IDictionary<int, Guid?> patientGuids)
        {
            // Records without patient key get no patient guid and cost no lookup.
            if (!patientKey.HasValue)
            {
                return null;
            }

            if (!patientGuids.TryGetValue(patientKey.Value, out var patientGuid))
            {
                // A key with no patient is cached as null as well, so it is looked up only once
                // per set.
                patientGuid = _patientDataService.GetByKey(patientKey.Value)?.Guid;
                patientGuids[patientKey.Value] = patientGuid;
            }

            return patientGuid;
        }
    }
}
