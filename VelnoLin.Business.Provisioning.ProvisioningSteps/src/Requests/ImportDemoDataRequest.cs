using System.IO;
using VelnoLin.Business.Provisioning.Contracts;

namespace VelnoLin.Business.Provisioning.Requests
{
    /// <summary>
    /// Imports the demo database that the server setup carries (Tools\DemoDB) with the installed
    /// Sidexis4.exe.
    /// </summary>
    public class ImportDemoDataRequest : IImportDemoData
    {
        public ImportDemoDataRequest(string installLocation, string serverSetupSource)
        {
            InstallLocation = installLocation;
            ServerSetupSource = serverSetupSource;
        }

        public string InstallLocation { get; }

        public string ServerSetupSource { get; }

        public string DemoDataFolder => Path.Combine(ServerSetupSource, "Tools", "DemoDB");

        public string SidexisExe => Path.Combine(InstallLocation, "Sidexis4.exe");
    }
}
