/*
 * Deletes a provisioning job record by trying two routes in order. The first route is the
 * provisioning REST service on the command's server, and the second is each database descriptor
 * supplied by the command, through the provisioning administrator. The first route that reports
 * success ends the work. When none succeeds, only a warning is logged. Cancellation checks sit
 * outside any try block, so a canceled token surfaces as an exception to the caller.
 */
using System;
using System.Threading;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.Services;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Advanced.WindowsServiceManagement;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Services.Core;
using VelnoLin.Services.ProvisioningService.Business;
using VelnoLin.Services.ProvisioningService.Contracts;
using Evvovik.Business.Provisioning.Contracts;

namespace Evvovik.Business.Provisioning.Operations
{
    public class DeleteProvisioningJobDataOperations
    {
        private readonly ILogger _logger;

        public DeleteProvisioningJobDataOperations(ILogger logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <summary>
        /// The request is built once and reused for both routes, so the package, version and job
        /// ids sent are the same whichever route succeeds.
        /// </summary>
        public void Delete(IDeleteProvisioningJob command, CancellationToken cancellationToken)
        {
            var deleteRequest = new DeleteProvisioningJobRequest(command.PackageId, command.VersionId,
                command.ProvisioningJobId);

            if (TryDeleteProvisioningJobByService(deleteRequest,
                    command.ServerName, command.ServicePort,
                    cancellationToken))
            {
                return;
            }

            // Descriptors are tried in sequence, and the loop stops at the first one that deletes
            // successfully. An empty list falls straight through to the warning.
            foreach (var databaseDescriptor in command.DatabaseDescriptors)
            {
                if (InternalTryDeleteServerProvisioningJob(databaseDescriptor, deleteRequest, cancellationToken))
                {
                    return;
                }
            }

            // Reached only when the service route and every descriptor failed. The method then
            // returns normally instead of throwing.
            _logger.Warn("Could not delete provisioning job from database.");
        }

        /// <summary>
        /// Returns false, which sends Delete to the database route, in three cases: the host is
        /// local and SidexisRestService is absent, the host is local and the service is stopped, or
        /// the service call fails or throws. For a remote host both service checks are skipped and
        /// the call is attempted directly.
        /// </summary>
        private bool TryDeleteProvisioningJobByService(
            DeleteProvisioningJobRequest deleteRequest,
            string serverName, int port, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            var isOnLocalMachine = NetworkHostHandler.IsOnLocalHost(serverName);

            var hostType = isOnLocalMachine ? "local" : "remote";
            _logger.Info($"The specified server host ({serverName}) has been recognized as {hostType} machine.");

            if (isOnLocalMachine && !ServiceHandler.DoesWindowsServiceExist("SidexisRestService"))
            {
                _logger.Info("The Sidexis4 rest service (SidexisRestService) does NOT exist locally.");
                return false;
            }

            if (isOnLocalMachine)
            {
                _logger.Info("The Sidexis4 rest service (SidexisRestService) exists locally.");
            }

            cancellationToken.ThrowIfCancellationRequested();

            if (isOnLocalMachine && !ServiceHandler.IsWindowsServiceRunning("SidexisRestService"))
            {
                _logger.Info(
                    "The Sidexis4 rest service (SidexisRestService) is installed but NOT running.");
                return false;
            }

            if (isOnLocalMachine)
            {
                _logger.Info("The Sidexis4 rest service (SidexisRestService) is running.");
            }

            cancellationToken.ThrowIfCancellationRequested();

            try
            {
                var dataServiceBaseUri =
                    ProvisioningServiceUriBuilder.BuildBaseUri(serverName, port);

                _logger.Info($"Provisioning service base uri port is '{dataServiceBaseUri}'.");

                var response = ProvisioningServiceProxy.Delete(dataServiceBaseUri, deleteRequest);

                // An unsuccessful response is turned into an exception so that it goes through the
                // same catch as transport errors and also yields false.
                if (!response.Succeeded)
                {
                    throw new ProvisioningException("Deleting provisioning job data failed.");
                }
            }
            catch (Exception ex)
            {
                // Every exception from building the URI or calling the proxy is logged and
                // converted to false, which lets Delete continue with the database descriptors.
                _logger.Error("Error on deleting provisioning job data. Details: ", ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Deletes through one database descriptor. On failure, the error hints from the response
        /// are joined with commas into the log message, and false tells Delete to try the next
        /// descriptor.
        /// </summary>
        private bool InternalTryDeleteServerProvisioningJob(DatabaseDescriptor databaseDescriptor,
            DeleteProvisioningJobRequest request, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            var response = ProvisioningAdministrator.Delete(databaseDescriptor,
                request);

            if (!response.Succeeded)
            {
                _logger.Error(
                    $"Deleting provisioning job failed. {response.Hints.GetMessageOfType(HintCategory.Error, ", ")}");
                return false;
            }

            return true;
        }
    }
}
