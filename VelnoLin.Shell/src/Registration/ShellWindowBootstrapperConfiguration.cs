using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;

namespace VelnoLin.Shell.Registration
{
    /// <summary>
    /// Registers the factory of the shell window, which the bootstrapper creates as the application's main window.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Shell)]
    public class ShellWindowBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.RegisterSingletonInstance<IShellFactory, ShellWindowFactory>();
        }
    }

    /// <summary>
    /// Creates the <see cref="ShellWindow"/> over the shell's layout manager, the region adapter mappings of the
    /// start's configurations and the shell's user input controller.
    /// </summary>
    public class ShellWindowFactory : IShellFactory
    {
        private readonly ILayoutManager _layoutManager;
        private readonly IOwsRegionAdapterMappings _regionAdapterMappings;
        private readonly IUserInputController _userInputController;

        public ShellWindowFactory(ILayoutManager layoutManager, IOwsRegionAdapterMappings regionAdapterMappings, IUserInputController userInputController)
        {
            _layoutManager = layoutManager;
            _regionAdapterMappings = regionAdapterMappings;
            _userInputController = userInputController;
        }

        public object CreateShell()
        {
            return new ShellWindow(_layoutManager, _regionAdapterMappings, _userInputController);
        }
    }
}
