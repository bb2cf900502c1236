using System.Configuration;

namespace VelnoLin.Services.Core
{
    /// <summary>
    /// The "serviceConfiguration" configuration section: the base URL of each service group, as
    /// installation writes it into ServiceConfiguration.config, e.g.
    /// <c>&lt;serviceConfiguration&gt;&lt;serviceGroups&gt;&lt;add name="AppServices" baseUrl="http://srv:port/..." /&gt;&lt;/serviceGroups&gt;&lt;/serviceConfiguration&gt;</c>.
    /// </summary>
    public class ServiceConfigurationSection : ConfigurationSection
    {
        public const string SectionName = "serviceConfiguration";

        [ConfigurationProperty("serviceGroups")]
        [ConfigurationCollection(typeof(ServiceGroupElement))]
        public ServiceGroupElementCollection ServiceGroups => (ServiceGroupElementCollection)this["serviceGroups"];
    }

    /// <summary>One service group: its name and the base URL its services are reached under.</summary>
    public class ServiceGroupElement : ConfigurationElement
    {
        [ConfigurationProperty("name", IsRequired = true, IsKey = true)]
        public string Name => (string)this["name"];

        [ConfigurationProperty("baseUrl", IsRequired = true)]
        public string BaseUrl => (string)this["baseUrl"];
    }

    public class ServiceGroupElementCollection : ConfigurationElementCollection
    {
        /// <summary>The group named <paramref name="name"/>, or null.</summary>
        public new ServiceGroupElement this[string name] => (ServiceGroupElement)BaseGet(name);

        protected override ConfigurationElement CreateNewElement()
        {
            return new ServiceGroupElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((ServiceGroupElement)element).Name;
        }
    }
}
