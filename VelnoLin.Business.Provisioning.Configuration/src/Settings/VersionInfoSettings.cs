using System.Collections.Generic;

namespace VelnoLin.Business.Provisioning.Configuration.Settings
{
    /// <summary>
    /// The version provisioning installs and the earlier versions it can update or migrate from.
    /// </summary>
    public class VersionInfoSettings : ISettings
    {
        public TargetVersionSettings TargetVersion { get; set; }

        public string Tenant { get; set; }

        public List<TargetVersionSettings> SupportedVersions { get; set; } = new List<TargetVersionSettings>();
    }
}
