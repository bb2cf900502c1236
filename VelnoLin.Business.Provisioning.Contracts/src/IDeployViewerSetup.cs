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
    /// Describes the viewer setup files to deploy.
    /// </summary>
    public interface IDeployViewerSetup
    {
        string DestinationDirectory { get; }

        string SourceDirectory { get; }

        /// <summary>
        /// A mutable list, so consumers can change its contents even though the property has no
        /// setter.
        /// </summary>
        List<string> ObsoleteFiles { get; }

        /// <summary>
        /// Tools have their own source and destination pair, separate from SourceDirectory and
        /// DestinationDirectory.
        /// </summary>
        string SourceTools { get; }

        string DestTools { get; }
    }
}
