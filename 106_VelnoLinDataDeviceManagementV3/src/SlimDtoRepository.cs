using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;

namespace VelnoLin.Data.DeviceManagement.V3
{
    /// <summary>
    /// Interacts directly with the data-storage layer.
    /// </summary>
    internal class SlimDtoRepository
    {
        private readonly IDataRepository _dataRepository;

        public SlimDtoRepository(IDataRepository dataRepository)
        {
            _dataRepository = dataRepository;
        }

        /// <summary>
        /// Loads the QualityCheckStandardDto belonging to the given QualityCheckSlimDto.
        /// </summary>
        /// <returns>null if QualityCheckSlimDto has no standard.</returns>
        public QualityCheckStandardDto? TryLoadStandard(QualityCheckSlimDto qualityCheckDto, bool includeDeleted, bool includeInactive)
        {
            // With no StandardId there is nothing to look up, so no query is made.
            if (qualityCheckDto.StandardId == null)
                return null;

            var queryList = new AndQueryList();
            queryList.AddQueryEntry(nameof(DtoBase.Key), qualityCheckDto.StandardId.Value);
            queryList.AddIncludeDeletedAndInactiveFilterCriteria(includeDeleted, includeInactive);

            // Null is also returned when the standard exists but is excluded by the deleted or
            // inactive filter.
            return _dataRepository.Search<QualityCheckStandardDto>(queryList).SingleOrDefault();
        }

        /// <summary>
        /// Loads the DeviceDto belonging to the given HardwareSetSlimDto.
        /// </summary>
        /// <returns>null if HardwareSetSlimDto has no device.</returns>
        public DeviceSlimDto? TryLoadDevice(HardwareSetSlimDto hardwareSetDto, bool includeDeleted, bool includeInactive)
        {
            if (hardwareSetDto.DeviceId == null)
                return null;

            var queryList = new AndQueryList();
            queryList.AddQueryEntry(nameof(DtoBase.Key), hardwareSetDto.DeviceId.Value);
            queryList.AddIncludeDeletedAndInactiveFilterCriteria(includeDeleted, includeInactive);

            // Null is also returned when the device exists but is excluded by the deleted or
            // inactive filter.
            return _dataRepository.Search<DeviceSlimDto>(queryList).SingleOrDefault();
        }

        /// <summary>
        /// Checks if the given HardwareComponentSlimDto is associated with the given HardwareSetSlimDto.
        /// </summary>
        public bool IsAssociatedWith(HardwareSetSlimDto hardwareSetDto, HardwareComponentSlimDto hardwareComponentDto)
        {
            var queryList = new AndQueryList();
            queryList.AddQueryEntry(nameof(HardwareSetHardwareComponentRelationshipDto.HardwareSetId), hardwareSetDto.Key);
            queryList.AddQueryEntry(nameof(HardwareSetHardwareComponentRelationshipDto.HardwareComponentId), hardwareComponentDto.Key);

            return _dataRepository.Search<HardwareSetHardwareComponentRelationshipDto>(queryList).Any();
        }

        /// <summary>
        /// Associates the given HardwareComponentSlimDto with the given HardwareSetSlimDto.
        /// </summary>
        public void AssociateWith(HardwareSetSlimDto hardwareSetDto, HardwareComponentSlimDto hardwareComponentDto)
        {
            var relationship = new HardwareSetHardwareComponentRelationshipDto()
            {
                HardwareSetId = hardwareSetDto.Key,
                HardwareComponentId = hardwareComponentDto.Key
            };

            // A row is inserted without checking for an existing one, so linking the same pair
            // twice leaves two rows, and a later RemoveAssociationBetween for that pair then fails
            // in Single.
            _dataRepository.Insert(relationship);
        }

        /// <summary>
        /// Remove the association of a HardwareComponentSlimDto and a HardwareSetSlimDto.
        /// </summary>
        public void RemoveAssociationBetween(HardwareSetSlimDto hardwareSetDto, HardwareComponentSlimDto hardwareComponentDto)
        {
            var queryList = new AndQueryList();
            queryList.AddQueryEntry(nameof(HardwareSetHardwareComponentRelationshipDto.HardwareSetId), hardwareSetDto.Key);
            queryList.AddQueryEntry(nameof(HardwareSetHardwareComponentRelationshipDto.HardwareComponentId), hardwareComponentDto.Key);

            // Single throws when no link row matches and when more than one matches, so callers
            // should remove only a pair they know is linked exactly once.
            var relationship = _dataRepository.Search<HardwareSetHardwareComponentRelationshipDto>(queryList).Single();
            _dataRepository.Delete(relationship);
        }

