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
        /// How <see cref="StartProcessAndWait"/> runs a program.
        /// </summary>
        [Flags]
        public enum Options
        {
            None = 0,

            /// <summary>Run on the calling thread instead of a worker task.</summary>
            Sync = 1,

            /// <summary>Block until the program has ended and return its exit code.</summary>
            WaitForExit = 2,

            /// <summary>Start the program without a window.</summary>
            NoWindow = 4
        }

        /// <summary>
        /// Starts <paramref name="executable"/> with <paramref name="arguments"/> in <paramref name="workingDirectory"/>
        /// (the executable's folder when null). With <see cref="Options.WaitForExit"/> it waits for the program to end
        /// and returns its exit code; otherwise it returns null once the program has started. When the program is
        /// missing or cannot be started, <paramref name="error"/> tells why and null is returned.
        /// </summary>
        public static int? StartProcessAndWait(string executable, string arguments, string workingDirectory, Options options, out string error)
        {
            if (!options.HasFlag(Options.Sync))
            {
                string taskError = null;
                var task = System.Threading.Tasks.Task.Run(() => StartProcessAndWait(executable, arguments, workingDirectory, options | Options.Sync, out taskError));
                var result = task.Result;
                error = taskError;
                return result;
            }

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
                CreateNoWindow = options.HasFlag(Options.NoWindow),
                WorkingDirectory = workingDirectory ?? Path.GetDirectoryName(Path.GetFullPath(executable)) ?? string.Empty
            };

            try
            {
                using (var process = Process.Start(startInfo))
                {
                    if (process == null)
                    {
                        error = $"The process '{executable}' was not started.";
                        return null;
                    }

                    if (!options.HasFlag(Options.WaitForExit))
                    {
                        return null;
                    }

                    process.WaitForExit();
                    return process.ExitCode;
                }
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
