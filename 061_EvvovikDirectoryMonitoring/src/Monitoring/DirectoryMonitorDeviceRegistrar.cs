using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.Business.Import.Contracts;
using Evvovik.DirectoryMonitoring.Configuration;
using Evvovik.DirectoryMonitoring.InteractiveFileImport.Contracts;

namespace Evvovik.DirectoryMonitoring.Monitoring
{
    /// <summary>
    /// Watches the directories of the configured monitors. A new file with a monitored extension is
    /// imported: through the import interaction (the user checks and assigns the media) when the
    /// monitor asks for interactive association, else in the background with the patient data the
    /// file carries.
    /// </summary>
    public class DirectoryMonitorDeviceRegistrar : IDisposable
    {
        private const int READ_ATTEMPTS = 50;
        private const int READ_RETRY_DELAY_MS = 100;

        private readonly IImportModel _importModel;
        private readonly IImportWorkerInternal _importWorker;
        private readonly ImportConfiguration _importConfiguration;
        private readonly ILogger _logger;
        private readonly List<FileSystemWatcher> _watchers = new List<FileSystemWatcher>();
        private readonly object _watchersLock = new object();
        private SynchronizationContext _interactionContext;

        public DirectoryMonitorDeviceRegistrar(IImportModel importModel, IImportWorkerInternal importWorker, ImportConfiguration importConfiguration, ILoggerService loggerService)
        {
            _importModel = importModel;
            _importWorker = importWorker;
            _importConfiguration = importConfiguration;
            _logger = loggerService.GetLogger(GetType());
        }

        /// <summary>
        /// Starts watching every monitor of the configuration whose directory exists. Monitors
        /// without a directory or without file types are skipped. The import interaction is started
        /// on the thread that registers (the UI thread), since it opens the import view.
        /// </summary>
        public void RegisterDirectoryMonitorDevices(DirectoryMonitoringConfiguration configuration)
        {
            _interactionContext = SynchronizationContext.Current;

            foreach (var monitor in configuration?.Monitors ?? new List<DirectoryMonitorConfiguration>())
            {
                if (string.IsNullOrWhiteSpace(monitor.Directory) || monitor.FileExtensions == null || !monitor.FileExtensions.Any())
                {
                    continue;
                }

                if (!Directory.Exists(monitor.Directory))
                {
                    _logger.WarnFormat("Directory monitoring '{0}': directory '{1}' not found, not monitored.", monitor.Name, monitor.Directory);
                    continue;
                }

                var watcher = new FileSystemWatcher(monitor.Directory)
                {
                    IncludeSubdirectories = monitor.IncludeSubfolders,
                    NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName
                };
                var watchedMonitor = monitor;
                watcher.Created += (sender, e) => OnFileArrived(watchedMonitor, e.FullPath);
                watcher.Renamed += (sender, e) => OnFileArrived(watchedMonitor, e.FullPath);
                watcher.Error += (sender, e) => _logger.Error($"Directory monitoring '{watchedMonitor.Name}' failed.", e.GetException());
                watcher.EnableRaisingEvents = true;

                lock (_watchersLock)
                {
                    _watchers.Add(watcher);
                }

                _logger.InfoFormat("Directory monitoring '{0}' watches '{1}'.", monitor.Name, monitor.Directory);
            }
        }

        /// <summary>
        /// Stops and drops every watcher.
        /// </summary>
        public void UnregisterDirectoryMonitorDevices()
        {
            List<FileSystemWatcher> watchers;
            lock (_watchersLock)
            {
                watchers = _watchers.ToList();
                _watchers.Clear();
            }

            foreach (var watcher in watchers)
            {
                watcher.EnableRaisingEvents = false;
                watcher.Dispose();
            }
        }

        public void Dispose()
        {
            UnregisterDirectoryMonitorDevices();
        }

        /// <summary>
        /// True when the file matches one of the monitor's file types: a pattern such as "*.dcm"
        /// matches the extension (ignoring case), a plain name such as "DICOMDIR" the file name.
        /// </summary>
        internal static bool IsMonitoredFile(DirectoryMonitorConfiguration monitor, string path)
        {
            var fileName = Path.GetFileName(path);
            if (string.IsNullOrEmpty(fileName) || monitor.FileExtensions == null)
            {
                return false;
            }

            return monitor.FileExtensions.Any(pattern =>
                pattern.StartsWith("*")
                    ? fileName.EndsWith(pattern.Substring(1), StringComparison.OrdinalIgnoreCase)
                    : string.Equals(fileName, pattern, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Imports a file that appeared in a monitored directory, once the writer has released it.
        /// </summary>
        internal void OnFileArrived(DirectoryMonitorConfiguration monitor, string path)
        {
            if (!IsMonitoredFile(monitor, path) || !WaitUntilReadable(path))
            {
                return;
            }

            var files = new List<string> { path };

            if (monitor.InteractiveAssociation)
            {
                void StartInteraction(object state)
                {
                    try
                    {
                        _importModel.AddItems(files, monitor.DeleteSourceFiles);
                    }
                    catch (Exception exception)
                    {
                        _logger.Error($"Directory monitoring '{monitor.Name}': import of '{path}' could not be started.", exception);
                    }
                }

                if (_interactionContext != null)
                {
                    _interactionContext.Post(StartInteraction, null);
                }
                else
                {
                    StartInteraction(null);
                }

                return;
            }

            _importWorker.QueueForGatherAndStorage(files, null, monitor.DeleteSourceFiles, false, _importConfiguration.ImportDuplicates, result =>
            {
                foreach (var error in result.NotImportedFilesDueToImportError.Concat(result.NotImportedDuplicates))
                {
                    _logger.WarnFormat("Directory monitoring '{0}': not imported: {1}", monitor.Name, error);
                }
            });
        }

        /// <summary>
        /// A file announced as created may still be written; waits until it can be opened alone.
        /// False when it vanished or stayed locked.
        /// </summary>
        private static bool WaitUntilReadable(string path)
        {
            for (var attempt = 0; attempt < READ_ATTEMPTS; attempt++)
            {
                if (!File.Exists(path))
                {
                    return false;
                }

                try
                {
                    using (File.Open(path, FileMode.Open, FileAccess.Read, FileShare.None))
                    {
                        return true;
                    }
                }
                catch (IOException)
                {
                    Thread.Sleep(READ_RETRY_DELAY_MS);
                }
                catch (UnauthorizedAccessException)
                {
                    Thread.Sleep(READ_RETRY_DELAY_MS);
                }
            }

            return false;
        }
    }
}