        /// <summary>
        /// Loads all HardwareComponentSlimDto associated to the given HardwareSetSlimDto.
        /// </summary>
        public IList<HardwareComponentSlimDto> LoadComponents(HardwareSetSlimDto hardwareSetDto, bool includeDeleted, bool includeInactive)
        {
            var queryList = new AndQueryList();
            // nameof keeps only the member name, so this filters the relationship rows on their
            // HardwareSetId column. Relationship rows are never filtered for deleted or inactive;
            // that filter applies only to the components loaded below.
            queryList.AddQueryEntry(nameof(HardwareSetHardwareComponentRelationshipDto.HardwareSetId), hardwareSetDto.Key);
            var hardwareComponentIds = _dataRepository.Search<HardwareSetHardwareComponentRelationshipDto>(queryList).Select(relationShipDto => relationShipDto.HardwareComponentId).ToList();

            // A set with no link rows returns a new empty list without running the second query.
            if (!hardwareComponentIds.Any())
                return new List<HardwareComponentSlimDto>();

            queryList = new AndQueryList();
            // All linked components are fetched in one InList query. For example, link rows naming
            // components 4 and 9 produce a query for keys {4, 9}, and inactive or deleted ones are
            // then dropped unless requested.
            queryList.AddQueryEntry(nameof(DtoBase.Key), hardwareComponentIds, QueryOperator.InList);
            queryList.AddIncludeDeletedAndInactiveFilterCriteria(includeDeleted, includeInactive);

            return _dataRepository.Search<HardwareComponentSlimDto>(queryList);
        }

        /// <summary>
        /// Loads all HardwareSetSlimDto associated to the given HardwareComponentSlimDto.
        /// </summary>
        public IList<HardwareSetSlimDto> LoadHardwareSets(HardwareComponentSlimDto hardwareComponentDto, bool includeDeleted, bool includeInactive)
        {
            var queryList = new AndQueryList();
            // nameof keeps only the member name, so this filters the relationship rows on their
            // HardwareComponentId column, with no deleted or inactive filter on the links
            // themselves.
            queryList.AddQueryEntry(nameof(HardwareSetHardwareComponentRelationshipDto.HardwareComponentId), hardwareComponentDto.Key);
            var hardwareSetIds = _dataRepository.Search<HardwareSetHardwareComponentRelationshipDto>(queryList).Select(relationShipDto => relationShipDto.HardwareSetId).ToList();

            // A component with no link rows returns a new empty list without running the second
            // query.
            if (!hardwareSetIds.Any())
                return new List<HardwareSetSlimDto>();

            queryList = new AndQueryList();
            queryList.AddQueryEntry(nameof(DtoBase.Key), hardwareSetIds, QueryOperator.InList);
            queryList.AddIncludeDeletedAndInactiveFilterCriteria(includeDeleted, includeInactive);

            return _dataRepository.Search<HardwareSetSlimDto>(queryList);
        }

        /// <summary>
        /// Loads all media belonging to the given quality check.
        /// </summary>
        public IList<MediaBaseSlimDto> LoadMedia(QualityCheckSlimDto qualityCheckDto, bool includeDeleted)
        {
            var queryList = new AndQueryList();
            queryList.AddQueryEntry(nameof(MediaBaseQualityCheckRelationshipDto.QualityCheckId), qualityCheckDto.Key);
            // nameof yields "QualityCheckId", so this matches the relationship rows pointing at
            // this check.
            var mediaIds = _dataRepository.Search<MediaBaseQualityCheckRelationshipDto>(queryList).Select(relationShipDto => relationShipDto.MediaBaseId).ToList();

            // A check with no media returns a new empty list without running the second query.
            if (!mediaIds.Any())
                return new List<MediaBaseSlimDto>();

            queryList = new AndQueryList();
            queryList.AddQueryEntry(nameof(DtoBase.Key), mediaIds, QueryOperator.InList);
            // Media are filtered only on deletion; there is no inactive criterion for them here.
            queryList.AddIncludeDeletedFilterCriteria(includeDeleted);

            return _dataRepository.Search<MediaBaseSlimDto>(queryList);
        }

        /// <summary>
        /// Loads all QualityCheckSlimDto belonging to the given HardwareSetSlimDto.
        /// </summary>
        public IList<QualityCheckSlimDto> LoadQualityChecks(HardwareSetSlimDto hardwareSetDto, bool includeDeleted)
        {
            var queryList = new AndQueryList().AddIncludeDeletedFilterCriteria(includeDeleted);
            queryList.AddQueryEntry(nameof(QualityCheckSlimDto.HardwareSetId), hardwareSetDto.Key);

            return _dataRepository.Search<QualityCheckSlimDto>(queryList);
        }

        public IList<QualityCheckSlimDto> LoadAllConstancyQualityChecks(bool includeDeleted)
        {
            var queryList = new AndQueryList().AddIncludeDeletedFilterCriteria(includeDeleted);
            // A constancy check names its acceptance check in AcceptanceQualityCheckId, so this
            // returns every check that has a parent.
            queryList.AddQueryEntry(nameof(QualityCheckSlimDto.AcceptanceQualityCheckId), null, QueryOperator.IsNotNull);

            return _dataRepository.Search<QualityCheckSlimDto>(queryList);
        }

