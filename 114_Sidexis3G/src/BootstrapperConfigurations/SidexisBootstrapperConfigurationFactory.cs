using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Tools.Configuration;
using VelnoLin.Tools.Configuration.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using System;
using System.Collections.Generic;

namespace Sidexis3G.BootstrapperConfigurations
{
    /// <summary>
    /// Builds the ordered list of bootstrapper configurations for start-up, choosing some by the
    /// station's REST role.
    /// </summary>
    public abstract class SidexisBootstrapperConfigurationFactory
    {
        /// <summary>
        /// Returns all <see cref="IOwsBootstrapperConfiguration"/>s, that must be added to the container <see cref="IOwsContainer"/>.
        /// </summary>
        public static IEnumerable<IOwsBootstrapperConfiguration> GetConfiguration()
        {

            // Turns the OwsRestRoles value into the RestRole used by the mapping requirement and
            // by GetEssentialConfiguration.
            RestRole restRole;
            switch (RestRoleProvider.Role)
            {
                case OwsRestRole.OwsRestRoles.Client:
                    restRole = RestRole.Client;
                    break;
                case OwsRestRole.OwsRestRoles.Host:
                    restRole = RestRole.Host;
                    break;
                // Any role other than Client or Host stops start-up here, before any configuration
                // is built.
                default:
                    throw new Exception("Wrong rest role: " + RestRoleProvider.Role);
            }

            // Serialization is created first and keeps first place in the list. The list order is
            // the order in which the configurations are returned.
            var owsBootstrapperConfigurations = new List<IOwsBootstrapperConfiguration>()
            {
                new SerializationBootstrapperConfiguration()
            };

           // Adds the mappings that match the station's role together with the shell layer.
           owsBootstrapperConfigurations.AddRange( new BootstrapperConfigurationFactory().GetMappings(new ClientRoleRequirement(restRole), new ShellLayerRequirement()));
            owsBootstrapperConfigurations.Add(new BootstrapperDebugInterceptorConfiguration());
            owsBootstrapperConfigurations.Add(new BootstrapperTrayConfiguration());
            owsBootstrapperConfigurations.Add(GetEssentialConfiguration(restRole));
            owsBootstrapperConfigurations.Add(new BootstrapperRegionAdapterMappingConfiguration());
            // The API facades of the WPF application (the common API V2's client facade) in the program's folder.
            owsBootstrapperConfigurations.Add(new BootstrapperApiConfiguration(ModuleExecutionContext.WpfApplication));
            // The API facades of the client application (the planning API V5's facade, the add-ons' host) in the program's folder.
            owsBootstrapperConfigurations.Add(new BootstrapperApiConfiguration(ModuleExecutionContext.ClientApplication));

            return owsBootstrapperConfigurations;
        }

        /// <summary>
        /// Returns the configuration based on the context.
        /// </summary>
        static IOwsBootstrapperConfiguration GetEssentialConfiguration(RestRole restRole)
        {
            // A client gets the standalone essential configuration and a host gets the Sidexis
            // one. Any other role has already thrown, so only these two cases reach here.
            if (restRole == RestRole.Client) return new BootstrapperStandaloneEssentialConfiguration();

            return new BootstrapperSidexisEssentialConfiguration();
        }
    }
}
