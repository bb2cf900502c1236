/*
 * Describes one drive's free and total space, its free-space health level and which data it hosts,
 * as a data contract listed in server reports.
 */
using System.Runtime.Serialization;

namespace Evvovik.SystemHealth.Contracts {

    [DataContract]
    public class PartitionInfo {
        [DataMember]
        public string Drive { get; set; }

        [DataMember]
        public ulong? FreeDiskSpace { get; set; }

        /// <summary>
        /// Not nullable, so an instance whose state was never set carries 0, which is none of
        /// Green, Yellow or Red.
        /// </summary>
        [DataMember]
        public EnumSystemHealthState FreeDiskSpaceHealthState { get; set; }

        [DataMember]
        public ulong? TotalDiskSpace { get; set; }

        [DataMember]
        public bool IsUsedForInstallation { get; set; }

        [DataMember]
        public bool IsUsedForPData { get; set; }

        [DataMember]
        public bool IsUsedForSPData { get; set; }
    }
}
