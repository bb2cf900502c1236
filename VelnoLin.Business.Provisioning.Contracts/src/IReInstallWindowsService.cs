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
    /// Describes a Windows service to install again.
    /// </summary>
    public interface IReInstallWindowsService
    {
        string ServiceName { get; }

        string Executable { get; }

        string User { get; }

        string Password { get; }

        string RootUrl { get; }

        string SqlServer { get; }

        string SqlServerInstanceName { get; }

        /// <summary>
        /// In seconds; for example, 120 allows two minutes for the uninstall.
        /// </summary>
        int ServiceUninstallTimeOutInSec { get; }

        string DisplayName { get; }

        /// <summary>
        /// Restart behaviour is given as one descriptor rather than separate values.
        /// </summary>
        ServiceRestartDescriptor ServiceRestartDescriptor { get; }
    }
}
