/*
 * Holds the Plugin child elements used for the excluded and included plugin lists, creating a
 * PluginConfigurationElement for each entry.
 */
using System.Configuration;

namespace Evvovik.SidexisXGStub.RenbeDex.Configuration
{
    [ConfigurationCollection(typeof(PluginConfigurationElement), CollectionType = ConfigurationElementCollectionType.BasicMap, AddItemName = "Plugin")]
    public class PluginConfigurationCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new PluginConfigurationElement();
        }
        
        protected override object GetElementKey(ConfigurationElement element)
        {
            // Keys on the raw guid string, so one Guid written in different letter case gives two
            // keys here, while PluginIdentifier later treats them as equal.
            return ((PluginConfigurationElement) element).Guid;
        }
    }
}
