/*
 * A hardware component with a serial number, a type and status flags, listing the hardware sets it
 * belongs to. Unlike DeviceInfo, all properties are writable, and the empty constructor lets it be
 * created bare and filled in through setters.
 */
using System;
using System.Collections.Generic;

namespace VelnoLin.Api.DeviceService.V3.Types
{
    public sealed class HardwareComponentInfo
    {
        public HardwareComponentInfo()
        {

        }

        public HardwareComponentInfo(Guid guid, string name, string serialNumber, string componentType, bool isDeleted, bool isActive, IEnumerable<HardwareSetInfo> hardwareSets)
        {
            Guid = guid;
            Name = name;
            SerialNumber = serialNumber;
            ComponentType = componentType;
            IsDeleted = isDeleted;
            IsActive = isActive;
            HardwareSets = hardwareSets;
        }

        public Guid Guid { get; set; }
        public string Name { get; set; }
        public string SerialNumber { get; set; }
        public string ComponentType { get; set; }
        /// <summary>
        /// The reverse of HardwareSetInfo.HardwareComponents; nothing here keeps the two lists
        /// consistent.
        /// </summary>
        public IEnumerable<HardwareSetInfo> HardwareSets { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsActive { get; set; }
    }
}
