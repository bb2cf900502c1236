/*
 * A hardware set linking one device, its components and its acceptance quality checks, the hub of
 * this object graph. The empty constructor and public setters let a set be created first and wired
 * up later. This closes the cycle with DeviceInfo, whose hardware-set list is fixed at
 * construction.
 */
using System;
using System.Collections.Generic;

namespace VelnoLin.Api.DeviceService.V3.Types
{
    public sealed class HardwareSetInfo
    {
        public HardwareSetInfo()
        {

        }

        public HardwareSetInfo(Guid guid, string name, bool isDeleted, bool isActive, DeviceInfo device, IEnumerable<HardwareComponentInfo> hardwareComponents, IEnumerable<AcceptanceQualityCheckInfo> qualityChecks, int? hardwareSetType, string hardwareSetUId)
        {
            Guid = guid;
            Name = name;
            IsDeleted = isDeleted;
            IsActive = isActive;
            Device = device;
            HardwareComponents = hardwareComponents;
            QualityChecks = qualityChecks;
            HardwareSetType = hardwareSetType;
            HardwareSetUId = hardwareSetUId;
        }

        public Guid Guid { get; set; }
        public string Name { get; set; }
        public bool IsDeleted { get; set; }
        public DeviceInfo Device { get; set; }
        public IEnumerable<HardwareComponentInfo> HardwareComponents { get; set; }
        public IEnumerable<AcceptanceQualityCheckInfo> QualityChecks { get; set; }
        /// <summary>
        /// Nullable, so a set may have no type at all.
        /// </summary>
        public int? HardwareSetType { get; set; }
        public string HardwareSetUId { get; set; }
        public bool IsActive { get; set; }
    }
}
