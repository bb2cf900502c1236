/*
 * Configuration section with a single boolean attribute, IsIntegrationTest, which the constructor
 * sets to false.
 */
using System.Configuration;

namespace Evvovik.Exposure.Client
{
    public class ExposureConfiguration : ConfigurationSection
    {
        public ExposureConfiguration()
        {
            IsIntegrationTest = false;
        }

        [ConfigurationProperty("IsIntegrationTest")]
        public bool IsIntegrationTest
        {
            get => (bool)this["IsIntegrationTest"];

            set => this["IsIntegrationTest"] = value;
        }
    }
}
