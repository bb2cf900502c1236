using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Business.Provisioning.Requests
{
    /// <summary>
    /// The XML configuration files to change and the values to write into each.
    /// </summary>
    public class ModifyXmlConfigurationFilesRequest
    {
        public ModifyXmlConfigurationFilesRequest(IEnumerable<ConfigurationFileDescriptor> configurationFileDescriptors)
        {
            ConfigurationFileDescriptors = configurationFileDescriptors?.ToList() ?? new List<ConfigurationFileDescriptor>();
        }

        public List<ConfigurationFileDescriptor> ConfigurationFileDescriptors { get; }
    }
}
