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
    /// Describes the media shares to fill from the setup sources.
    /// </summary>
    public interface IPopulateMediaShare
    {
        UserCredentials ImpersonationUserCredentials { get; }

        /// <summary>
        /// Both the public and the secure media share are filled from this one source directory.
        /// </summary>
        string ServerSetupSourceDirectory { get; }

        MediaShare PublicMediaShare { get; }

        MediaShare SecureMediaShare { get; }

        /// <summary>
        /// An array of names, so an empty array leaves no entries excluded.
        /// </summary>
        string[] SecureMediaShareMoveBlackList { get; }

        StationSpecificConfigurationDeploymentDescriptor[] StationSpecificConfigFileDeploymentDescriptors { get; }

        string PublicMediaShareWasLocatedOnRootOfDrive { get; }
    }
}
