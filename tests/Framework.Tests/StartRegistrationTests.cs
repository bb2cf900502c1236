using System;
using System.Linq;
using VelnoLin.Common.Registration;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.Notifications.Standalone;
using VelnoLin.Services.ReadWriteLockService.Client.Registration;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Services.ReadWriteLockService.Registration;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Shell.Registration;
using VelnoLin.Tools.Commands.Registration;
using VelnoLin.Tools.Extensions.Commands.Contracts;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Debugging;
using VelnoLin.Tools.Extensions.Debugging.Contracts;
using Xunit;

namespace Framework.Tests
{
    /// <summary>
    /// The platform registrations of the program's start: the mappings the program folder's assemblies provide for
    /// the requirements the program's configuration factory passes (its role, the shell layer).
    /// </summary>
    public class StartRegistrationTests
    {
        private static BootstrapperConfigurationFactory ProgramFolderFactory => new BootstrapperConfigurationFactory(AppDomain.CurrentDomain.BaseDirectory);

        [Fact]
        public void ClientStart_FindsThePlatformMappings_WhichRegisterWhatTheStartResolves()
        {
            var mappings = ProgramFolderFactory.GetMappings(new ClientRoleRequirement(RestRole.Client), new ShellLayerRequirement()).ToList();
            var types = mappings.Select(m => m.GetType()).ToList();
            Assert.Contains(typeof(DebuggingBootstrapperConfiguration), types);
            Assert.Contains(typeof(LockClientBootstrapperConfiguration), types);
            Assert.Contains(typeof(StandaloneLockServiceBootstrapperConfiguration), types);
            Assert.Contains(typeof(ShellBootstrapperConfiguration), types);
            Assert.Contains(typeof(CommandsBootstrapperConfiguration), types);
            Assert.DoesNotContain(typeof(LockServiceProxyBootstrapperConfiguration), types);

            using (var container = new OwsContainer())
            {
                // What the bootstrapper adapter and the program's standalone configuration register besides.
                container.RegisterSingletonInstance<ILoggerService>(LoggerService.GetInstance());
                container.RegisterSingletonInstance<StandaloneConnector>();
                container.RegisterSingletonInstance<INotificationManager, StandaloneNotificationManager>();
                container.RegisterSingletonInstance<INotificationReceivingManager, StandaloneNotificationReceivingManager>();
                foreach (var mapping in mappings)
                {
                    try
                    {
                        mapping.ConfigureContainer(container);
                    }
                    catch (TypeLoadException) when (Type.GetType("Mono.Runtime") != null)
                    {
                        // Registrations of types derived from WPF classes (frame models, views) cannot load under Mono.
                    }
                }

                // The debug interceptor configuration's registrar is the one debug manager.
                var registrar = container.Resolve<IDebugRegistrar>();
                Assert.Same(container.Resolve<DebugManager>(), registrar);
                var instance = new object();
                registrar.Register(instance, "frame", true);
                Assert.Same(instance, container.Resolve<DebugManager>().GetAliveInstancesThatMustBeDestroyed().Single().Value);

                // The standalone configuration initializes the in-process lock service; the adapter the lock manager.
                var lockService = container.Resolve<ILockService>();
                Assert.Same(lockService, container.Resolve<ILockService>());
                lockService.Initialize("Standalone_LockService");
                Assert.False(lockService.GetIsFaulted());
                var lockManager = container.Resolve<ILockManager>();
                Assert.Same(lockManager, container.Resolve<ILockManager>());

                // The modules' command manager.
                Assert.Same(container.Resolve<IOwsCommandManager>(), container.Resolve<IOwsCommandManager>());

                // The shell's services, one of each (the adapter registers the event aggregator); the dialog service
                // and the user input controller that uses it have WPF signatures, so they are not built here.
                container.RegisterSingletonInstance<IOwsEventAggregator>(new OwsEventAggregator());
                Assert.Same(container.Resolve<ISettingsManager>(), container.Resolve<ISettingsManager>());
                Assert.Same(container.Resolve<ILayoutManager>(), container.Resolve<ILayoutManager>());
                Assert.Same(container.Resolve<IHelpManager>(), container.Resolve<IHelpManager>());
                Assert.True(container.IsTypeRegistered<IDialogService>());
                Assert.True(container.IsTypeRegistered<IUserInputController>());
            }
        }

        [Fact]
        public void HostStart_GetsTheServersLockServiceInsteadOfTheStandaloneOne()
        {
            var types = ProgramFolderFactory.GetMappings(new ClientRoleRequirement(RestRole.Host), new ShellLayerRequirement())
                .Select(m => m.GetType()).ToList();

            Assert.Contains(typeof(LockServiceProxyBootstrapperConfiguration), types);
            Assert.Contains(typeof(LockClientBootstrapperConfiguration), types);
            Assert.DoesNotContain(typeof(StandaloneLockServiceBootstrapperConfiguration), types);
        }
    }
}
