using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Evvovik.DirectoryMonitoring.Configuration;
using Evvovik.FileWatch.Resources.Properties;

namespace Evvovik.DirectoryMonitoring.Tools
{
    /// <summary>
    /// Checks one monitor against the rules of the settings page and against the other monitors.
    /// </summary>
    public class MonitoringConfigurationValidator
    {
        /// <summary>
        /// Returns the first error of the monitor, or <see cref="string.Empty"/> when it is valid: a
        /// name is required and unique (ignoring case) among the monitors, a directory is required
        /// and not watched by another monitor, and at least one file type is monitored.
        /// </summary>
        public string ValidateMonitor(DirectoryMonitorConfiguration monitor, IEnumerable<DirectoryMonitorConfiguration> monitors)
        {
            var others = monitors.Where(m => m.Guid != monitor.Guid).ToList();

            if (string.IsNullOrWhiteSpace(monitor.Name))
            {
                return Resources.ValidationNameEmpty;
            }

            if (others.Any(m => string.Equals(m.Name?.Trim(), monitor.Name.Trim(), StringComparison.OrdinalIgnoreCase)))
            {
                return Resources.ValidationNameNotUnique;
            }

            if (string.IsNullOrWhiteSpace(monitor.Directory))
            {
                return Resources.ValidationDirectoryEmpty;
            }

            if (others.Any(m => !string.IsNullOrWhiteSpace(m.Directory) && string.Equals(NormalizeDirectory(m.Directory), NormalizeDirectory(monitor.Directory), StringComparison.OrdinalIgnoreCase)))
            {
                return Resources.ValidationDirectoryNotUnique;
            }

            if (monitor.FileExtensions == null || !monitor.FileExtensions.Any())
            {
                return Resources.ValidationNoFileExtensions;
            }

            return string.Empty;
        }

        private static string NormalizeDirectory(string directory)
        {
            return directory.Trim().TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar, '\\', '/');
        }
    }
}
