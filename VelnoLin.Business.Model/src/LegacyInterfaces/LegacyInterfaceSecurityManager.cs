using System;
using System.Linq;
using System.Xml.Linq;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.Model.Contracts.LegacyInterfaces;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Business.Model.LegacyInterfaces
{
    /// <summary>
    /// The legacy interfaces are switched off in the global setting "LegacyInterfacesConfiguration" (the document the
    /// SIDEXIS link server reads as well): an interface named in its <c>DisabledInterfaces</c> is off, every other is on,
    /// also while no such setting is stored.
    /// </summary>
    public class LegacyInterfaceSecurityManager : ILegacyInterfaceSecurityManager
    {
        public const string SettingName = "LegacyInterfacesConfiguration";

        private readonly IOwsCategorizedConfiguration _configuration;

        public LegacyInterfaceSecurityManager(IOwsCategorizedConfiguration configuration)
        {
            _configuration = configuration;
        }

        public bool IsEnabled(Contracts.LegacyInterfaces.LegacyInterfaces legacyInterface)
        {
            using (var stream = _configuration.TryLoadGlobalConfigurationFor(SettingName))
            {
                if (stream == null)
                {
                    return true;
                }

                var disabled = XDocument.Load(stream).Root?.Elements().Where(element => element.Name.LocalName == "DisabledInterfaces")
                    .SelectMany(element => element.Elements()).Select(element => element.Value.Trim());
                return disabled == null || !disabled.Contains(legacyInterface.ToString(), StringComparer.Ordinal);
            }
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
