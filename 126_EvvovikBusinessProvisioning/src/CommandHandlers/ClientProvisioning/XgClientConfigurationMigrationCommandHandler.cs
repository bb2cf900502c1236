/*
 * Migrates an XG client configuration by running an external migration tool. The command is first
 * asserted and checked for cancellation. The handler then reads the legacy master station name
 * from the data service and calls the tool with the new, old and pdata paths and that station name
 * as quoted arguments. A non-zero exit code only logs a warning, while error text from starting
 * the process throws a ProvisioningException.
 */
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Exceptions;
using Evvovik.Installation.Common.Extensions;
using VelnoLin.Infrastructure.Core.Processes;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.Services;
using Evvovik.Business.Provisioning.Commands.ClientProvisioning;
using Evvovik.Business.Provisioning.Extensions;
using Evvovik.Installation.Common;
using Evvovik.Installation.Common.Attributes;
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Evvovik.Business.Provisioning.CommandHandlers.ClientProvisioning
{
    public class XgClientConfigurationMigrationCommandHandler : IAsyncCommandHandler<XgClientConfigurationMigrationCommand>
    {
        private readonly ILogger _logger;

        public XgClientConfigurationMigrationCommandHandler(
            [InjectLogger(LoggerType.Provisioning)]ILogger logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public Task HandleAsync(XgClientConfigurationMigrationCommand command, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNew(() => DoXgClientConfigurationMigration(command, cancellationToken), cancellationToken);
        }

        /// <summary>
        /// The steps run in order: validate the command, check cancellation, look up the master
        /// station remotely, then run the tool. A failure at any step stops the steps after it.
        /// </summary>
        private void DoXgClientConfigurationMigration(XgClientConfigurationMigrationCommand command, CancellationToken cancellationToken)
        {
            command.Assert();

            cancellationToken.ThrowIfCancellationRequested();

            var masterStation = GetLegacyMasterStation(command.DataServicesRootUrl);

            RunExternalMigrationTool(masterStation, command.NewSidexisPath, command.OldSidexisPath, command.PdataPath, command.MigrationTool);
        }

        /// <summary>
        /// Returns the master station name from the legacy data. Every failure leaves as a
        /// ProvisioningException that includes the root URL.
        /// </summary>
        private static string GetLegacyMasterStation(string dataServicesRootUrl)
        {
            try
            {
                var response = ProvisioningServiceProxy.GetLegacyData(dataServicesRootUrl);

                if (!response.Succeeded)
                {
                    // This exception is thrown inside the try, so the catch below wraps it again.
                    // The hint text therefore ends up as the inner exception of a second
                    // ProvisioningException that names the URL.
                    throw new ProvisioningException(
                        $"Get legacy master station failed. {response.Hints.ToLogMessageInternal(", ")}");
                }

                return response.Result.MasterStation;
            }
            catch (Exception ex)
            {
                // The URL is given as a format argument for {0} in the message.
                throw new ProvisioningException(ex.ToLogMessage("Error on retrieving legacy master station from data services root url: {0}", new object[] { dataServicesRootUrl }), ex);
            }
        }

        private void RunExternalMigrationTool(string masterStation, string newSidexisPath, string oldSidexisPath, string pdataPath, string migrationTool)
        {
            // Each value is wrapped in double quotes so that paths containing spaces stay one
            // argument. For example, C:\New, C:\Old, WS1 and D:\P give -newsidexispath="C:\New"
            // -oldsidexispath="C:\Old" -masterstation="WS1" -pdatapath="D:\P".
            var arguments = new StringBuilder()
                .Append($"-newsidexispath=\"{newSidexisPath}\"")
                .Append($" -oldsidexispath=\"{oldSidexisPath}\"")
                .Append($" -masterstation=\"{masterStation}\"")
                .Append($" -pdatapath=\"{pdataPath}\"")
                .ToString();

            // Sync together with WaitForExit makes this call block until the tool ends. The exit
            // code is nullable, and start problems come back as error text.
            var exitCode = ProcessHandler.StartProcessAndWait(migrationTool, arguments,
                null, ProcessHandler.Options.Sync | ProcessHandler.Options.WaitForExit, out var error);

            // A missing exit code counts as 0 and logs nothing. An exit code of 2 logs a warning
            // ending "exit code: 2." and the migration goes on without throwing.
            if (exitCode.GetValueOrDefault() != 0)
            {
                _logger.Warn($"Execution of XG client configuration migration tool failed. The process ended with an exit code: {exitCode}.");
            }

            // This check runs after the exit-code check, so a warning can be logged just before
            // this exception is thrown.
            if (!string.IsNullOrEmpty(error))
                throw new ProvisioningException($"Cannot run external XG configuration migration tool. {error}");
        }
    }
}
