/*
 * Saves a provisioning job descriptor into a SQL Server database on a task started by StartNew.
 * SaveProvisioningJob validates the command first. It then builds a SQL-authentication database
 * descriptor from the command's host, port, user name and password, with fixed instance and
 * database names. Finally it hands that descriptor and the job descriptor to
 * ProvisioningAdministrator.Save. The token is checked between these steps, and a failed save
 * becomes a ProvisioningException that faults the returned task.
 */
using VelnoLin.Services.Core;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Services.ProvisioningService.Business;
using Evvovik.Business.Provisioning.Commands.ServerProvisioning;
using Evvovik.Business.Provisioning.Commands.Validations;

namespace Evvovik.Business.Provisioning.CommandHandlers.ServerProvisioning
{
    public class PersistIntermediateServerJobDataCommandHandler : IAsyncCommandHandler<PersistIntermediateServerJobDataCommand>
    {
        public Task HandleAsync(PersistIntermediateServerJobDataCommand command, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNew(() =>
            {
                SaveProvisioningJob(command, cancellationToken);
            }, cancellationToken);
        }

        /// <summary>
        /// Persists the provisioning job by saving it in the Sidexis4 database (SIDEXIS).
        /// </summary>
        /// <param name="command">The command describing the provisioning job</param>
        private void SaveProvisioningJob(PersistIntermediateServerJobDataCommand command, CancellationToken cancellationToken)
        {
            // Validation runs before the token check and before any connection data is built, so a
            // malformed command throws even if cancellation was already requested.
            PersistIntermediateServerJobDataCommandValidation.Validate(command);
            cancellationToken.ThrowIfCancellationRequested();

            // Integrated security is off, so the command's user name and password are what
            // authenticate. Only host and port come from the command; the instance and database
            // names are fixed strings.
            DatabaseDescriptor sidexisDatabaseDescriptor = new VelnoLin.Infrastructure.DatabaseManagement.SqlServerDatabaseDescriptorBuilder()
                .WithServerHostName(command.SqlServerHostName)
                .WithServerInstanceName("SIDEXIS_SQL")
                .WithDatabaseName("SIDEXIS")
                .WithServerPort(command.SqlServerPort)
                .WithUseIntegratedSecurity(false)
                .WithUserName(command.SqlServerUserName)
                .WithPassword(command.SqlServerUserPassword)
                .Build();

            cancellationToken.ThrowIfCancellationRequested();

            // This is the last point where cancellation can stop the work. Once Save starts, the
            // token is no longer consulted here.
            var response = ProvisioningAdministrator.Save(sidexisDatabaseDescriptor, command.ProvisioningJobDescriptor);
            if (response.Succeeded)
            {
                return;
            }

            // The exception message comes from the response's hints of category
            // HintCategory.Error, passed with a ", " separator.
            throw new ProvisioningException(response.Hints.GetMessageOfType(VelnoLin.Services.Core.HintCategory.Error, ", "));
        }
    }
}
