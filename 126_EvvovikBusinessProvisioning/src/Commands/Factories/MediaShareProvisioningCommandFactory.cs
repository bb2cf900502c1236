/*
 * Builds the two media share commands from the media share provisioning model, each method filling
 * one new command instance. Both methods open a read access on the model through the injected
 * provider and copy what they need into the command. The access is released when the using block
 * ends, so the returned command no longer touches the model. The setup command describes the
 * public and secure shares with their permission sets and timeouts. The populate command carries
 * the source and target paths used to fill them.
 */
using System;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.ProvisioningSteps;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Credentials;
using VelnoLin.Infrastructure.Core.IO;
using Evvovik.Business.Provisioning.Commands.Attributes;
using Evvovik.Business.Provisioning.Commands.MediaShareProvisioning;
using Evvovik.Business.Provisioning.Extensions;
using Evvovik.Business.Provisioning.Model;
using Evvovik.Business.Provisioning.Models.Access;

namespace Evvovik.Business.Provisioning.Commands.Factories
{
    public class MediaShareProvisioningCommandFactory : IContextualCommandFactory
    {
        /// <summary>
        /// Gives scoped read access to the model, and each factory method takes its own read scope.
        /// </summary>
        private readonly IModelAccessProvider<MediaShareProvisioningModel> _modelAccess;

        public MediaShareProvisioningCommandFactory(IModelAccessProvider<MediaShareProvisioningModel> modelAccess)
        {
            _modelAccess = modelAccess ?? throw new ArgumentNullException(nameof(modelAccess));
        }

        [CommandFactoryMethod]
        public SetupMediaShareCommand CreateSetupMediaShareCommand()
        {
            // The model variable is only used inside this block, and every value placed in the
            // command is taken from it before the scope is disposed.
            using (_modelAccess.AccessForRead(out var model))
            {
                // The public share gets two descriptor lists. The first grants Administrators and
                // the service user full control and authenticated users modify rights. The second
                // grants everyone (the world SID) and the service user full control.
                var setupAreaShareType = new SetupMediaShareItem(model.PublicMediaShare, new[]
                {
                    new ShareCredentialDescriptor()
                    {
                        WindowsAccountDescriptor = new WindowsAccountDescriptor(WellKnownSidType.BuiltinAdministratorsSid),
                        FileSystemRights = FileSystemRights.FullControl
                    },
                    new ShareCredentialDescriptor()
                    {
                        WindowsAccountDescriptor = new WindowsAccountDescriptor(model.WindowsServiceUserName),
                        FileSystemRights = FileSystemRights.FullControl
                    },
                    new ShareCredentialDescriptor()
                    {
                        WindowsAccountDescriptor = new WindowsAccountDescriptor(WellKnownSidType.AuthenticatedUserSid),
                        FileSystemRights = FileSystemRights.Modify
                    }
                }, new []{
                    new ShareCredentialDescriptor()
                    {
                        WindowsAccountDescriptor = new WindowsAccountDescriptor(WellKnownSidType.WorldSid),
                        FileSystemRights = FileSystemRights.FullControl
                    },
                    new ShareCredentialDescriptor()
                    {
                        WindowsAccountDescriptor = new WindowsAccountDescriptor(model.WindowsServiceUserName),
                        FileSystemRights = FileSystemRights.FullControl
                    }
                }, shareComment: "SIDEXIS Media Share");

                // The secure share is narrower. Its first list grants full control only to Local
                // System, Administrators, the service user and the user of the identity running
                // this code. Its second list covers only Administrators and the service user, and
                // authenticated users and everyone do not appear.
                var setupSecureAreaShareType = new SetupMediaShareItem(model.SecureMediaShare, new[]
                {
                    new ShareCredentialDescriptor()
                    {
                        WindowsAccountDescriptor = new WindowsAccountDescriptor(WellKnownSidType.LocalSystemSid),
                        FileSystemRights = FileSystemRights.FullControl
                    },
                    new ShareCredentialDescriptor()
                    {
                        WindowsAccountDescriptor = new WindowsAccountDescriptor(WellKnownSidType.BuiltinAdministratorsSid),
                        FileSystemRights = FileSystemRights.FullControl
                    },
                    new ShareCredentialDescriptor()
                    {
                        WindowsAccountDescriptor = new WindowsAccountDescriptor(model.WindowsServiceUserName),
                        FileSystemRights = FileSystemRights.FullControl
                    },
                    new ShareCredentialDescriptor()
                    {
                        WindowsAccountDescriptor = new WindowsAccountDescriptor(WindowsIdentity.GetCurrent().User),
                        FileSystemRights = FileSystemRights.FullControl
                    }
                }, new[]
                {
                    new ShareCredentialDescriptor()
                    {
                        WindowsAccountDescriptor = new WindowsAccountDescriptor(WellKnownSidType.BuiltinAdministratorsSid),
                        FileSystemRights = FileSystemRights.FullControl
                    },
                    new ShareCredentialDescriptor()
                    {
                        WindowsAccountDescriptor = new WindowsAccountDescriptor(model.WindowsServiceUserName),
                        FileSystemRights = FileSystemRights.FullControl
                    }
                }, shareComment: "SIDEXIS Secure Media Share");

                // On first installation no mandatory folders are passed, as an empty array rather
                // than null. In any other mode the list comes from the model.
                var mandatoryFolderList = model.ProvisioningMode != ProvisioningMode.FirstInstallation ?
                    model.SecureShareMandatoryFolderList : Array.Empty<string>();

                // Impersonation uses the service user's name and password from the model. Each
                // share check, create and delete step gets 90000 ms, that is 90 seconds.
                var resultCommand = new SetupMediaShareCommand()
                {
                    ImpersonationUserCredentials = new UserCredentials(model.WindowsServiceUserName, model.WindowsServiceUserPassword),
                    SetupMediaShareInfo = setupAreaShareType,
                    SetupSecureMediaShareInfo = setupSecureAreaShareType,
                    SecureShareMandatoryFolderList = mandatoryFolderList,
                    ShareCheckTimeOutInMs = 90000,
                    ShareCreateTimeOutInMs = 90000,
                    ShareDeleteTimeOutInMs = 90000
                };

                return resultCommand;
            }
        }

        [CommandFactoryMethod]
        public PopulateMediaShareCommand CreatePopulateMediaShareCommand()
        {
            // Opens its own read scope, independent of the setup command's, so the two commands
            // can be created separately.
            using (_modelAccess.AccessForRead(out var model))
            {
                // The share paths come from the same model properties the setup command uses. The
                // station-specific deployment descriptors are materialized with ToArray while the
                // read scope is still open, so the command holds a finished array rather than a
                // deferred query over the model.
                var resultCommand = new PopulateMediaShareCommand()
                {
                    ImpersonationUserCredentials = 
                        new UserCredentials(model.WindowsServiceUserName, model.WindowsServiceUserPassword),
                    ServerSetupSourceDirectory = model.ServerSetupSource,
                    PublicMediaShare = model.PublicMediaShare,
                    SecureMediaShare = model.SecureMediaShare,
                    SecureMediaShareMoveBlackList = model.SecureShareMoveFolderBlackList,
                    StationSpecificConfigFileDeploymentDescriptors = model
                        .GetStationSpecificConfigurationFileDeployment().ToArray(),
                    PublicMediaShareWasLocatedOnRootOfDrive = model.PublicMediaShareWasLocatedOnRootOfDrive
                };

                return resultCommand;
            }
        }
    }
}
