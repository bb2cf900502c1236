using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Business.Provisioning.Requests
{
    /// <summary>
    /// An XML configuration file and the values to write into it, each addressed by an XPath
    /// (the key) to an attribute or element.
    /// </summary>
    public class ConfigurationFileDescriptor
    {
        public ConfigurationFileDescriptor(string filePath, IEnumerable<KeyValuePair<string, string>> values)
        {
            FilePath = filePath;
            Values = values?.ToList() ?? new List<KeyValuePair<string, string>>();
        }

        public string FilePath { get; }

        public List<KeyValuePair<string, string>> Values { get; }
    }
}
