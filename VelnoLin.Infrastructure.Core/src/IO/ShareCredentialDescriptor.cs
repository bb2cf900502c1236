using System.Security.AccessControl;

namespace VelnoLin.Infrastructure.Core.IO
{
    /// <summary>
    /// The rights one Windows account gets on a share or its folder.
    /// </summary>
    public class ShareCredentialDescriptor
    {
        public WindowsAccountDescriptor WindowsAccountDescriptor { get; set; }

        public FileSystemRights FileSystemRights { get; set; }

        public AccessControlType AccessControlType { get; set; } = AccessControlType.Allow;

        public override string ToString()
        {
            return $"{WindowsAccountDescriptor}: {AccessControlType} {FileSystemRights}";
        }
    }
}
