/*
 * Describes one configured plugin by its required name and guid attributes, both read back as
 * strings; the guid is parsed only later, when identifiers are built.
 */
using System.Configuration;

namespace Evvovik.SidexisXGStub.RenbeDex.Configuration
{
    public class PluginConfigurationElement : ConfigurationElement
    {
        [ConfigurationProperty("name", IsRequired = true)]
        public string Name
        {
            get => (string)this["name"];
        }
        
        [ConfigurationProperty("guid", IsRequired = true)]
        public string Guid
        {
            get => (string)this["guid"];
        }
    }
}
