/*
 * A device with its identity, status flags and hardware sets; only Name and Location can change
 * after construction.
 */
using System;
using System.Collections.Generic;

namespace VelnoLin.Api.DeviceService.V3.Types
{
    public sealed class DeviceInfo
    {
        public DeviceInfo(Guid guid, string deviceUid, string deviceType, bool isDeleted, bool isActive, IEnumerable<HardwareSetInfo> hardwareSets, string name, string location)
        {
            Guid = guid;
            DeviceUid = deviceUid;
            DeviceType = deviceType;
            IsDeleted = isDeleted;
            // IsDeleted and IsActive are independent flags, and nothing here stops a deleted
            // device from being marked active.
            IsActive = isActive;
            HardwareSets = hardwareSets;
            Name = name;
            Location = location;
        }

        public Guid Guid { get; private set; }
        public string DeviceUid { get; private set; }
        public string DeviceType { get; private set; }
        /// <summary>
        /// This is fixed at construction, so the hardware sets exist first and each links back
        /// later through its own settable Device property.
        /// </summary>
        public IEnumerable<HardwareSetInfo> HardwareSets { get; private set; }
        public bool IsDeleted { get; private set; }
        public bool IsActive { get; private set; }
        public string Name { get; set; }
        public string Location { get; set; }
    }
}
