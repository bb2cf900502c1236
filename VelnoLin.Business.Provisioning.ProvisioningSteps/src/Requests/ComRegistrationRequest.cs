using VelnoLin.Business.Provisioning.Contracts;

namespace VelnoLin.Business.Provisioning.Requests
{
    /// <summary>
    /// Runs a COM registration batch file with its arguments in a working directory.
    /// </summary>
    public class ComRegistrationRequest : IComBatchExecutionOperation
    {
        public ComRegistrationRequest(string batchFile, string arguments, string workingDirectory)
        {
            BatchFile = batchFile;
            Arguments = arguments;
            WorkingDirectory = workingDirectory;
        }

        public string Arguments { get; }

        public string BatchFile { get; }

        public string WorkingDirectory { get; }
    }
}
