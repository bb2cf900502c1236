/*
 * Describes the step that records the start of a migration, carrying the target database
 * descriptor and a callback. The internal SetIsMigrationRestart lets code in this assembly pass
 * the restart flag back to whoever created the command. A null callback throws when that method is
 * called.
 */
using System;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.Commands.S4Migration
{
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepPersistMigrationStartetDescription))]
    public class PersistMigrationStatusStartedCommand : ICommand
    {
        private readonly DatabaseDescriptor _databaseDescriptor;
        private readonly Action<bool> _onSetIsMigrationRestart;

        public DatabaseDescriptor DatabaseDescriptor => _databaseDescriptor;

        public PersistMigrationStatusStartedCommand(DatabaseDescriptor databaseDescriptor, Action<bool> onSetIsMigrationRestart)
        {
            _databaseDescriptor = databaseDescriptor;
            _onSetIsMigrationRestart = onSetIsMigrationRestart;
        }

        internal void SetIsMigrationRestart(bool isMigrationRestart)
        {
            _onSetIsMigrationRestart.Invoke(isMigrationRestart);
        }
    }
}