        public IList<QualityCheckSlimDto> LoadAllAcceptanceQualityChecks(bool includeDeleted)
        {
            var queryList = new AndQueryList().AddIncludeDeletedFilterCriteria(includeDeleted);
            // A check without an AcceptanceQualityCheckId is an acceptance check; this is the
            // exact complement of LoadAllConstancyQualityChecks for the same includeDeleted.
            queryList.AddQueryEntry(nameof(QualityCheckSlimDto.AcceptanceQualityCheckId), null, QueryOperator.IsNull);

            return _dataRepository.Search<QualityCheckSlimDto>(queryList);
        }

        public IList<QualityCheckSlimDto> LoadAcceptanceQualityChecks(HardwareSetSlimDto hardwareSetDto, bool includeDeleted)
        {
            var queryList = new AndQueryList().AddIncludeDeletedFilterCriteria(includeDeleted);
            queryList.AddQueryEntry(nameof(QualityCheckSlimDto.HardwareSetId), hardwareSetDto.Key);
            // Both criteria are ANDed, so only checks on this set that have no parent are
            // returned.
            queryList.AddQueryEntry(nameof(QualityCheckSlimDto.AcceptanceQualityCheckId), null, QueryOperator.IsNull);

            return _dataRepository.Search<QualityCheckSlimDto>(queryList);
        }

        /// <summary>
        /// Loads the QualityCheckSlimDto that is the parent of the given QualityCheckSlimDto.
        /// </summary>
        public QualityCheckSlimDto? TryLoadParent(QualityCheckSlimDto qualityCheckDto, bool includeDeleted)
        {
            // A check without AcceptanceQualityCheckId has no parent, so no query is made.
            if (qualityCheckDto.AcceptanceQualityCheckId == null)
                return null;

            var queryList = new AndQueryList();
            queryList.AddQueryEntry(nameof(DtoBase.Key), qualityCheckDto.AcceptanceQualityCheckId.Value);
            queryList.AddIncludeDeletedFilterCriteria(includeDeleted);

            // SingleOrDefault returns null when the parent is missing or filtered out as deleted,
            // and throws if more than one row shares the key.
            return _dataRepository.Search<QualityCheckSlimDto>(queryList).SingleOrDefault();
        }

        /// <summary>
        /// Loads all QualityCheckSlimDto that are children of the given QualityCheckSlimDto.
        /// </summary>
        public IList<QualityCheckSlimDto> LoadChildren(QualityCheckSlimDto qualityCheckDto, bool includeDeleted)
        {
            var queryList = new AndQueryList();
            // Children are the checks whose AcceptanceQualityCheckId equals this check's Key, the
            // reverse of TryLoadParent.
            queryList.AddQueryEntry(nameof(qualityCheckDto.AcceptanceQualityCheckId), qualityCheckDto.Key);
            queryList.AddIncludeDeletedFilterCriteria(includeDeleted);

            return _dataRepository.Search<QualityCheckSlimDto>(queryList);
        }

        /// <summary>
        /// Loads the HardwareSetSlimDto belonging to the given QualityCheckSlimDto.
        /// </summary>
        /// <returns>null if QualityCheckSlimDto has no hardware set.</returns>
        public HardwareSetSlimDto? TryLoadHardwareSet(QualityCheckSlimDto qualityCheckDto, bool includeDeleted, bool includeInactive)
        {
            if (qualityCheckDto.HardwareSetId == null)
                return null;

            var queryList = new AndQueryList();
            queryList.AddQueryEntry(nameof(DtoBase.Key), qualityCheckDto.HardwareSetId.Value);
            queryList.AddIncludeDeletedAndInactiveFilterCriteria(includeDeleted, includeInactive);

            // Null is also returned when the hardware set exists but is excluded by the deleted or
            // inactive filter.
            return _dataRepository.Search<HardwareSetSlimDto>(queryList).SingleOrDefault();
        }

        /// <summary>
        /// Loads all HardwareSetSlimDto associated to the given DeviceSlimDto.
        /// </summary>
        public IList<HardwareSetSlimDto> LoadHardwareSets(DeviceSlimDto deviceDto, bool includeDeleted, bool includeInactive)
        {
            var queryList = new AndQueryList();
            // Hardware sets point to their device directly through DeviceId, so no relationship
            // table is involved, unlike the component overload.
            queryList.AddQueryEntry(nameof(HardwareSetSlimDto.DeviceId), deviceDto.Key);
            queryList.AddIncludeDeletedAndInactiveFilterCriteria(includeDeleted, includeInactive);

            return _dataRepository.Search<HardwareSetSlimDto>(queryList);
        }
    }
}
