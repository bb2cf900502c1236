/*
 * Builds the fixed set of bootstrapper configurations for the migration tool, pairing three
 * configurations from the shared registration library with this program's own
 * PrivateBootstrapperConfiguration.
 */
using System.Collections.Generic;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace ConfigMigration.Bootstrapper
{
    /// <summary>
    /// Factory to build bootstrapper configuration
    /// </summary> 
    public static class BootstrapperConfigMigrationFactory
    {
        /// <summary>
        /// Get configuration from base library
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<IOwsBootstrapperConfiguration> GetConfiguration()
        {
            // Each call builds a new list, so a caller may change the returned collection without
            // affecting later calls; PrivateBootstrapperConfiguration is placed last.
            var bootstrapperConfigurations = new List<IOwsBootstrapperConfiguration>
            {
                new PrivateEssentialBootstrapperConfiguration(),
                new BootstrapperInitializationServiceConfiguration(),
                new BootstrapperRestClientConfiguration(),
                new PrivateBootstrapperConfiguration()
            };

            return bootstrapperConfigurations;
        }
    }
}
