/*
 * Builds the ordered list of bootstrapper configurations for the options manager. Serialization,
 * essential and initialization-service configurations come first, then one role-dependent
 * configuration, and the OptMan options manager configuration is added last.
 */
using System.Collections.Generic;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Common.Registration;
using VelnoLin.Tools.Extensions.Container.Contracts;


namespace SIDEXISNG.BootstrapperConfiguration
{
    public static class BootstrapperOptionsManagerConfigurationFactory
    {
        public static IEnumerable<IOwsBootstrapperConfiguration> GetConfiguration(RestRole restRole)
        {
            List<IOwsBootstrapperConfiguration> bootstrapperConfigurations = new List<IOwsBootstrapperConfiguration>
            {
                new OptMan.SerializationBootstrapperConfiguration(),
                new BootstrapperOptionsManagerEssentialConfiguration(),
                new BootstrapperInitializationServiceConfiguration()
            };

            // Only RestRole.RestClient gets the REST client configuration; any other role value
            // gets the standalone server configuration.
            bootstrapperConfigurations.Add(restRole == RestRole.RestClient ? new BootstrapperRestClientConfiguration() : new BootstrapperStandaloneServerConfiguration());

            bootstrapperConfigurations.Add(new OptMan.BootstrapperOptionsManagerConfiguration());

            return bootstrapperConfigurations;
        }
    }
}
