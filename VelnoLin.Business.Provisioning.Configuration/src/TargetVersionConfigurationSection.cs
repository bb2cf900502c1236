using System;
using System.Configuration;

namespace VelnoLin.Business.Provisioning.Configuration
{
    /// <summary>
    /// The "targetVersion" configuration section: the product package and version this
    /// installation targets, as installation writes it, e.g.
    /// <c>&lt;targetVersion package="..." packageId="{guid}" version="4.3.1.0" versionId="{guid}" /&gt;</c>.
    /// </summary>
    public class TargetVersionConfigurationSection : ConfigurationSection
    {
        public const string SectionName = "targetVersion";

        /// <summary>The section of the application configuration; null if the application has none.</summary>
        public static TargetVersionConfigurationSection GetInstance()
        {
            return ConfigurationManager.GetSection(SectionName) as TargetVersionConfigurationSection;
        }

        [ConfigurationProperty("package", IsRequired = true)]
        public string Package => (string)this["package"];

        [ConfigurationProperty("packageId", IsRequired = true)]
        public Guid PackageId => (Guid)this["packageId"];

        [ConfigurationProperty("version", IsRequired = true)]
        public string Version => (string)this["version"];

        [ConfigurationProperty("versionId", IsRequired = true)]
        public Guid VersionId => (Guid)this["versionId"];
    }
}
