using System;
using System.Collections.Generic;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Infrastructure.Advanced.FirewallManagement;
using VelnoLin.Infrastructure.Advanced.WindowsServiceManagement;
using VelnoLin.Infrastructure.Core.Credentials;
using VelnoLin.Infrastructure.Core.IO;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Services.ProvisioningService.Contracts;

namespace VelnoLin.Business.Provisioning.Contracts
{
    /// <summary>
    /// Describes a database backup of the earlier product to restore.
    /// </summary>
    public interface ILegacyDatabaseRestore
    {
        /// <summary>
        /// Mirrors IDatabaseBackup, with RestoreDatabaseName in place of BackupDatabaseName and an
        /// added PdataPath.
        /// </summary>
        DatabaseDescriptor MasterDatabaseDescriptor { get; }

        TransferLocationDescriptor SourceLocation { get; }

        TransferLocationDescriptor TargetLocation { get; }

        SourceDatabaseDescriptor SourceDatabaseDescriptor { get; }

        string RestoreDatabaseName { get; }

        string PdataPath { get; }
    }
}
