namespace VelnoLin.Infrastructure.Core.Processes
{
    /// <summary>
    /// Exit codes the program's processes end with (passed to Environment.Exit).
    /// </summary>
    public enum ProcessExitCode
    {
        Ok = 0,
        GeneralError = 1,
        SidexisInitError = 2
    }
}
