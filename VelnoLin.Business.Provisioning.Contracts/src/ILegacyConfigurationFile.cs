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
    /// Describes the configuration files of the earlier product to write.
    /// </summary>
    public interface ILegacyConfigurationFile
    {
        string XgRawPath { get; }

        string PdataPath { get; }

        string InstallLocation { get; }

        /// <summary>
        /// Each ini file comes as a target path plus a template path; FilePathNgMgmXml has no
        /// template.
        /// </summary>
        string FilePathXabIni { get; }

        string FilePathXabIniTemplate { get; }

        string FilePathSiFileDBIni { get; }

        string FilePathSiFileDBIniTemplate { get; }

        string FilePathSidexisIni { get; }

        string FilePathSidexisIniTemplate { get; }

        string FilePathNgMgmXml { get; }

        /// <summary>
        /// A single flag for the provisioning mode, so this contract distinguishes only update from
        /// non-update.
        /// </summary>
        bool IsProvisioningModeUpdate { get; }
    }
}
