using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Shell.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Import;

namespace Evvovik.ImportModule
{
    /// <summary>
    /// Handles the catch-all "*" command line: the arguments are files or folders to import, for
    /// example "app.exe C:\scans\a.dcm C:\scans\series". They go to the import wizard like dropped
    /// files.
    /// </summary>
    public class CommandLineInterpreter
    {
        private readonly ImportWizard _importWizard;
        private readonly IImportWorker _importWorker;
        private readonly ILogger _logger;
        private readonly IAppClosable _appClosable;
        private readonly Func<IProgressSequence> _progressSequenceFactory;
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly IMediaImportListener _mediaImportListener;

        public CommandLineInterpreter(
            ImportWizard importWizard,
            IImportWorker importWorker,
            ILoggerService loggerService,
            IAppClosable appClosable,
            Func<IProgressSequence> progressSequenceFactory,
            IOwsEventAggregator eventAggregator,
            IMediaImportListener mediaImportListener)
        {
            _importWizard = importWizard;
            _importWorker = importWorker;
            _logger = loggerService.GetLogger(typeof(CommandLineInterpreter));
            _appClosable = appClosable;
            _progressSequenceFactory = progressSequenceFactory;
            _eventAggregator = eventAggregator;
            _mediaImportListener = mediaImportListener;
        }

        /// <summary>
        /// Runs on the command line handler's background task. Arguments naming no existing file or
        /// folder are reported in one message; with none left, nothing is imported.
        /// </summary>
        public void Execute(List<string> commandLineParts)
        {
            if (commandLineParts == null || commandLineParts.Count < 1)
            {
                return;
            }

            var paths = commandLineParts
                .Where(part => !string.IsNullOrWhiteSpace(part))
                .Select(part => part.Trim().Trim('"'))
                .ToList();
            var missingPaths = paths.Where(path => !File.Exists(path) && !Directory.Exists(path)).ToList();
            var existingPaths = paths.Except(missingPaths).ToList();

            if (missingPaths.Any())
            {
                _logger.Warn($"Command line import: not found: {string.Join(", ", missingPaths)}");
                var message = $"{Resources.Properties.Resources.DefaultImportSelectionErrorMessage}:\n{string.Join("\n", missingPaths)}";
                _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(message, null, false));
            }

            if (!existingPaths.Any())
            {
                return;
            }

            _logger.Info($"Command line import of {existingPaths.Count} path(s)");
            HandOverToWizard(existingPaths);
        }

        /// <summary>
        /// The wizard works on the UI thread. While it cannot take files (workflow disabled, UI locked
        /// or an exclusive workflow running) the user is told that import is not possible now.
        /// </summary>
        private void HandOverToWizard(IList<string> paths)
        {
            Action handOver = () =>
            {
                if (!_importWizard.CanDragDropToList)
                {
                    _logger.Info("Command line import: import is disabled at the moment");
                    _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(Resources.Properties.Resources.ImportDisabled, null, false));
                    return;
                }

                _importWizard.HandleFileImport(paths);
            };

            var dispatcher = Application.Current?.Dispatcher;

            if (dispatcher == null || dispatcher.CheckAccess())
            {
                handOver();
            }
            else
            {
                dispatcher.Invoke(handOver);
            }
        }
    }
}
