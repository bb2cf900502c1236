using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Model;

namespace VelnoLin.Business.Provisioning.Requests
{
    /// <summary>
    /// Rights to grant on folders and files, and inheritance settings of folders.
    /// </summary>
    public class FileAndFolderPermissionRequest : IFileAndFolderPermission
    {
        /// <summary>
        /// Null arrays become empty so that callers can iterate without null checks. The given
        /// arrays are kept, not copied, so later changes by the caller show through.
        /// </summary>
        public FileAndFolderPermissionRequest(CredentialDescriptor[] folderCredentialDescriptors, CredentialInheritanceDescriptor[] folderCredentialInheritanceDescriptors, FileCredentialDescriptor[] fileCredentialDescriptors)
        {
            FolderCredentialDescriptors = folderCredentialDescriptors ?? new CredentialDescriptor[0];
            FolderCredentialInheritanceDescriptors = folderCredentialInheritanceDescriptors ?? new CredentialInheritanceDescriptor[0];
            FileCredentialDescriptors = fileCredentialDescriptors ?? new FileCredentialDescriptor[0];
        }

        public CredentialDescriptor[] FolderCredentialDescriptors { get; }

        public CredentialInheritanceDescriptor[] FolderCredentialInheritanceDescriptors { get; }

        public FileCredentialDescriptor[] FileCredentialDescriptors { get; }
    }
}
