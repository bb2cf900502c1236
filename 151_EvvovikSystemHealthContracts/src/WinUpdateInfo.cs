/*
 * Describes one installed Windows update by hotfix ID, descriptive texts, installer and install
 * date.
 */
using System;
using System.Runtime.Serialization;

namespace Evvovik.SystemHealth.Contracts {

    [DataContract]
    public class WinUpdateInfo {
        [DataMember]
        public string HotFixId { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string Caption { get; set; }

        [DataMember]
        public string InstalledBy { get; set; }

        /// <summary>
        /// Non-nullable, so an unset date reads as DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime InstalledOn { get; set; }
    }
}
