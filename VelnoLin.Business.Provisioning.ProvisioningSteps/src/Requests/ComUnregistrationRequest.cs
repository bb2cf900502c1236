using VelnoLin.Business.Provisioning.Contracts;

namespace VelnoLin.Business.Provisioning.Requests
{
    /// <summary>
    /// Runs the COM unregistration batch file in its working directory; the batch file gets the
    /// install location of the product to unregister as its argument.
    /// </summary>
    public class ComUnregistrationRequest : IComBatchExecutionOperation
    {
        public ComUnregistrationRequest(string batchFile, string workingDirectory, string installLocation)
        {
            BatchFile = batchFile;
            WorkingDirectory = workingDirectory;
            InstallLocation = installLocation;
        }

        public string InstallLocation { get; }

        public string Arguments => InstallLocation ?? string.Empty;

        public string BatchFile { get; }

        public string WorkingDirectory { get; }
    }
}
