using System.Linq;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Tools.Configuration;
using VelnoLin.Tools.Configuration.Contracts;
using Xunit;

namespace Framework.Tests
{
    /// <summary>
    /// Without roles the mapping applies to every role, so both GetMappings tests expect it.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Data)]
    public class DataMappingForAllRoles : OwsBootstrapperConfigurationBase
    {
    }

    [BootstrapperMapping(ApplicationLayer.Business, RestRole.Client)]
    public class BusinessMappingForClients : OwsBootstrapperConfigurationBase
    {
    }

    [BootstrapperMapping(ApplicationLayer.Business, RestRole.Host)]
    public class BusinessMappingForHosts : OwsBootstrapperConfigurationBase
    {
    }

    /// <summary>
    /// Order -1 puts this mapping first, ahead of the Data layer mapping in the client shell's
    /// expected list.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Shell, RestRole.Client, RestRole.Host, Order = -1)]
    public class ShellMappingFirst : OwsBootstrapperConfigurationBase
    {
    }

    [BootstrapperMapping(ApplicationLayer.PresentationAndRendering, RestRole.PreviewImageGen)]
    public class RenderingMappingForPreviews : OwsBootstrapperConfigurationBase
    {
    }

    /// <summary>A configuration without the mapping attribute is no mapping.</summary>
    public class UnmarkedConfiguration : OwsBootstrapperConfigurationBase
    {
    }

    public class RegistrationTests
    {
        /// <summary>
        /// Only this test assembly is scanned, so the classes above are the only candidates; a new
        /// factory is made on every access.
        /// </summary>
        private static BootstrapperConfigurationFactory Factory => new BootstrapperConfigurationFactory(new[] { typeof(RegistrationTests).Assembly });

        [Fact]
        public void GetMappings_ForAClientShell_GivesTheClientsAndAllRolesMappingsOfEveryLayer_InOrder()
        {
            // The shell requirement admits every layer here; the role drops the host-only and
            // preview-only mappings.
            var mappings = Factory.GetMappings(new ClientRoleRequirement(RestRole.Client), new ShellLayerRequirement())
                .Select(m => m.GetType()).ToList();

            Assert.Equal(new[] { typeof(ShellMappingFirst), typeof(DataMappingForAllRoles), typeof(BusinessMappingForClients) }, mappings);
        }

        [Fact]
        public void GetMappings_WithoutTheShell_LeavesTheShellLayerOut()
        {
            var mappings = Factory.GetMappings(new ClientRoleRequirement(RestRole.PreviewImageGen), new PresentationAndRenderingLayerRequirement())
                .Select(m => m.GetType()).ToList();

            Assert.Equal(new[] { typeof(DataMappingForAllRoles), typeof(RenderingMappingForPreviews) }, mappings);
        }

        [Fact]
        public void RestRoleProvider_ReadsTheRoleOfTheServiceConsumerSection()
        {
            // App.config: <serviceConsumer OwsServer="server01" OwsRestRole="Client" ... />
            Assert.Equal(OwsRestRole.OwsRestRoles.Client, RestRoleProvider.Role);
            // These values come from the test project's App.config, so changing that section
            // changes these expectations.
            var configuration = ServiceConsumerConfiguration.GetInstance();
            Assert.Equal("server01", configuration.Server);
            Assert.Equal(8443, configuration.SecuredAppServicesPort);
        }
    }
}
