using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.Business.Import.Contracts.Events;
using Evvovik.Sidexis.Business.Common.Contracts.Import;

namespace Evvovik.ImportModule
{
    /// <summary>
    /// Brings what the environment delivers to the import wizard: files dropped on or pasted into the
    /// main window, an image pasted from the clipboard, import requests of the file selection and the
    /// temporary import folders announced by notification (republished as
    /// <see cref="TempImportFilesAvailableEvent"/>, which the wizard handles).
    /// </summary>
    public class WpfEnvironmentToImportAdapter
    {
        private readonly ImportWizard _importWizard;
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly INotificationReceiver _notificationReceiver;
        private readonly ILogger _logger;

        private readonly List<IDisposable> _registrations = new List<IDisposable>();
        private bool _dragAndDropEnabled = true;
        private bool _isRunning;
        private Window _mainWindow;

        public WpfEnvironmentToImportAdapter(
            ImportWizard importWizard,
            IOwsEventAggregator eventAggregator,
            INotificationReceiver notificationReceiver,
            ILoggerService loggerService)
        {
            _importWizard = importWizard;
            _eventAggregator = eventAggregator;
            _notificationReceiver = notificationReceiver;
            _logger = loggerService.GetLogger(typeof(WpfEnvironmentToImportAdapter));
        }

        /// <summary>
        /// Dropping and pasting are taken only while enabled (the file selection turns it off while
        /// it is shown) and while the wizard accepts new files.
        /// </summary>
        internal bool CanTakeFiles => _dragAndDropEnabled && _importWizard.CanDragDropToList;

        /// <summary>
        /// Starts listening; a second call does nothing. Runs on the UI thread, where the main window
        /// is hooked up if there is one.
        /// </summary>
        public void Run()
        {
            if (_isRunning)
            {
                return;
            }

            _isRunning = true;

            _registrations.Add(_notificationReceiver.RegisterFor<TempImportFilesAvailableNotification>(OnTempImportFilesAvailable));
            _eventAggregator.GetEvent<StartImportRequestEvent>().Subscribe(OnStartImportRequest, OwsThreadOption.UIThread, true);
            _eventAggregator.GetEvent<SetDragAndDropBehaviorEvent>().Subscribe(enabled => _dragAndDropEnabled = enabled, OwsThreadOption.PublisherThread, true);

            HookMainWindow(Application.Current?.MainWindow);
        }

        internal void OnTempImportFilesAvailable(TempImportFilesAvailableNotification notification)
        {
            var folderPath = notification?.FolderPath;

            if (string.IsNullOrEmpty(folderPath))
            {
                _logger.Warn("Temp import notification without a folder is ignored");
                return;
            }

            _eventAggregator.GetEvent<TempImportFilesAvailableEvent>().Publish(new TempImportPath(folderPath));
        }

        private void OnStartImportRequest(List<string> selectedFiles)
        {
            if (selectedFiles == null || !selectedFiles.Any())
            {
                return;
            }

            _importWizard.HandleFileImport(selectedFiles);
        }

        private void HookMainWindow(Window mainWindow)
        {
            if (mainWindow == null)
            {
                _logger.Info("No main window; dropping and pasting files are not available");
                return;
            }

            _mainWindow = mainWindow;
            _mainWindow.AllowDrop = true;
            _mainWindow.PreviewDragOver += OnDragOver;
            _mainWindow.Drop += OnDrop;
            _mainWindow.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, OnPaste, OnCanPaste));
        }

        private void OnDragOver(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                return;
            }

            e.Effects = CanTakeFiles ? DragDropEffects.Copy : DragDropEffects.None;
            e.Handled = true;
        }

        private void OnDrop(object sender, DragEventArgs e)
        {
            if (!CanTakeFiles || !(e.Data.GetData(DataFormats.FileDrop) is string[] paths) || paths.Length == 0)
            {
                return;
            }

            e.Handled = true;
            _importWizard.HandleFileImport(paths.ToList());
        }

        private void OnCanPaste(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanTakeFiles && (Clipboard.ContainsFileDropList() || Clipboard.ContainsImage());
        }

        /// <summary>
        /// Pasted files are imported like dropped ones; a pasted image is imported as one bitmap.
        /// </summary>
        private void OnPaste(object sender, ExecutedRoutedEventArgs e)
        {
            if (!CanTakeFiles)
            {
                return;
            }

            if (Clipboard.ContainsFileDropList())
            {
                StringCollection files = Clipboard.GetFileDropList();
                _importWizard.HandleFileImport(files.Cast<string>().ToList());
            }
            else if (Clipboard.ContainsImage())
            {
                var image = Clipboard.GetImage();

                if (image != null)
                {
                    _importWizard.AddItems(new IStreamProvider[] { new StaticStreamProvider(image) });
                }
            }
        }
    }
}
