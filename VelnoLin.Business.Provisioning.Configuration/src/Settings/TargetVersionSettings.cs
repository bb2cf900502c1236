using System;

namespace VelnoLin.Business.Provisioning.Configuration.Settings
{
    /// <summary>
    /// The product package and version an installation targets: names for display and logs, ids
    /// for the provisioning service's lookups.
    /// </summary>
    public class TargetVersionSettings
    {
        public string Package { get; set; }

        public Guid PackageId { get; set; }

        /// <summary>Version text such as "4.3.1.0".</summary>
        public string Version { get; set; }

        public Guid VersionId { get; set; }
    }
}
