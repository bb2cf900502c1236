using System;
using System.IO;
using VelnoLin.Infrastructure.Core.Processes;

namespace VelnoLin.Business.Provisioning.Operations
{
    /// <summary>
    /// Runs the Windows network shell (netsh.exe) and returns its exit code.
    /// </summary>
    internal static class NetshTool
    {
        public static int Run(string arguments)
        {
            var tool = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "netsh.exe");
            var exitCode = ProcessHandler.StartProcessAndWait(tool, arguments, null,
                ProcessHandler.Options.Sync | ProcessHandler.Options.WaitForExit | ProcessHandler.Options.NoWindow, out var error);

            if (!string.IsNullOrEmpty(error))
            {
                throw new InvalidOperationException($"netsh could not be run. {error}");
            }

            return exitCode.GetValueOrDefault();
        }

        public static string Quote(string value)
        {
            return "\"" + (value ?? string.Empty).Replace("\"", string.Empty) + "\"";
        }
    }
}
