/*
 * Describes one physical disk by name, optional size, EnumDiskState status and media presence.
 */
using System.Runtime.Serialization;

namespace Evvovik.SystemHealth.Contracts {

    [DataContract]
    public class StorageInfo {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public ulong? Size { get; set; }

        /// <summary>
        /// Defaults to 0, which matches no EnumDiskState member.
        /// </summary>
        [DataMember]
        public EnumDiskState DiskState { get; set; }

        [DataMember]
        public bool MediaLoaded { get; set; }
    }
}
