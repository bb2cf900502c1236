using System.Security.AccessControl;
using VelnoLin.Infrastructure.Core;

namespace VelnoLin.Business.Provisioning.Model
{
    /// <summary>
    /// Rights an account gets on a folder.
    /// </summary>
    public class CredentialDescriptor
    {
        public string Folder { get; set; }

        public WindowsAccountDescriptor WindowsAccountDescriptor { get; set; }

        public FileSystemRights FileSystemRights { get; set; }

        public bool CreateFolderIfNotExists { get; set; }

        public CredentialAction Action { get; set; } = CredentialAction.Allow;
    }

    public enum CredentialAction
    {
        Allow,
        Deny
    }

    public enum CredentialInheritance
    {
        AddIfNotExists,
        RemoveIfExists
    }

    /// <summary>
    /// Whether a folder inherits the rights of its parent.
    /// </summary>
    public class CredentialInheritanceDescriptor
    {
        public string Folder { get; set; }

        public bool CreateFolderIfNotExists { get; set; }

        public CredentialInheritance InheritanceAdjustment { get; set; }
    }

    /// <summary>
    /// Rights an account gets on a file.
    /// </summary>
    public class FileCredentialDescriptor
    {
        public string File { get; set; }

        public WindowsAccountDescriptor WindowsAccountDescriptor { get; set; }

        public FileSystemRights FileSystemRights { get; set; }

        public CredentialAction Action { get; set; } = CredentialAction.Allow;
    }
}
