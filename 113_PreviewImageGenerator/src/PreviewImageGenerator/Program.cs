/*
 * Runs a windowless WPF process, marked by a tray icon, that bootstraps a module container and
 * executes one resolved Workflow before exiting. The constructor builds the tray icon and the
 * Application, and the Startup handler calls Run synchronously, then shuts the application down
 * and disposes the icon. Run sets up logging, debug features, client configuration, RabbitMQ
 * messaging and data encryption, hooks unhandled-exception logging, and picks a role and execution
 * context. It then assembles the bootstrapper configurations, filters modules, runs the
 * bootstrapper and calls Initialize, Execute and UnInitialize on the Workflow. Failures are
 * logged, and the bootstrapper is always shut down in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using VelnoLin.Common.Registration;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Fundamentals.Security.Common.DebugFeatures;
using VelnoLin.Fundamentals.Cryptography.Encryption;
using VelnoLin.Services.Notifications.Connector.RabbitMq;
using VelnoLin.Tools.Configuration;
using static VelnoLin.Tools.Configuration.Contracts.OwsRestRole;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.WebApi;
using Sidexis3G.BootstrapperConfigurations;
using Evvovik.Galdedor.Security;
using Application = System.Windows.Application;

namespace PreviewImageGenerator;

internal sealed class Program
{
    /// <summary>
    /// Shown for the whole run; it is hidden and disposed only after Run returns.
    /// </summary>
    private readonly NotifyIcon _notifyIcon;
    /// <summary>
    /// Module names handed to the module filter so the bootstrapper skips them.
    /// </summary>
    private readonly string[] _excludedModules;

    private Program()
    {
        _excludedModules = new[]
        {
            "Business.DirectDentalHost",
            "Business.XGSettingsManager",
            "Presentation.XGSettingsManager",
            "Evvovik.Api.Planning.V3",
            "Evvovik.Api.Planning.V4",
            "Evvovik.Api.Planning.V5",
            "Evvovik.Api.AppServices.V2.Internal",
            "Evvovik.Api.AppServices.V4.Internal",
            "Evvovik.Api.Common.Internal",
            "Evvovik.Api.Common.V1.Internal",
            "Evvovik.Api.Common.V2.Internal"
        };

        _notifyIcon = new NotifyIcon
        {
            Icon = PreviewImageGenerator.Properties.Resources.TrayIcon,
            Visible = true,
            Text = PreviewImageGenerator.Properties.Resources.TrayIconText,
            BalloonTipTitle = PreviewImageGenerator.Properties.Resources.TrayIconBalloonTitle,
            BalloonTipText = PreviewImageGenerator.Properties.Resources.TrayIconBalloonText,
            BalloonTipIcon = ToolTipIcon.Info
        };
        _notifyIcon.MouseClick += OnTrayIconMouseClick;
        // The balloon stays up for 15000 ms at launch; a click shows it again for 2000 ms.
        _notifyIcon.ShowBalloonTip(15000);

        var app = new Application();
        // No window drives the lifetime, so the application ends only on the explicit Shutdown
        // call in the Startup handler.
        app.ShutdownMode = ShutdownMode.OnExplicitShutdown;
        // The work runs inside Startup so that it executes on the dispatcher thread with the
        // Application already current; the handler blocks until Run returns.
        app.Startup += (sender, startupEventArgs) =>
        {
            Run(app);
            app.Shutdown();
            _notifyIcon.Visible = false;
            _notifyIcon.Dispose();
        };
        // Blocks until Shutdown is processed, so the constructor returns only after all work and
        // cleanup are done.
        app.Run();
    }

    /// <summary>
    /// WPF and Windows Forms UI objects need a single-threaded apartment.
    /// </summary>
    [STAThread]
    public static void Main(string[] args)
    {
        // The constructor performs the entire run; KeepAlive only holds the finished instance.
        GC.KeepAlive(new Program());
    }

    private void Run(Application app)
    {
        ILogger logger = LoggerService.GetInstance().GetLogger("PreviewImageGenerator");
        var debugFeatureManager = OwsDebugFeatureManager.GetInstance();
        var certificates = WellKnownCertificates.GaldedorPinnedCertificates;
        debugFeatureManager.Initialize("Galdedor[DebugMode]", certificates);
        logger.Info(debugFeatureManager.GetDebugFeaturesInformation());

        ClientConfiguration.Initialize("Galdedor[PreviewImageGen]", certificates);
        RabbitMqConnector.Configure("Galdedor[RabbitMQClient]", WellKnownCertificates.GaldedorRabbitMQPinnedCertificates);
        DataEncryptor.Initialize("Galdedor[DataEncryption]", WellKnownCertificates.GaldedorPinnedCertificates);
        logger.Info("Preparing...");

        // ExceptionObject may be a non-Exception value, which is logged through string
        // concatenation instead of as an exception.
        Action<object> handleUnhandledException = (exceptionObject) =>
        {
            if (exceptionObject is Exception ex)
            {
                logger.Error("AppDomain unhandled exception caught.", ex);
                return;
            }

            logger.Error("AppDomain unhandled exception caught: "+ exceptionObject);
        };

        // Handled is not set, so dispatcher exceptions are only logged here and still propagate.
        app.DispatcherUnhandledException += (sender, eventArgs) => handleUnhandledException(eventArgs.Exception);
        AppDomain.CurrentDomain.UnhandledException += (sender, eventArgs) => handleUnhandledException(eventArgs.ExceptionObject);

        VelnoLin.OwsBootstrapper? bootstrapper = null;

        try
        {
            // PreviewImageGen maps to a worker process and ImageTransfer to the main process; any
            // other role throws, and the general catch below logs it.
            var (appRestRole, executionContext) = RestRoleProvider.Role switch
            {
                OwsRestRoles.PreviewImageGen => (RestRole.PreviewImageGen, ModuleExecutionContext.ExecuteAsWorkerProcess),
                OwsRestRoles.ImageTransfer => (RestRole.ImageTransfer, ModuleExecutionContext.ExecuteAsMainProcess),
                _ => throw new Exception("Wrong rest role: " + RestRoleProvider.Role),
            };

            // Configurations are passed in list order: serialization first, the factory's
            // role-based mappings next, the additional configuration last.
            var mappings = new List<IOwsBootstrapperConfiguration>();
            mappings.Add(new SerializationBootstrapperConfiguration());

            mappings.AddRange(
                new BootstrapperConfigurationFactory()
                    .GetMappings(new ClientRoleRequirement(appRestRole), new PresentationAndRenderingLayerRequirement()));

            mappings.Add(new BootstrapperAdditionalConfiguration());

            // The filter is first configured from its configuration section, then the fixed
            // exclusions are added.
            var moduleFilter = ModuleFilter.CreateAndConfigureBySection();
            moduleFilter.ExcludeModules(_excludedModules);

            bootstrapper = new VelnoLin.OwsBootstrapper(mappings, "DISABLED", "DISABLED", moduleFilter, executionContext);
            bootstrapper.Run();
            // The three calls must run in order; if Initialize or Execute throws, UnInitialize is
            // skipped and control goes to the catch blocks.
            var workflow = bootstrapper.Container.Resolve<Workflow>();
            workflow.Initialize();
            workflow.Execute();
            workflow.UnInitialize();
        }
        catch (TypeInitializationException tix)
        {
            logger.Error("Unhandled exception caught while preparing / executing workflow. Shutting down...", tix);

            // Only a wrapped ReflectionTypeLoadException gets its LoaderExceptions logged one by
            // one; any other inner exception is logged only as part of the outer one.
            if (tix.InnerException is ReflectionTypeLoadException exLoader)
            {
                logger.Error("ReflectionTypeLoadException: ", exLoader);
                var loaderExceptions = exLoader.LoaderExceptions;

                for (int i = 0; i < loaderExceptions.Length; ++i)
                {
                    var ex = loaderExceptions[i];
                    logger.Error("Inner Exception", ex);
                }
            }
        }
        catch (ReflectionTypeLoadException exLoader)
        {
            // Caught before the general catch so that each loader exception is logged on its own.
            logger.Error("Unhandled exception caught while preparing / executing workflow. Shutting down...", exLoader);
            var loaderExceptions = exLoader.LoaderExceptions;

            for (int i = 0; i < loaderExceptions.Length; ++i)
            {
                var ex = loaderExceptions[i];
                logger.Error("Inner Exception", ex);
            }
        }
        catch (Exception ex)
        {
            logger.Error("Unhandled exception caught while preparing / executing workflow. Shutting down...", ex);
        }
        finally
        {
            // Shutdown is guarded so that a failure there is logged instead of escaping the
            // Startup handler; bootstrapper is still null if the failure came before it was
            // constructed.
            try
            {
                if (bootstrapper != null)
                    bootstrapper.Shutdown();
            }
            catch (Exception ex)
            {
                logger.Error("Unhandled exception caught while disposing the bootstrapper.", ex);
            }
        }
    }

    private void OnTrayIconMouseClick(object sender, MouseEventArgs eventArgs)
    {
        // Clicking the tray icon redisplays the balloon for 2000 ms.
        _notifyIcon.ShowBalloonTip(2000);
    }
}
