using VelnoLin.Business.Provisioning.Contracts;

namespace VelnoLin.Business.Provisioning.Requests
{
    /// <summary>
    /// Names the install location whose legacy folder is restored.
    /// </summary>
    public class RestoreLegacyFolderRequest : IRestoreLegacyFolder
    {
        public RestoreLegacyFolderRequest(string destinationDirectory)
        {
            DestinationDirectory = destinationDirectory;
        }

        public string DestinationDirectory { get; }
    }
}
