using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Evvovik.Business.Provisioning.CommandHandlers.ServerProvisioning;
using Evvovik.Business.Provisioning.Commands.ServerProvisioning;
using Evvovik.Business.Sidexis3GApp.Contracts.License;
using Evvovik.Presentation.Sidexis3GApp;
using Evvovik.Sidexis.Business.Common.Contracts.Installation;
using Evvovik.Sidexis.Business.Common.Installation;
using Evvovik.Sidexis.Business.Common.Workflow;
using VelnoLin.Business.Model.Configuration;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Credentials;
using VelnoLin.Services.NotificationService;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.Notifications.Standalone;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using VelnoLin.Shell.Contracts.Cursors.MouseCursor;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Shell.Registration;
using VelnoLin.Tools;
using VelnoLin.Tools.Commands.Registration;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.License.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Xunit;

namespace Framework.Tests
{
    /// <summary>
    /// The registration-number check as the client's start joins it (this station is a network client, App.config): when
    /// the start is finished it publishes <see cref="LicenseEvents.CheckLicenseEvent"/> (114's App, WPF: read through the
    /// code); the application module registers the licence model, the presentation module builds the dialog's controller,
    /// which asks the shell's input lock for the dialog as a modal view when the model refuses. The dialog view is WPF, so
    /// the lock is recorded here instead of built.
    /// </summary>
    public class LicenseCheckStartTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "LicenseCheckStartTests-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_root)) Directory.Delete(_root, true);
        }

        [Fact]
        public void WithNothingStored_OrANumberTheCheckRejects_TheStartsCheckRefusesAndLocksTheInputForTheDialog()
        {
            Assert.Equal(new[] { (false, true) }, CheckAtTheStart(0));

            // A number the check rejects (its remainder is wrong), stored by provisioning's writer where 126's factory points it:
            // the secure media share's Configuration\Global.
            var command = new SaveLicenseKeyCommand
            {
                LicenseKey = "4126000000", ConfigurationRoot = Directory.CreateDirectory(Path.Combine(_root, "SPDATA", "Configuration", "Global")).FullName,
                ImpersonationUserCredentials = new UserCredentials(Environment.UserName, null)
            };
            new SaveLicenseKeyCommandHandler(LoggerService.GetInstance().GetLogger("Provisioning")).HandleAsync(command, CancellationToken.None).GetAwaiter().GetResult();
            Assert.Equal(new[] { (false, true) }, CheckAtTheStart(4126000000));
        }

        /// <summary>
        /// The locks the check takes (over the shell? keeping the shell?) when the start asks for it, the model having read
        /// the stored number.
        /// </summary>
        private List<(bool Shell, bool KeepShell)> CheckAtTheStart(long storedNumber)
        {
            using (var container = new OwsContainer())
            {
                var locks = new RecordingInputLock();
                container.RegisterSingletonInstance<ILoggerService>(LoggerService.GetInstance());
                container.RegisterSingletonInstance<IOwsEventAggregator>(new OwsEventAggregator());
                container.RegisterSingletonInstance<IUIDispatcherContext>(locks);
                // The store as the program registers it, over the secure media share that MediaShare.config names (a test folder).
                var mediaShareConfig = Path.Combine(Directory.CreateDirectory(_root).FullName, MediaShareConfiguration.FileName);
                File.WriteAllText(mediaShareConfig, $"<RepositoryRoot secUncPath=\"{Path.Combine(_root, "SPDATA")}\" />");
                container.RegisterSingletonInstance<ISecureMediaShare>(SecureMediaShare.FromConfiguration(MediaShareConfiguration.Load(mediaShareConfig)));
                new CategorizedConfigurationBootstrapperConfiguration().ConfigureContainer(container);
                // 114's essential and standalone configurations, the shell's and the commands' configurations.
                container.RegisterSingletonInstance<IInstallationInfoProvider, InstallationInfoProvider>();
                container.RegisterSingletonInstance<IWorkflowManager, WorkflowManager>();
                container.RegisterSingletonInstance<StandaloneConnector>();
                container.RegisterSingletonInstance<INotificationManager, StandaloneNotificationManager>();
                container.RegisterSingletonInstance<INotificationSendingManager, StandaloneNotificationSendingManager>();
                container.RegisterSingletonInstance<INotificationReceivingManager, StandaloneNotificationReceivingManager>();
                new NotificationServiceBootstrapperConfiguration().ConfigureContainer(container);
                new ShellBootstrapperConfiguration().ConfigureContainer(container);
                new CommandsBootstrapperConfiguration().ConfigureContainer(container);
                container.RegisterSingletonInstance<IUserInputController>(locks);

                // 060's module (097 holds a class of the same name, the other version's).
                var applicationModule = Type.GetType("Evvovik.Business.Sidexis3GApp.Sidexis3GApp, Evvovik.Business.Sidexis3GApp", true);
                ((OwsModuleBase)Activator.CreateInstance(applicationModule)).OnPreInitialization(container);
                new Sidexis3GAppPresentationModule().OnInitialization(container);
                container.Resolve<IOwsEventAggregator>().GetEvent<LicenseEvents.CheckLicenseEvent>().Publish("Startup");

                var model = container.Resolve<IRegNoLicenseModel>();
                Assert.Equal(storedNumber, model.TryGetRegistrationNumber());
                Assert.True(model.RegistrationRequired());
                return locks.Locks;
            }
        }

        /// <summary>Records the locks asked for; as the UI thread's context, runs the work at once.</summary>
        private sealed class RecordingInputLock : IUserInputController, IUIDispatcherContext
        {
            public List<(bool Shell, bool KeepShell)> Locks { get; } = new List<(bool Shell, bool KeepShell)>();

            public IDisposable Lock(Func<IDisposable, object> viewFactory = null, bool shell = false, bool keepShell = false)
            {
                Assert.NotNull(viewFactory);
                Locks.Add((shell, keepShell));
                return null;
            }

            public bool IsDispatchRequired => false;
            public void Invoke(Action action) => action();
            public void BeginInvoke(Action action) => action();
            public IDisposable LockWithProgress() => throw new NotSupportedException();
            public bool IsUiLocked() => throw new NotSupportedException();
            public void ShowMessage(string title, string message) => throw new NotSupportedException();
            public IDisposable PushViewboxUserInput() => throw new NotSupportedException();
            public IDisposable BeginBusyIndication(MouseCursorType cursorType) => throw new NotSupportedException();
            public void EnterDisposableLock() => throw new NotSupportedException();
            public void ExitDisposableLock() => throw new NotSupportedException();
            public IDisposable TryPopDisposableForWidgetById(string widgetId) => throw new NotSupportedException();
        }
    }
}
