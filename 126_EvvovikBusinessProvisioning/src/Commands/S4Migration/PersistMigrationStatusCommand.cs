/*
 * Data-only command pairing a database descriptor with the migration status to persist there. Its
 * parameterless constructor does nothing, so both properties keep their defaults until assigned.
 */
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Services.ProvisioningService.Contracts;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.Commands.S4Migration
{
    /// <summary>
    /// Persists the migration status to the database.
    /// </summary>
    [CommandDescription( typeof(Resources), "ProvisioningStepPersistMigrationStatusDescription" )]
    public class PersistMigrationStatusCommand : ICommand
    {
        public DatabaseDescriptor DatabaseDescriptor { get; set; }

        public MigrationStatus MigrationStatus { get; set; }

        public PersistMigrationStatusCommand()
        {
        }
    }
}
