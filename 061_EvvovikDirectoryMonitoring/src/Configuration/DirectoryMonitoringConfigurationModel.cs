/*
 * Sits between stored directory-monitor configurations, the editor and device registration. Reads
 * and writes go through DirectoryMonitoringConfigurationProvider, and saving also unregisters all
 * monitor devices and registers them again from the saved list. Offered file extensions come only
 * from importers that allow directory monitoring. It also creates new entries with defaults and a
 * numbered default name, and decides whether a set of extensions permits background import.
 */
using Evvovik.DirectoryMonitoring.Monitoring;
using Evvovik.FileWatch.Resources.Properties;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Tools.Extensions;

namespace Evvovik.DirectoryMonitoring.Configuration
{
    public class DirectoryMonitoringConfigurationModel
    {
        private readonly DirectoryMonitoringConfigurationProvider _directoryMonitoringConfigurationProvider;
        private readonly IImporterExporterLocator _importerExporterLocator;
        private readonly DirectoryMonitorDeviceRegistrar _directoryMonitorDeviceRegistrar;

        public DirectoryMonitoringConfigurationModel(DirectoryMonitoringConfigurationProvider directoryMonitoringConfigurationProvider, 
            DirectoryMonitorDeviceRegistrar directoryMonitorDeviceRegistrar, IImporterExporterLocator importerExporterLocator)
        {
            _directoryMonitorDeviceRegistrar = directoryMonitorDeviceRegistrar;
            _importerExporterLocator = importerExporterLocator;
            _directoryMonitoringConfigurationProvider = directoryMonitoringConfigurationProvider;
        }

        /// <summary>
        /// Get the configured (user defined) directory monitorings
        /// </summary>
        /// <returns></returns>
        public IEnumerable<DirectoryMonitorConfiguration> GetMonitors()
        {
            // Monitors may be null in the loaded configuration; an empty list is returned then, so
            // callers can enumerate without a null check.
            var records = _directoryMonitoringConfigurationProvider.LoadConfiguration().Monitors;
            return records ?? new List<DirectoryMonitorConfiguration>();
        }

        /// <summary>
        /// Save the configured directory monitorings (user defined)
        /// </summary>
        /// <param name="monitors"></param>
        public void SaveMonitors(IEnumerable<DirectoryMonitorConfiguration> monitors)
        {
            // The sequence is materialized once, so the same list is stored and used for
            // registration.
            var configuration = new DirectoryMonitoringConfiguration {Monitors = monitors.ToList()};

            _directoryMonitoringConfigurationProvider.SaveConfiguration(configuration);

            // Unregistering first means devices of deleted monitors do not stay registered next to
            // the new set.
            _directoryMonitorDeviceRegistrar.UnregisterDirectoryMonitorDevices();
            _directoryMonitorDeviceRegistrar.RegisterDirectoryMonitorDevices(configuration);
        }

        /// <summary>
        /// Get all supported file extensions for directory monitoring configuration
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> GetSupportedFileExtensions()
        {
            // Extensions from all eligible importers are merged and deduplicated on their raw
            // value, then prefixed with "*" except DICOMDIR and sorted; a raw ".tif" becomes
            // "*.tif", the form BackgroundImportAllowed compares against.
            return _importerExporterLocator.Importers
                 .Where(importer => importer.CanFilesBeDirectoryMonitored)
                 .SelectMany(importer => importer.GetSupportedFileExtensions())
                 .Distinct()
                 .Select(s => s == "DICOMDIR" ? s : "*" + s) //Dicomdir was added without * to be deprecated in the future with a new DICOMDIR file ending
                 .OrderBy(s => s);
        }

        /// <summary>
        /// Create a new empty directory monitoring with all properties initialized
        /// </summary>
        /// <returns></returns>
        public DirectoryMonitorConfiguration CreateMonitorConfiguration(IEnumerable<DirectoryMonitorConfiguration> monitors)
        {
            // New entries start interactive, without subfolders or source deletion, with an empty
            // directory and no extensions; the name is derived from the passed monitors so it
            // continues their numbering.
            return new DirectoryMonitorConfiguration
            {
                Guid = Guid.NewGuid(),
                Name = GenerateNewMonitorName(monitors),
                Directory = string.Empty,
                Icon = GetDefaultMonitorIconResourceString(),
                IncludeSubfolders = false,
                InteractiveAssociation = true,
                DeleteSourceFiles = false,
                FileExtensions = new List<string>()
            };
        }

        /// <summary>
        /// Return the default monitor icon ressource string
        /// </summary>
        /// <returns></returns>
        public string GetDefaultMonitorIconResourceString()
        {
            return "pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/Big/IconListOpen.png";
        }

        /// <summary>
        /// True only when the list is non-empty and every entry is *.dcm, DICOMDIR, *.tif or
        /// *.tiff, compared case-insensitively; e.g. {"*.DCM", "DICOMDIR"} gives true, {"*.dcm",
        /// "*.jpg"} gives false at "*.jpg", and an empty list passes the loop but fails Any.
        /// </summary>
        public bool BackgroundImportAllowed(IEnumerable<string> fileExtensions)
        {
            foreach (var extension in fileExtensions)
            {
                if (!extension.Equals("*.dcm", StringComparison.OrdinalIgnoreCase) && 
                    !extension.Equals("DICOMDIR", StringComparison.OrdinalIgnoreCase) &&
                    !extension.Equals("*.tif", StringComparison.OrdinalIgnoreCase) && 
                    !extension.Equals("*.tiff", StringComparison.OrdinalIgnoreCase))
                        return false;
            }
            return fileExtensions.Any();
        }

        /// <summary>
        /// Registers devices from the stored configuration; unlike SaveMonitors it does not
        /// unregister first.
        /// </summary>
        public void RegisterDirectoryMonitoringDevices()
        {
            var configuration = _directoryMonitoringConfigurationProvider.LoadConfiguration();
            _directoryMonitorDeviceRegistrar.RegisterDirectoryMonitorDevices(configuration);
        }

        #region Private Methods

        /// <summary>
        /// Collects the numbers used after the default name and returns the default name followed
        /// by the largest plus one, or 1 when none is found; e.g. "Undefined 2" and "Undefined 5"
        /// yield "Undefined 6".
        /// </summary>
        internal string GenerateNewMonitorName(IEnumerable<DirectoryMonitorConfiguration> monitors)
        {
            var numbers = new List<int>();
            // The resource text is used when present, otherwise the literal fallback.
            var defaultName = string.IsNullOrEmpty(Resources.Undefined) ? "Undefined" : Resources.Undefined;

            foreach (var monitor in monitors)
            {
                if (monitor.Name.StartsWith(defaultName))
                {
                    var splitString = monitor.Name.Split(' ');
                    // A name without a space, such as the bare default name, contributes no
                    // number.
                    if (splitString.Length > 1)
                    {
                        // Takes the first run of digits in the second space-separated word, so
                        // "Undefined 3a" contributes 3 while "Undefined x" is skipped.
                        var number = Regex.Match(monitor.Name.Split(' ')[1], @"\d+").Value;
                        if (number.IsNullOrEmpty()) continue;
                        numbers.Add(int.Parse(number));
                    }
                }
            }

            return $"{defaultName} {(numbers.Any() ? (numbers.Max() + 1).ToString() : "1")}";
        }

        #endregion
    }
}
