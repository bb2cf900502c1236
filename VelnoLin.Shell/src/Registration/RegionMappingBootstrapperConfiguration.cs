using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Layout;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Shell.Registration
{
    /// <summary>
    /// Registers the one region mapping manager of the shell, which follows the modal views of the
    /// shell's user input controller.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Shell)]
    public class RegionMappingBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.RegisterSingletonInstance<IRegionMappingManager, RegionMappingManager>();
        }
    }
}
