using System;
using System.Globalization;
using System.Text;
using System.Threading;
using VelnoLin.Business.Provisioning.Contracts;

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

            SystemTool.Run("schtasks.exe", BuildCreateArguments(task), $"create the Windows task '{task.Name}'");
        }

        /// <summary>
        /// Deletes the task named <see cref="IDeleteWindowsTask.Name"/>; a task that does not exist is no error.
        /// </summary>
        public static void DeleteWindowsTask(IDeleteWindowsTask task, CancellationToken cancellationToken)
        {
            if (task == null) throw new ArgumentNullException(nameof(task));
            cancellationToken.ThrowIfCancellationRequested();

            if (SystemTool.Run("schtasks.exe", $"/Query /TN {Quote(task.Name)}", $"query the Windows task '{task.Name}'", false) != 0)
            {
                return;
            }

            SystemTool.Run("schtasks.exe", $"/Delete /TN {Quote(task.Name)} /F", $"delete the Windows task '{task.Name}'");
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

        private static string Quote(string value)
        {
            return "\"" + (value ?? string.Empty).Replace("\"", "\\\"") + "\"";
        }
    }
}
