using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.Processes;

namespace VelnoLin.Business.Provisioning.Operations
{
    /// <summary>
    /// Creates and deletes scheduled Windows tasks with the Windows task scheduler tool (schtasks.exe).
    /// </summary>
    public static class WindowsTaskOperations
    {
        /// <summary>
        /// Creates (or replaces) a task that runs <see cref="ICreateWindowsTask.ExecutingProgram"/> every
        /// <see cref="ICreateWindowsTask.DaysInterval"/> days at the time of <see cref="ICreateWindowsTask.TimeOfDay"/> under
        /// <see cref="ICreateWindowsTask.Account"/>. Throws <see cref="InvalidOperationException"/> when the tool fails.
        /// </summary>
        public static void CreateWindowsTask(ICreateWindowsTask task, CancellationToken cancellationToken)
        {
            if (task == null) throw new ArgumentNullException(nameof(task));
            cancellationToken.ThrowIfCancellationRequested();

            RunScheduler(BuildCreateArguments(task));
        }

        /// <summary>
        /// Deletes the task named <see cref="IDeleteWindowsTask.Name"/>; a task that does not exist is no error.
        /// </summary>
        public static void DeleteWindowsTask(IDeleteWindowsTask task, CancellationToken cancellationToken)
        {
            if (task == null) throw new ArgumentNullException(nameof(task));
            cancellationToken.ThrowIfCancellationRequested();

            if (RunScheduler($"/Query /TN {Quote(task.Name)}", throwOnFailure: false) != 0)
            {
                return;
            }

            RunScheduler($"/Delete /TN {Quote(task.Name)} /F");
        }

        /// <summary>
        /// The schtasks arguments that create the task, e.g.
        /// /Create /F /TN "Backup" /TR "\"C:\Tool.exe\" -dbbackup" /SC DAILY /MO 1 /ST 22:00 /RU "user" /RP "password".
        /// </summary>
        private static string BuildCreateArguments(ICreateWindowsTask task)
        {
            if (task == null) throw new ArgumentNullException(nameof(task));
            if (string.IsNullOrWhiteSpace(task.Name)) throw new ArgumentException("The task has no name.", nameof(task));
            if (string.IsNullOrWhiteSpace(task.ExecutingProgram)) throw new ArgumentException("The task has no program.", nameof(task));
            if (task.DaysInterval < 1) throw new ArgumentOutOfRangeException(nameof(task), "The days interval must be at least 1.");

            var taskRun = "\\\"" + task.ExecutingProgram + "\\\"";
            if (!string.IsNullOrWhiteSpace(task.CommandLineArguments))
            {
                taskRun += " " + task.CommandLineArguments.Replace("\"", "\\\"");
            }

            var sb = new StringBuilder("/Create /F")
                .Append(" /TN ").Append(Quote(task.Name))
                .Append(" /TR \"").Append(taskRun).Append('"')
                .Append(" /SC DAILY /MO ").Append(task.DaysInterval.ToString(CultureInfo.InvariantCulture))
                .Append(" /ST ").Append(task.TimeOfDay.ToString("HH:mm", CultureInfo.InvariantCulture));

            if (!string.IsNullOrWhiteSpace(task.Account))
            {
                sb.Append(" /RU ").Append(Quote(task.Account));
                if (!string.IsNullOrEmpty(task.Password))
                {
                    sb.Append(" /RP ").Append(Quote(task.Password));
                }
            }

            return sb.ToString();
        }

        private static int RunScheduler(string arguments, bool throwOnFailure = true)
        {
            var tool = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "schtasks.exe");
            var exitCode = ProcessHandler.StartProcessAndWait(tool, arguments, null,
                ProcessHandler.Options.Sync | ProcessHandler.Options.WaitForExit | ProcessHandler.Options.NoWindow, out var error);

            if (!string.IsNullOrEmpty(error))
            {
                throw new InvalidOperationException($"The task scheduler could not be run. {error}");
            }

            var code = exitCode.GetValueOrDefault();
            if (code != 0 && throwOnFailure)
            {
                throw new InvalidOperationException($"The task scheduler failed with exit code {code}.");
            }

            return code;
        }

        private static string Quote(string value)
        {
            return "\"" + (value ?? string.Empty).Replace("\"", "\\\"") + "\"";
        }
    }
}
