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
    /// Describes the script that creates or updates the database of the earlier product.
    /// </summary>
    public interface IPopulateLegacyDatabase
    {
        /// <summary>
        /// Same shape as IPopulateDatabase, but without version information; the script path
        /// includes the file name.
        /// </summary>
        DatabaseDescriptor MasterDatabaseDescriptor { get; }

        DatabaseDescriptor TargetDatabaseDescriptor { get; }

        string ScriptFilePathAndName { get; }

        string FullyQualifiedInstanceName { get; }

        string Database { get; }
    }
}
