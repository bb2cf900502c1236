using System;
using System.Configuration;

namespace VelnoLin.Business.Provisioning.Configuration
{
    /// <summary>
    /// The configuration section listing the versions provisioning supports as previous installations:
    /// &lt;supportedVersions tenant="..."&gt;&lt;add package="..." packageId="..." version="..." versionId="..."/&gt;&lt;/supportedVersions&gt;.
    /// </summary>
    public class SupportedVersionsConfigurationSection : ConfigurationSection
    {
        public const string SectionName = "supportedVersions";

        /// <summary>
        /// The "as" cast gives null when the section is not declared or is declared with another
        /// type, so callers must check for null.
        /// </summary>
        public static SupportedVersionsConfigurationSection GetInstance()
        {
            return ConfigurationManager.GetSection(SectionName) as SupportedVersionsConfigurationSection;
        }

        [ConfigurationProperty("tenant", IsRequired = false)]
        public string Tenant => (string)this["tenant"];

        /// <summary>
        /// The empty name with IsDefaultCollection lets the add elements sit directly under
        /// supportedVersions, without a wrapper element.
        /// </summary>
        [ConfigurationProperty("", IsDefaultCollection = true)]
        public SupportedVersionElementCollection Versions => (SupportedVersionElementCollection)this[""];
    }

    public class SupportedVersionElementCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new SupportedVersionElement();
        }

        /// <summary>
        /// Entries are keyed by versionId, so each versionId must be unique within the section.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((SupportedVersionElement)element).VersionId;
        }
    }

    public class SupportedVersionElement : ConfigurationElement
    {
        [ConfigurationProperty("package", IsRequired = true)]
        public string Package => (string)this["package"];

        [ConfigurationProperty("packageId", IsRequired = true)]
        public Guid PackageId => (Guid)this["packageId"];

        [ConfigurationProperty("version", IsRequired = true)]
        public string Version => (string)this["version"];

        [ConfigurationProperty("versionId", IsRequired = true, IsKey = true)]
        public Guid VersionId => (Guid)this["versionId"];
    }
}
