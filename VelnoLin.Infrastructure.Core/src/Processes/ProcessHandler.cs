using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;

namespace VelnoLin.Infrastructure.Core.Processes
{
    /// <summary>
    /// Starts other programs.
    /// </summary>
    public static class ProcessHandler
    {
        /// <summary>
        /// Starts <paramref name="executable"/> with <paramref name="arguments"/> in the executable's folder
        /// and returns without waiting for it. On success <paramref name="error"/> is null and the started
        /// process is returned; when the program is missing or cannot be started, <paramref name="error"/>
        /// tells why and null is returned.
        /// </summary>
        public static Process StartProcessAndForget(string executable, string arguments, out string error)
        {
            error = null;

            if (string.IsNullOrWhiteSpace(executable))
            {
                error = "No executable was given.";
                return null;
            }

            if (!File.Exists(executable))
            {
                error = $"The executable '{executable}' does not exist.";
                return null;
            }

            var startInfo = new ProcessStartInfo(executable, arguments ?? string.Empty)
            {
                UseShellExecute = false,
                WorkingDirectory = Path.GetDirectoryName(Path.GetFullPath(executable)) ?? string.Empty
            };

            try
            {
                var process = Process.Start(startInfo);
                if (process == null)
                {
                    error = $"The process '{executable}' was not started.";
                }

                return process;
            }
            catch (Win32Exception exception)
            {
                error = exception.Message;
            }
            catch (InvalidOperationException exception)
            {
                error = exception.Message;
            }

            return null;
        }
    }
}
