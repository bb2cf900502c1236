using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Shell.Contracts.ToolsArea;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Shell.Dialog;
using VelnoLin.Shell.Help;
using VelnoLin.Shell.Layout;
using VelnoLin.Shell.Settings;
using VelnoLin.Shell.ToolsArea;
using VelnoLin.Shell.UserInput;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;

namespace VelnoLin.Shell.Registration
{
    /// <summary>
    /// Registers the shell's services for the applications with the shell: one settings manager, layout manager,
    /// help manager, dialog service, user input controller and tools area each, shared by all their users; and the
    /// handler that closes the application on a close request.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Shell)]
    public class ShellBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.RegisterSingletonInstance<ISettingsManager, SettingsManager>();
            container.RegisterSingletonInstance<IUserInputController, UserInputController>();
            container.RegisterSingletonInstance<IAboutDialogRegistrar, AboutDialogRegistrar>();

            // Built by factory so that their optional constructor arguments keep their defaults (the system's
            // handler for help items, the default OK text, the default workspace regions) instead of being asked
            // of the container.
            container.Fluent(config =>
            {
                config.Register<IHelpManager>(() => new HelpManager()).Singleton();
                config.Register<IDialogService>(() => new DialogService()).Singleton();
                config.Register<ILayoutInfoProvider>(() => new LayoutInfoProvider()).Singleton();
                config.Register<ILayoutManager>(() => new LayoutManager(container, container.Resolve<IOwsEventAggregator>(), container.Resolve<IHelpManager>()))
                    .Singleton();

                // One tools area under both roles: what modules register is what the tools area controller lists.
                config.Register(() => new ToolsAreaRepository()).SetRole<IToolsAreaRegistrar>().SetRole<IToolsAreaRepository>().Singleton();
            });
        }

        public override void InitializeComponents(IOwsContainer container)
        {
            // The shell closes the application when asked to, from the start on.
            container.Resolve<AppCloseRequestHandler>();
        }
    }
}
