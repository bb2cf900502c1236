using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Infrastructure.Core.IO
{
    public static class FileHandler
    {
        /// <summary>
        /// Whether the file exists, waiting at most <paramref name="timeoutInMs"/> (a share that does not answer counts as
        /// a missing file).
        /// </summary>
        public static bool ExistsAsync(string filePath, int timeoutInMs, CancellationToken cancellationToken)
        {
            if (string.IsNullOrWhiteSpace(filePath)) return false;
            var check = Task.Run(() => File.Exists(filePath), cancellationToken);
            return check.Wait(timeoutInMs, cancellationToken) && check.Result;
        }
    }

    public static class DriveHandler
    {
        /// <summary>
        /// The fixed drive with the most free space ("D:"); null, with the reason in <paramref name="errorMessage"/>,
        /// when there is none that is ready.
        /// </summary>
        public static string FindFixedDriveWithMaxAvailableFreeSpace(out string errorMessage)
        {
            try
            {
                var drive = DriveInfo.GetDrives()
                    .Where(d => d.DriveType == DriveType.Fixed && d.IsReady)
                    .OrderByDescending(d => d.AvailableFreeSpace)
                    .FirstOrDefault();
                errorMessage = drive == null ? "No fixed drive is ready." : null;
                return drive?.Name.TrimEnd('\\', '/');
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                errorMessage = ex.Message;
                return null;
            }
        }
    }
}
