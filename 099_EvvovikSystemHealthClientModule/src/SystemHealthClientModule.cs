/*
 * Registers the health window scope, view, model, monitor and service client in the container,
 * then at startup resolves the window scope and registers a hidden command bound to Shift+F9. The
 * command's first run resolves and starts the monitor, so monitoring begins on first use rather
 * than at startup. Every run then shows or activates the window. Shutdown disposes the monitor if
 * one was started.
 */
using System.Windows.Input;
using Evvovik.SystemHealth.ClientModule.Models;
using Evvovik.SystemHealth.ClientModule.RestClients;
using Evvovik.SystemHealth.ClientModule.Views;
using VelnoLin.Tools.Commands;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Context;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Commands.Contracts;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;

namespace Evvovik.SystemHealth.ClientModule;

[OwsModule(ModuleName = "Evvovik.SystemHealth.ClientModule", IncludeInRoles = "Client",
    DependsOn = new[] { "Business.Sidexis3GApp" })]
public class SystemHealthClientModule : OwsModuleBase
{
    // Set in OnStartUp, so the command's action depends on startup having already run.
    private SystemHealthWindowScope _systemHealthWindowScope;
    // Null until the command first runs, and it stays null if the command never runs, which the
    // null-conditional Dispose in OnShutdown allows for.
    private ClientSystemHealthMonitor _systemHealthMonitor;

    public override void OnPreInitialization(IOwsContainer container)
    {
        //// Container Registration
        container.RegisterSingletonInstance<SystemHealthWindowScope>();

        //// Views
        container.Register<SystemHealthView>();

        //// ViewModels
        container.Register<IClientSystemHealthModel, ClientSystemHealthModel>();

        container.RegisterSingletonInstance<ClientSystemHealthMonitor>();
        // The monitor's client factory: a client over the system health service's own configuration.
        container.Register<SystemHealthClient>(new OwsInjectionConstructor(SystemHealthClient.GetConfiguration(), typeof(ILoggerService)));
    }

    public override void OnStartUp(IOwsContainer container)
    {
        _systemHealthWindowScope = container.Resolve<SystemHealthWindowScope>();

        RegisterOpenSystemHealthWindowCommand(container);
    }

    public override void OnShutdown()
    {
        base.OnShutdown();

        _systemHealthMonitor?.Dispose();
        // Clearing the field means a command run after shutdown would resolve and start a monitor
        // again.
        _systemHealthMonitor = null;
    }

    private void RegisterOpenSystemHealthWindowCommand(IOwsContainer container)
    {
        var commandManager = container.Resolve<IOwsCommandManager>();

        var command = commandManager.CreateCommand("OpenSystemHealthWindow", ContextCategory.Hidden, x =>
            {
                // Starting the monitor here rather than in OnStartUp keeps it idle until the user
                // first opens the window.
                if (_systemHealthMonitor == null)
                {
                    _systemHealthMonitor = container.Resolve<ClientSystemHealthMonitor>();

                    _systemHealthMonitor.Start();
                }

                _systemHealthWindowScope.ShowWindow();
            },
            x => true);

        // Shift+F9 triggers the command even though its category is Hidden.
        command.Shortcuts = new IOwsCommandShortcut[] { new OwsCommandShortcut(ModifierKeys.Shift, Key.F9) };
        commandManager.RegisterCommand(command);
    }
}
