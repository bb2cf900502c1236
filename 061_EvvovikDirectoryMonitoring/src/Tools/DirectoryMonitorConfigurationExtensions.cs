using System;
using System.Collections.Generic;
using System.Linq;
using Evvovik.DirectoryMonitoring.Configuration;

namespace Evvovik.DirectoryMonitoring.Tools
{
    /// <summary>
    /// Conversions between the settings page's monitors and the stored configuration, and the
    /// comparison that tells whether the page holds unsaved changes.
    /// </summary>
    public static class DirectoryMonitorConfigurationExtensions
    {
        public static DirectoryMonitorConfiguration ToDirectoryMonitorConfiguration(this DirectoryMonitorConfigurationViewModel monitor)
        {
            return new DirectoryMonitorConfiguration
            {
                Guid = monitor.Guid,
                Name = monitor.Name,
                Directory = monitor.Directory,
                Icon = monitor.Icon,
                IncludeSubfolders = monitor.IncludeSubfolders,
                DeleteSourceFiles = monitor.DeleteSourceFiles,
                InteractiveAssociation = monitor.InteractiveAssociation,
                FileExtensions = new List<string>(monitor.FileExtensions)
            };
        }

        public static IEnumerable<DirectoryMonitorConfiguration> ToDirectoryMonitoringConfiguration(this IEnumerable<DirectoryMonitorConfigurationViewModel> monitors)
        {
            return monitors.Select(ToDirectoryMonitorConfiguration).ToList();
        }

        /// <summary>
        /// True when the edited monitors differ from the stored ones: a monitor added or removed
        /// (matched by Guid), or any of its settings changed. File extensions count as changed only
        /// when the set differs, not the order.
        /// </summary>
        public static bool CheckModification(this IEnumerable<DirectoryMonitorConfiguration> monitors, IEnumerable<DirectoryMonitorConfiguration> storedMonitors)
        {
            var current = monitors.ToList();
            var stored = storedMonitors.ToList();

            if (current.Count != stored.Count)
            {
                return true;
            }

            foreach (var monitor in current)
            {
                var storedMonitor = stored.FirstOrDefault(s => s.Guid == monitor.Guid);
                if (storedMonitor == null || !AreEqual(monitor, storedMonitor))
                {
                    return true;
                }
            }

            return false;
        }

        private static bool AreEqual(DirectoryMonitorConfiguration a, DirectoryMonitorConfiguration b)
        {
            var extensionsA = a.FileExtensions ?? new List<string>();
            var extensionsB = b.FileExtensions ?? new List<string>();

            return string.Equals(a.Name, b.Name, StringComparison.Ordinal)
                   && string.Equals(a.Directory ?? string.Empty, b.Directory ?? string.Empty, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(a.Icon ?? string.Empty, b.Icon ?? string.Empty, StringComparison.Ordinal)
                   && a.IncludeSubfolders == b.IncludeSubfolders
                   && a.DeleteSourceFiles == b.DeleteSourceFiles
                   && a.InteractiveAssociation == b.InteractiveAssociation
                   && extensionsA.Count == extensionsB.Count
                   && !extensionsA.Except(extensionsB, StringComparer.OrdinalIgnoreCase).Any();
        }
    }
}
