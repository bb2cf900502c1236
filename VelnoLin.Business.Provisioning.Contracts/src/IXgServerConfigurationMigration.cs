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
    /// Describes the server configuration migration of the earlier product.
    /// </summary>
    public interface IXgServerConfigurationMigration
    {
        string MigrationTool { get; }

        string NewSidexisPath { get; }

        string OldSidexisPath { get; }

        /// <summary>
        /// The user and the password of the earlier product's database are carried together as
        /// plain strings, so treat this object as holding a secret.
        /// </summary>
        string XgDatabaseUser { get; }

        string XgDatabasePassword { get; }

        string MasterStation { get; }

        string MasterDataPath { get; }
    }
}
