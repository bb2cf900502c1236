using System.Collections.Generic;
using System.IO;
using VelnoLin.Business.Provisioning.Contracts;

namespace VelnoLin.Business.Provisioning.Requests
{
    /// <summary>
    /// Copies the viewer setup from the source folder into the destination folder after deleting
    /// the obsolete files. The Tools folders lie below the two folders.
    /// </summary>
    public class DeployViewerSetupRequest : IDeployViewerSetup
    {
        public DeployViewerSetupRequest(string sourceDirectory, string destinationDirectory, List<string> obsoleteFiles)
        {
            SourceDirectory = sourceDirectory;
            DestinationDirectory = destinationDirectory;
            ObsoleteFiles = obsoleteFiles;
        }

        public string DestinationDirectory { get; }

        public string SourceDirectory { get; }

        public List<string> ObsoleteFiles { get; }

        public string SourceTools => Path.Combine(SourceDirectory, "Tools");

        public string DestTools => Path.Combine(DestinationDirectory, "Tools");
    }
}
