/*
 * Carries the settings for the public and the secure media share, including separate check, create
 * and delete timeouts in milliseconds, as a plain property bag behind ISetupMediaShareCommand.
 * Unset timeouts default to 0 and unset references to null, since nothing here initializes or
 * checks them.
 */
using System.Collections.Generic;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Infrastructure.Core.Credentials;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.Commands.MediaShareProvisioning
{
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepMediaShareDescription))]
    public class SetupMediaShareCommand : ICommand, ISetupMediaShareCommand
    {
        public UserCredentials ImpersonationUserCredentials { get; set; }
        public SetupMediaShareItem SetupMediaShareInfo { get; set; }
        public SetupMediaShareItem SetupSecureMediaShareInfo { get; set; }
        public int ShareCheckTimeOutInMs { get; set; }
        public int ShareCreateTimeOutInMs { get; set; }
        public int ShareDeleteTimeOutInMs { get; set; }
        public ICollection<string> SecureShareMandatoryFolderList { get; set; }
        public string PublicMediaShareWasLocatedOnRootOfDrive { get; set; }
    }
}
