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
    /// Describes the media shares to create.
    /// </summary>
    public interface ISetupMediaShareCommand
    {
        UserCredentials ImpersonationUserCredentials { get; }

        SetupMediaShareItem SetupMediaShareInfo { get; }

        SetupMediaShareItem SetupSecureMediaShareInfo { get; }

        /// <summary>
        /// The three timeouts are in milliseconds, unlike the uninstall timeout of
        /// IUninstallWindowsService, which is in seconds.
        /// </summary>
        int ShareCheckTimeOutInMs { get; }

        int ShareCreateTimeOutInMs { get; }

        int ShareDeleteTimeOutInMs { get; }

        ICollection<string> SecureShareMandatoryFolderList { get; }

        string PublicMediaShareWasLocatedOnRootOfDrive { get; }
    }
}
