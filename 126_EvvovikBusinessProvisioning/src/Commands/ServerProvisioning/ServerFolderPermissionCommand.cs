/*
 * Bundles three arrays for the legacy folder permission step through IFileAndFolderPermission:
 * credential descriptors for folders, inheritance descriptors for folders, and credential
 * descriptors for individual files. Each array is null unless set, and the command performs no
 * checks.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Model;
using Evvovik.Installation.Common.Attributes;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.Commands.ServerProvisioning
{
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepLegacyFolderPermissionDescription))]
    public class ServerFolderPermissionCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, IFileAndFolderPermission
    {
        public CredentialDescriptor[] FolderCredentialDescriptors { get; set; }

        public CredentialInheritanceDescriptor[] FolderCredentialInheritanceDescriptors { get; set; }
        
        public FileCredentialDescriptor[] FileCredentialDescriptors { get; set; }
    }
}
