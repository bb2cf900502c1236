using System.Collections.Generic;
using System.IO;
using VelnoLin.Business.Provisioning.Contracts;

namespace VelnoLin.Business.Provisioning.Requests
{
    /// <summary>
    /// Copies the SidexisProxy executable and ini from the proxy folder into each destination
    /// folder (the XG install locations).
    /// </summary>
    public class XgVirtualizationRequest : IXgVirtualization
    {
        public XgVirtualizationRequest(IList<string> destinationFolders, string sidexisProxyFolder)
        {
            DestinationFolders = destinationFolders;
            SidexisProxyFolder = sidexisProxyFolder;
        }

        public IList<string> DestinationFolders { get; }

        public string SidexisProxyFolder { get; }

        public string SidexisProxyExeSource => Path.Combine(SidexisProxyFolder, "SidexisProxy.exe");

        public string SidexisProxyIniSource => Path.Combine(SidexisProxyFolder, "SidexisProxy.ini");
    }
}
