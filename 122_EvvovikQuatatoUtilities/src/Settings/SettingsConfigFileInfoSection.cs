/*
 * Defines a configuration section with an optional fileName attribute that falls back to a
 * built-in default name when the attribute is omitted, read and written through the base indexer.
 */
namespace Evvovik.Quatato.Utilities.Settings
{
    using System.Configuration;

    public class SettingsConfigFileInfoSection : ConfigurationSection
    {
        [ConfigurationProperty("fileName", IsRequired=false, DefaultValue="Evvovik.Settings.config")]
        public string FileName
        {
            get
            {
                return (string) base["fileName"];
            }
            set
            {
                base["fileName"] = value;
            }
        }
    }
}
