/*
 * Fetches this client's provisioning job descriptor from the provisioning REST service on a
 * background task. It uses the local machine name as the client identity and queries the given
 * version first, then the previous version if one was supplied. A missing or stopped local
 * service, or any service error, gives null instead of an exception. Cancellation checks outside
 * the try block end the task as canceled.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.Services;
using VelnoLin.Fundamentals.Contracts.QueryProcessing;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Advanced.WindowsServiceManagement;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Services.Core;
using VelnoLin.Services.ProvisioningService.Contracts;
using Evvovik.Business.Provisioning.Queries;
using Evvovik.Installation.Common;
using Evvovik.Installation.Common.Attributes;

namespace Evvovik.Business.Provisioning.QueryHandlers
{
    public class
        TryGetClientProvisioningJobDescriptorFromServiceQueryHandler : IAsyncQueryHandler<
            TryGetClientProvisioningJobDescriptorFromServiceQuery, ProvisioningJobDescriptor>
    {
        private readonly ILogger _logger;

        /// <summary>
        /// The attribute requests the silent implicit logger type at injection, and a null logger
        /// is rejected.
        /// </summary>
        public TryGetClientProvisioningJobDescriptorFromServiceQueryHandler(
            [InjectLogger(LoggerType.SilentImplicitLogger)]
            ILogger logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public Task<ProvisioningJobDescriptor> HandleAsync(
            TryGetClientProvisioningJobDescriptorFromServiceQuery query,
            CancellationToken cancellationToken)
        {
            // Runs the synchronous lookup as a task-factory task. The same token is passed, so a
            // token that is already canceled gives a canceled task without running the lookup.
            return Task.Factory.StartNew(() => TryGetProvisioningJobByRestService(query.PackageId, query.VersionId,
                query.PreviousS4VersionId, query.ServerName, query.ServicePort, cancellationToken), cancellationToken);
        }

        private ProvisioningJobDescriptor TryGetProvisioningJobByRestService(Guid packageId, Guid versionId,
            Guid? previousS4Version, string serverName, int port, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            var isOnLocalMachine = NetworkHostHandler.IsOnLocalHost(serverName);

            var hostType = isOnLocalMachine ? "local" : "remote";
            _logger.Info($"The specified server host ({serverName}) has been recognized as {hostType} machine.");

            // For a local host, a missing SidexisRestService means null is returned at once. For a
            // remote host, this check and the running check below are both skipped.
            if (isOnLocalMachine && !ServiceHandler.DoesWindowsServiceExist("SidexisRestService"))
            {
                _logger.Info("The Sidexis4 rest service (SidexisRestService) does NOT exist locally.");
                return null;
            }

            _logger.Info("The Sidexis4 rest service (SidexisRestService) exists locally.");

            cancellationToken.ThrowIfCancellationRequested();

            if (isOnLocalMachine && !ServiceHandler.IsWindowsServiceRunning("SidexisRestService"))
            {
                _logger.Info(
                    "The Sidexis4 rest service (SidexisRestService) is installed but NOT running.");
                return null;
            }

            _logger.Info("The Sidexis4 rest service (SidexisRestService) is running.");

            // This is the last cancellation check outside the try. A cancellation detected later
            // inside InternalTryGetClientJobItem is caught by the general catch and ends as a null
            // result.
            cancellationToken.ThrowIfCancellationRequested();

            try
            {
                var dataServiceBaseUri =
                    ProvisioningServiceUriBuilder.BuildBaseUri(serverName, port);

                _logger.Info($"Provisioning service base uri port is '{dataServiceBaseUri}'.");

                // The client identifies itself to the service by this machine's NetBIOS name, not
                // by the server name.
                var clientNetBiosName = Environment.MachineName;

                // Queries the current version first, and repeats the request with the previous
                // version id only if that returns null and a previous id exists. Example: the
                // current lookup returns null, previousS4Version is set and the second call
                // succeeds, so that descriptor is returned. With no previous version, the result
                // stays null.
                var jobItem = InternalTryGetClientJobItem(dataServiceBaseUri, packageId, versionId, clientNetBiosName,
                                  cancellationToken) ??
                              (previousS4Version != null
                                  ? InternalTryGetClientJobItem(dataServiceBaseUri, packageId, previousS4Version.Value,
                                      clientNetBiosName,
                                      cancellationToken)
                                  : null);

                return jobItem;
            }
            catch (Exception ex)
            {
                // Any exception, including failures while building the URI or calling the proxy,
                // becomes a logged error and a null result.
                _logger.Error("Error on retrieving client provisioning job data. Details: ", ex);
                return null;
            }
        }

        /// <summary>
        /// Returns the service result on success. Otherwise it logs the error hints joined with
        /// semicolons and returns null, which lets the caller fall back to the previous version.
        /// </summary>
        private ProvisioningJobDescriptor InternalTryGetClientJobItem(string dataServiceBaseUri, Guid packageId,
            Guid versionId, string clientNetBiosName, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            var response = ProvisioningServiceProxy.GetClientInitialJob(dataServiceBaseUri,
                new GetClientProvisioningJobRequest(packageId, versionId, clientNetBiosName));

            if (response.Succeeded)
            {
                return response.Result;
            }

            _logger.ErrorFormat(
                "Error on retrieving client provisioning job data. 'Details: {0}'",
                string.Join("; ", response.Hints.GetMessagesOfType(HintCategory.Error)));

            return null;
        }
    }
}
