using System;
using System.Linq;
using VelnoLin.Api.DeviceService.V3.Types;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.DeviceManagement.V3
{
    /// <summary>
    /// Maps the stored slim DTOs to the device service's info types. Related records are loaded through the
    /// context's repository, filtered by the two include flags. The context's hops decide which relations are
    /// followed: the record the mapping starts at takes its relations, the records reached from it take only
    /// the ones that lead further away (a device's sets take their components and checks, not the device
    /// again), so no info points back at the one it was reached from.
    /// </summary>
    internal static class DtoToInfoExtensions
    {
        private static readonly Route[] NoHop = new Route[0];

        public static DeviceInfo Map(this DeviceSlimDto dto, MapContext context, bool includeDeleted, bool includeInactive)
        {
            var hardwareSets = context.Matches(NoHop)
                ? context.Repository.LoadHardwareSets(dto, includeDeleted, includeInactive)
                    .Select(hardwareSet => hardwareSet.Map(context.Continue(Route.Device), includeDeleted, includeInactive)).ToList()
                : null;

            return new DeviceInfo(dto.Guid, dto.DeviceUid, dto.DeviceType, dto.IsDeleted, dto.IsActive, hardwareSets, dto.Name, dto.Location);
        }

        public static HardwareSetInfo Map(this HardwareSetSlimDto dto, MapContext context, bool includeDeleted, bool includeInactive)
        {
            var next = context.Continue(Route.HwSet);
            var device = context.Matches(NoHop)
                ? context.Repository.TryLoadDevice(dto, includeDeleted, includeInactive)?.Map(next, includeDeleted, includeInactive)
                : null;
            var followsChildren = context.Matches(NoHop, new[] { Route.Device });
            var components = followsChildren
                ? context.Repository.LoadComponents(dto, includeDeleted, includeInactive).Select(component => component.Map(next, includeDeleted, includeInactive)).ToList()
                : null;
            var qualityChecks = followsChildren
                ? context.Repository.LoadAcceptanceQualityChecks(dto, includeDeleted).FilterDeletedAndInactive(includeDeleted, includeInactive)
                    .Select(qualityCheck => (AcceptanceQualityCheckInfo)qualityCheck.Map(next, includeDeleted, includeInactive)).ToList()
                : null;

            return new HardwareSetInfo(dto.Guid, dto.Name, dto.IsDeleted, dto.IsActive, device, components, qualityChecks, dto.HardwareSetType, dto.HardwareSetUId);
        }

        public static HardwareComponentInfo Map(this HardwareComponentSlimDto dto, MapContext context, bool includeDeleted, bool includeInactive)
        {
            var hardwareSets = context.Matches(NoHop)
                ? context.Repository.LoadHardwareSets(dto, includeDeleted, includeInactive)
                    .Select(hardwareSet => hardwareSet.Map(context.Continue(Route.HwComp), includeDeleted, includeInactive)).ToList()
                : null;

            return new HardwareComponentInfo(dto.Guid, dto.Name, dto.SerialNumber, dto.ComponentType, dto.IsDeleted, dto.IsActive, hardwareSets);
        }

        /// <summary>
        /// An acceptance check (one without a parent check) becomes an <see cref="AcceptanceQualityCheckInfo"/> with
        /// its hardware set and its constancy checks, a constancy check a <see cref="ConstancyQualityCheckInfo"/> with
        /// its parent.
        /// </summary>
        public static QualityCheckInfo Map(this QualityCheckSlimDto dto, MapContext context, bool includeDeleted, bool includeInactive)
        {
            var next = context.Continue(Route.QualityInfo);
            var media = context.Repository.LoadMedia(dto, includeDeleted).Select(Map).ToList();
            var standard = context.Repository.TryLoadStandard(dto, includeDeleted, includeInactive)?.Map();

            if (dto.IsAcceptance())
            {
                var hardwareSet = context.Matches(NoHop)
                    ? context.Repository.TryLoadHardwareSet(dto, includeDeleted, includeInactive)?.Map(next, includeDeleted, includeInactive)
                    : null;
                var children = context.Matches(NoHop, new[] { Route.HwSet }, new[] { Route.Device, Route.HwSet })
                    ? context.Repository.LoadChildren(dto, includeDeleted).FilterDeletedAndInactive(includeDeleted, includeInactive)
                        .Select(child => (ConstancyQualityCheckInfo)child.Map(next, includeDeleted, includeInactive)).ToList()
                    : null;
                return new AcceptanceQualityCheckInfo(dto.Guid, dto.CreationDate, dto.Description, dto.IsDeleted, hardwareSet, children, media, dto.Interval, standard, dto.Comment);
            }

            var parent = context.Matches(NoHop)
                ? (AcceptanceQualityCheckInfo)context.Repository.TryLoadParent(dto, includeDeleted)?.Map(next, includeDeleted, includeInactive)
                : null;
            return new ConstancyQualityCheckInfo(dto.Guid, dto.CreationDate, dto.Description, dto.IsDeleted, parent, media, dto.Interval, standard, dto.Comment);
        }

        public static QualityCheckStandard Map(this QualityCheckStandardDto dto)
        {
            return new QualityCheckStandard(dto.Guid, dto.Name, dto.IsDeleted);
        }

        public static MediaInfo Map(this MediaBaseSlimDto dto)
        {
            return new MediaInfo { MediaGuid = dto.Guid, Name = dto.Name, CreationTimeStamp = dto.CreationTimeStamp };
        }

        /// <summary>
        /// The summary row carries its media; deleted media are left out unless <paramref name="includeDeleted"/>.
        /// </summary>
        public static QualityCheckSummary Map(this QualityCheckSummaryDto dto, bool includeDeleted, bool includeInactive)
        {
            var mediaGuids = (dto.Media ?? Enumerable.Empty<MediaBaseDto>()).FilterDeleted(includeDeleted).Select(media => media.Guid).ToList();
            var standard = dto.StandardGuid.HasValue ? new QualityCheckStandard(dto.StandardGuid.Value, dto.StandardName, false) : null;

            return new QualityCheckSummary(dto.Guid, dto.CreationDate, dto.Description, mediaGuids, dto.IsDeleted, dto.Interval, standard,
                dto.AcceptanceTestGuid, dto.DeviceGuid, dto.HardwareSetGuid, dto.HardwareSetName, dto.DeviceLocation, dto.DeviceName, dto.Comment, dto.HardwareSetType);
        }

        /// <summary>
        /// A check without a parent check is an acceptance check; a constancy check names its acceptance check.
        /// </summary>
        public static bool IsAcceptance(this QualityCheckSlimDto dto) => dto.AcceptanceQualityCheckId == null;
    }
}
