/*
 * Describes a configuration section holding a providers collection and a default provider name;
 * LogService loads this section, instantiates every listed provider and looks up the default by
 * that name.
 */
using System.Configuration;

namespace VelnoLin.Fundamentals.Logging
{
    public class LogServiceSection : ConfigurationSection
    {
        /**
         * Providers [Get]
         *
         * [Access Modifiers: Public]
         * @returns [ProviderSettingsCollection]
         */

        [ConfigurationProperty("providers")]
        public ProviderSettingsCollection Providers
        {
            get { return (ProviderSettingsCollection)base["providers"]; }
        }

        /**
         * DefaultProvider [Get/Set]
         *
         * [Access Modifiers: Public]
         * @returns [string]
         */

        [StringValidator(MinLength = 1)]
        [ConfigurationProperty("defaultProvider", DefaultValue = "Log4netProvider")]
        public string DefaultProvider
        {
            // Falls back to Log4netProvider when the attribute is absent; the validator rejects an
            // empty name.
            get { return (string)base["defaultProvider"]; }
            set { base["defaultProvider"] = value; }
        }
    }
}
