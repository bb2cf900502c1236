/*
 * Data-only command describing a legacy database restore: the master database, the source and
 * target transfer locations, the source database, the name to restore under and the PData path.
 * The explicit parameterless constructor initializes nothing, so every property stays null until
 * the caller sets it.
 */
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Business.Provisioning.Contracts;

using DatabaseDescriptor = VelnoLin.Infrastructure.DatabaseManagement.Contracts.DatabaseDescriptor;
using TransferLocationDescriptor = VelnoLin.Infrastructure.DatabaseManagement.Contracts.TransferLocationDescriptor;
using SourceDatabaseDescriptor = VelnoLin.Infrastructure.DatabaseManagement.Contracts.SourceDatabaseDescriptor;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.Commands.S4Migration
{
    /// <summary>
    /// Restores databases that are located in a given location.
    /// </summary>
    [CommandDescription(typeof(Resources), "ProvisioningStepLegacyDatabaseRestoreDescription")]
    public class LegacyDatabaseRestoreCommand : ICommand, ILegacyDatabaseRestore
    {
        public DatabaseDescriptor MasterDatabaseDescriptor { get; set; }

        public TransferLocationDescriptor SourceLocation { get; set; }

        public TransferLocationDescriptor TargetLocation { get; set; }

        public SourceDatabaseDescriptor SourceDatabaseDescriptor { get; set; }

        public string RestoreDatabaseName { get; set; }

        public string PdataPath { get; set; }

        public LegacyDatabaseRestoreCommand()
        {
        }
    }
}
