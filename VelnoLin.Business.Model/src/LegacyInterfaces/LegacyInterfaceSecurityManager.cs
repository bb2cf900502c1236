using System;
using System.Configuration;
using System.Linq;
using VelnoLin.Business.Model.Contracts.LegacyInterfaces;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Business.Model.LegacyInterfaces
{
    /// <summary>
    /// An interface is switched on when the program's setting "EnabledLegacyInterfaces" names it (comma separated,
    /// case ignored); without the setting every interface is off.
    /// </summary>
    public class LegacyInterfaceSecurityManager : ILegacyInterfaceSecurityManager
    {
        public const string SettingKey = "EnabledLegacyInterfaces";

        public bool IsEnabled(Contracts.LegacyInterfaces.LegacyInterfaces legacyInterface)
        {
            var value = ConfigurationManager.AppSettings[SettingKey];
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            return value.Split(',').Select(name => name.Trim())
                .Any(name => string.Equals(name, legacyInterface.ToString(), StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>
    /// Registers the legacy interface switches on the stations and the server.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Business, RestRole.Client, RestRole.Host, RestRole.Service)]
    public class LegacyInterfaceSecurityBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.Fluent(config => config.RegisterType<LegacyInterfaceSecurityManager>().SetRole<ILegacyInterfaceSecurityManager>().Singleton());
        }
    }
}
