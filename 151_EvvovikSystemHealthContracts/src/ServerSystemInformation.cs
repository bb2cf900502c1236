/*
 * Gathers a server's hardware, utilization, database paths, OS, regional settings and startup time
 * into one WCF data contract, also marked serializable. Disks and partitions travel as nested
 * StorageInfo and PartitionInfo lists, so those contracts serialize along with this one.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Evvovik.SystemHealth.Contracts {

    [MessageContract]
    [Serializable]
    [DataContract]
    public class ServerSystemInformation {
        [DataMember]
        public string MachineName { get; set; }

        [DataMember]
        public string CpuType { get; set; }

        [DataMember]
        public double CpuUtilization { get; set; }

        [DataMember]
        public double RamUtilization { get; set; }

        /// <summary>
        /// Non-nullable, so an unset state defaults to 0, outside Green through Red.
        /// </summary>
        [DataMember]
        public EnumSystemHealthState RamUtilizationHealthState { get; set; }

        [DataMember]
        public bool IsVirtualMachine { get; set; }

        [DataMember]
        public string DBServerName { get; set; }

        [DataMember]
        public string DBLogPath { get; set; }

        [DataMember]
        public string DBDataPath { get; set; }

        [DataMember]
        public string DBTempPath { get; set; }

        [DataMember]
        public string OsVersion { get; set; }

        [DataMember]
        public string OsLastUpdate { get; set; }

        /// <summary>
        /// A single nullable total, whereas the client contract splits startup into several phases.
        /// </summary>
        [DataMember]
        public TimeSpan? TotalStartupTime { get; set; }

        /// <summary>
        /// Neither list has an initializer, so both stay null until assigned, and readers must
        /// allow for that.
        /// </summary>
        [DataMember]
        public List<StorageInfo> HardDisks { get; set; }

        [DataMember]
        public List<PartitionInfo> Partitions { get; set; }

        [DataMember]
        public ulong? RamSize { get; set; }

        [DataMember]
        public bool IsRaidInUse { get; set; }

        /// <summary>
        /// Server-wide flags; each PartitionInfo separately marks whether it holds PData or SPData.
        /// </summary>
        [DataMember]
        public bool IsPDataRemote { get; set; }

        [DataMember]
        public bool IsSPDataRemote { get; set; }

        /// <summary>
        /// Nullable unlike PageFileSize, which is a plain ulong, so zero there cannot be told apart
        /// from not read.
        /// </summary>
        [DataMember]
        public ulong? VirtualMemorySize { get; set; }

        [DataMember]
        public ulong PageFileSize { get; set; }

        [DataMember]
        public string Calendar { get; set; }

        [DataMember]
        public string Language { get; set; }

        [DataMember]
        public string NumberFormat { get; set; }
    }
}
