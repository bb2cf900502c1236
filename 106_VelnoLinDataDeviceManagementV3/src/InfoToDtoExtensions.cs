/*
 * Turns the API's new-item info objects into slim DTOs ready for storage, giving each a freshly
 * generated Guid and marking it active. Parent links such as device, hardware set, acceptance
 * check and standard come in as separate id arguments rather than from the info objects. Quality
 * checks also get the current local time as their creation date.
 */
using System;
using VelnoLin.Api.DeviceService.V3.Types;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.DeviceManagement.V3
{
    internal static class InfoToDtoExtensions
    {
        /// <summary>
        /// Only the device's own fields are copied; no parent id is set.
        /// </summary>
        public static DeviceSlimDto Map(this NewDeviceInfo newDeviceInfo)
        {
            return new DeviceSlimDto()
            {
                Guid = Guid.NewGuid(),
                DeviceUid = newDeviceInfo.DeviceUid,
                IsActive = true,
                DeviceType = newDeviceInfo.DeviceType,
                Name = newDeviceInfo.Name,
                Location = newDeviceInfo.Location
            };
        }

        /// <summary>
        /// A null deviceId leaves the hardware set without a device link.
        /// </summary>
        public static HardwareSetSlimDto Map(this NewHardwareSetInfo newHardwareSetInfo, int? deviceId)
        {
            return new HardwareSetSlimDto()
            {
                Guid = Guid.NewGuid(),
                IsActive = true,
                Name = newHardwareSetInfo.Name,
                DeviceId = deviceId,
                HardwareSetType = newHardwareSetInfo.HardwareSetType,
                HardwareSetUId = newHardwareSetInfo.HardwareSetUId
            };
        }

        /// <summary>
        /// No parent id is assigned here, only the component's own fields.
        /// </summary>
        public static HardwareComponentSlimDto Map(this NewHardwareComponentInfo newHardwareComponentInfo)
        {
            return new HardwareComponentSlimDto()
            {
                Guid = Guid.NewGuid(),
                IsActive = true,
                Name = newHardwareComponentInfo.Name,
                SerialNumber = newHardwareComponentInfo.SerialNumber,
                ComponentType = newHardwareComponentInfo.ComponentType
            };
        }

        /// <summary>
        /// A constancy check must reference an acceptance check, since that id is not nullable, and
        /// keeps the interval from its info; no hardware set id is set.
        /// </summary>
        public static QualityCheckSlimDto Map(this NewConstancyQualityCheckInfo newConstancyQualityCheckInfo, int acceptanceQualityCheckId, int? standardId)
        {
            return new QualityCheckSlimDto()
            {
                Guid = Guid.NewGuid(),
                IsActive = true,
                CreationDate = DateTime.Now,
                Description = newConstancyQualityCheckInfo.Description,
                Interval = newConstancyQualityCheckInfo.Interval,
                StandardId = standardId,
                Comment = newConstancyQualityCheckInfo.Comment,
                AcceptanceQualityCheckId = acceptanceQualityCheckId
            };
        }

        /// <summary>
        /// An acceptance check links to a hardware set instead, gets an explicitly null interval
        /// and no acceptance check id.
        /// </summary>
        public static QualityCheckSlimDto Map(this NewAcceptanceQualityCheckInfo newAcceptanceQualityCheckInfo, int? hardwareSetId, int? standardId)
        {
            return new QualityCheckSlimDto()
            {
                Guid = Guid.NewGuid(),
                IsActive = true,
                CreationDate = DateTime.Now,
                Description = newAcceptanceQualityCheckInfo.Description,
                HardwareSetId = hardwareSetId,
                Interval = null,
                StandardId = standardId,
                Comment = newAcceptanceQualityCheckInfo.Comment
            };
        }
    }
}
