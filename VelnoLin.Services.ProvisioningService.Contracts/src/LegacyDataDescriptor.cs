using System.Runtime.Serialization;

namespace VelnoLin.Services.ProvisioningService.Contracts
{
    /// <summary>
    /// What the provisioning service knows of the classic (XG) installation the system was migrated from.
    /// </summary>
    [DataContract]
    public class LegacyDataDescriptor
    {
        /// <summary>The name of the classic installation's master (database) station.</summary>
        [DataMember]
        public string MasterStation { get; set; }
    }
}
