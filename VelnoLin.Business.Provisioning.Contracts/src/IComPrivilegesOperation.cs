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
    /// Describes a COM+ application whose identity and privileges are set.
    /// </summary>
    public interface IComPrivilegesOperation
    {
        string Arguments { get; }

        string BatchFile { get; }

        /// <summary>
        /// The COM+ application is given both by id and by name. Nothing here links the two, so
        /// they must describe the same application.
        /// </summary>
        Guid ComApplicationId { get; }

        string ComApplicationUser { get; }

        string ComApplicationName { get; }

        string WorkingDirectory { get; }
    }
}
