/*
 * Entry point of the options manager process. The static constructor sets up assembly resolution,
 * the logger and a process-wide unhandled exception handler before Main runs. Run fixes the
 * working directory and initializes debug features, client configuration, messaging and encryption
 * with pinned certificates. It then builds and runs a module bootstrapper configured for the
 * current REST role, logs the media share path, and runs the container-resolved COM server before
 * shutting the bootstrapper down. Exceptions escaping Run are logged, not rethrown.
 */
using System;
using System.IO;
using System.Reflection;
using VelnoLin;
using VelnoLin.Common.Registration;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Fundamentals.Security.Common.DebugFeatures;
using VelnoLin.Services.Notifications.Connector.RabbitMq;
using VelnoLin.Tools;
using VelnoLin.Tools.Configuration;
using VelnoLin.Tools.Configuration.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Runtime;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Fundamentals.Cryptography.Encryption;
using SIDEXISNG.OptMan;
using Evvovik.Sidexis.Security;

namespace SIDEXISNG
{
    public class Program
    {
        private static readonly ILogger _logger;

        static Program()
        {
            ExternalAssemblyResolver.Access();
            _logger = LoggerService.GetInstance().GetLogger(typeof(Program));

            // The handler logs Exception objects directly and formats any other thrown object into
            // the message with string.Format.
            AppDomain.CurrentDomain.UnhandledException += (s, e) =>
            {
                var exception = e.ExceptionObject as Exception;

                if (exception != null)
                    _logger.Error("Unhandled exception caught.", exception);
                else
                    _logger.Error(string.Format("Unhandled exception caught. {0}", e.ExceptionObject));
            };
        }

        public static void Main(string[] args)
        {
            _logger.Info(@"
***********************************************************
****  Options manager is starting up...
***********************************************************");

            // Any exception from Run is logged and swallowed, so Main returns normally and the
            // finally block always logs termination.
            try
            {
                var program = new Program();
                program.Run();
            }
            catch (Exception ex)
            {
                _logger.Error("Exception in main method.", ex);
            }
            finally 
            {
                _logger.Info(@"
***********************************************************
****  Options manager is terminating...
***********************************************************");
            }
        }

        public void Run()
        {
            var thisDirectoryPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // Setting the current directory to the executable's folder makes relative paths such
            // as "Modules" resolve next to the assembly.
            Directory.SetCurrentDirectory(thisDirectoryPath);

            var debugFeatureManager = OwsDebugFeatureManager.GetInstance();
            debugFeatureManager.Initialize("Sidexis[DebugMode]", WellKnownCertificates.SidexisPinnedCertificates);
            _logger.Info(debugFeatureManager.GetDebugFeaturesInformation());

            ClientConfiguration.Initialize("Sidexis[OptMan]", WellKnownCertificates.SidexisPinnedCertificates);
            RabbitMqConnector.Configure("Sidexis[RabbitMQClient]", WellKnownCertificates.SidexisRabbitMQPinnedCertificates);
            DataEncryptor.Initialize("Sidexis[DataEncryption]", WellKnownCertificates.SidexisPinnedCertificates);

            // GetRestRole throws for any role other than Service or Device, which stops Run before
            // the bootstrapper is built.
            var role = GetRestRole();

            var bootstrapper = new OwsBootstrapper(
                BootstrapperConfiguration.BootstrapperOptionsManagerConfigurationFactory.GetConfiguration(role),
                "Modules",
                "Evvovik.Data.ProvidersModule.dll",
                ModuleFilter.CreateAndConfigureBySection(),
                ModuleExecutionContext.Client);

            bootstrapper.Run();
            LogMediaSharePath(bootstrapper);

            // OutProcComServer.Instance is assigned before Run, so code using the static instance
            // gets this container-resolved server. Shutdown is reached only after the server's Run
            // returns normally.
            var comService = bootstrapper.Container.Resolve<OutProcComServer>();
            OutProcComServer.Instance = comService;
            OutProcComServer.Instance.Run();

            bootstrapper.Shutdown();
        }

        private static RestRole GetRestRole() 
        {
            // Maps the provider's OwsRestRoles value onto the RestRole used to choose the
            // bootstrapper configuration.
            var role = RestRoleProvider.Role;

            if (role == OwsRestRole.OwsRestRoles.Service)
                return RestRole.Service;

            if (role == OwsRestRole.OwsRestRoles.Device)
                return RestRole.Device;

            throw new Exception("Wrong rest role: " + RestRoleProvider.Role);
        }

        private static void LogMediaSharePath(OwsBootstrapper bootstrapper)
        {
            MediaShareResolver mediaShareResolver;

            // A failure to resolve the resolver or read the share, including a null media share,
            // is caught and logged as a warning so startup continues.
            try
            {
                mediaShareResolver = bootstrapper.Container.Resolve<MediaShareResolver>();
                _logger.Info($"Media share path = '{mediaShareResolver.GetMediaShare().UncPath}'.");
            }
            catch
            {
                _logger.Warn("Couldn't resolve media share path!");
            }
        }
    }
}
