using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace VelnoLin.Business.Provisioning.Configuration
{
    /// <summary>
    /// The configuration section "PopulateMediaShareStep": the free disk space a media share needs (in GB) and the
    /// folder lists that populating the media shares uses, e.g.
    /// &lt;PopulateMediaShareStep mediaShareRequiredFreeDiskSpace="10"&gt;
    ///   &lt;secureShareMandatoryFolderList&gt;&lt;add pattern="Configuration"/&gt;&lt;/secureShareMandatoryFolderList&gt;
    /// &lt;/PopulateMediaShareStep&gt;.
    /// </summary>
    public class PopulateMediaShareStepSection : ConfigurationSection
    {
        public const string SectionName = "PopulateMediaShareStep";

        /// <summary>The registered section, or null when the configuration has none.</summary>
        public static PopulateMediaShareStepSection Settings => ConfigurationManager.GetSection(SectionName) as PopulateMediaShareStepSection;

        [ConfigurationProperty("mediaShareRequiredFreeDiskSpace", IsRequired = false)]
        public double? MediaShareRequiredFreeDiskSpace => (double?)this["mediaShareRequiredFreeDiskSpace"];

        [ConfigurationProperty("publicShareFolderBlackList", IsRequired = false)]
        public MatchPatternCollection PublicShareFolderBlackList => NullIfAbsent((MatchPatternCollection)this["publicShareFolderBlackList"]);

        [ConfigurationProperty("secureShareMoveFolderBlackList", IsRequired = false)]
        public MatchPatternCollection SecureShareMoveFolderBlackList => NullIfAbsent((MatchPatternCollection)this["secureShareMoveFolderBlackList"]);

        [ConfigurationProperty("secureShareMandatoryFolderList", IsRequired = false)]
        public MatchPatternCollection SecureShareMandatoryFolderList => NullIfAbsent((MatchPatternCollection)this["secureShareMandatoryFolderList"]);

        private static MatchPatternCollection NullIfAbsent(MatchPatternCollection collection)
        {
            return collection != null && collection.ElementInformation.IsPresent ? collection : null;
        }
    }

    /// <summary>
    /// A list of folder names or wildcard patterns (&lt;add pattern="P_*"/&gt;).
    /// </summary>
    public class MatchPatternCollection : ConfigurationElementCollection
    {
        public IEnumerable<string> MatchPatterns => this.Cast<MatchPatternElement>().Select(element => element.Pattern);

        protected override ConfigurationElement CreateNewElement()
        {
            return new MatchPatternElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((MatchPatternElement)element).Pattern;
        }
    }

    public class MatchPatternElement : ConfigurationElement
    {
        [ConfigurationProperty("pattern", IsRequired = true, IsKey = true)]
        public string Pattern => (string)this["pattern"];
    }
}
