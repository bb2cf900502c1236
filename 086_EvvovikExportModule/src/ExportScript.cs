/*
 * Writes a batch of raster export items to files in one directory on a background task, with a
 * strategy doing the encoding and deciding whether existing files are skipped. While it runs, the
 * workflow is disabled, user input is locked behind a progress display and a progress sequence
 * counts processed items. Per-item failures don't abort the batch; they are gathered and reported
 * in one confirm message at the end, and the caller receives the paths of the files that were
 * written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Tools.Extensions;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Shell.Contracts.UserInput;
using Evvovik.ExportModule.ExportItemChooser;
using Evvovik.Export.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.ExportModule
{
    public class ExportScript
    {
        private readonly ILogger _logger;
        private readonly Func<IProgressSequence> _progressSequenceFactory;
        private readonly IConfirmMessageController _confirmMessageController;
        private readonly IUserInputController _userInputController;
        private readonly IWorkflowManager _workflowManager;

        public ExportScript(ILoggerService loggerService, Func<IProgressSequence> progressSequenceFactory, IConfirmMessageController confirmMessageController, IUserInputController userInputController, IWorkflowManager workflowManager)
        {
            _logger = loggerService.GetLogger(GetType());
            _progressSequenceFactory = progressSequenceFactory;
            _confirmMessageController = confirmMessageController;
            _userInputController = userInputController;
            _workflowManager = workflowManager;
        }

        internal Task<IList<string>> RunExport(IList<IRasterImageExportItem> exportItems, string exportDirectory, IExportScriptStrategy exportScriptStrategy)
        {
            // Runs on a thread pool thread so the caller can await the list of written paths.
            return Task.Run(() => DoRunExport(exportItems, exportDirectory, exportScriptStrategy));
        }

        private IList<string> DoRunExport(IList<IRasterImageExportItem> exportItems, string exportDirectory, IExportScriptStrategy exportScriptStrategy)
        {
            // The workflow is re-enabled only after the input lock and the progress sequence have
            // been disposed.
            _workflowManager.DisableWorkflow();
            var result = new List<string>();
            using (_userInputController.LockWithProgress())
            {
                using (var progressSequence = _progressSequenceFactory())
                {
                    // The item count is the end value, so one increment per item reaches it
                    // exactly after the last item.
                    progressSequence.PublishStart(
                        Resources.ExportScript_Progress,
                        0f,
                        0f,
                        exportItems.Count);

                    var currentProgress = 0;
                    var errors = new List<string>();
                    // Example: with three items where the second's file exists and the strategy
                    // says skip, progress publishes 1, 2 and 3, the result holds two paths and no
                    // message is shown.
                    foreach (var item in exportItems)
                    {
                        var filepath = Path.Combine(exportDirectory, item.FileName);
                        try
                        {
                            if (!TargetPathIsAvailable(filepath, errors, exportScriptStrategy.ShouldSkip))
                            {
                                continue;
                            }

                            // FileMode.Create creates the file or truncates it; the path joins the
                            // result only after WriteToStream returns.
                            using (var outputStream = new FileStream(filepath, FileMode.Create))
                            {
                                exportScriptStrategy.WriteToStream(item, outputStream);
                                result.Add(filepath);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any exception, including one from the availability check, records
                            // the item's file name rather than its full path, and the loop
                            // continues.
                            _logger.Error("Error exporting " + item.FileName, ex);
                            errors.Add(item.FileName);
                        }

                        // Progress advances for written, skipped and failed items alike.
                        progressSequence.PublishProgress(++currentProgress);
                    }

                    if (errors.Any())
                    {
                        var failedFiles = string.Join("\n", errors);
                        // Failures are listed one per line after the strategy's prefix and the
                        // localized failure text.
                        string messageText = exportScriptStrategy.ErrorPrefix + Resources.ExportScript_ErrorMessage_ExportItemFailed + "\n" + failedFiles;
                        _confirmMessageController.Show(new ConfirmMessage(messageText, null, false));
                    }
                }
            }

            _workflowManager.EnableWorkflow();
            return result;
        }

        private bool TargetPathIsAvailable(string filepath, ICollection<string> error, Func<string, bool> shouldSkip)
        {
            // A missing file needs no checks. An existing file is skipped if the strategy says so
            // (logged, not an error). It is rejected if read-only or not writable by the current
            // user, which adds the full path to the errors. Otherwise it is deleted so the export
            // can create it afresh.
            if (!File.Exists(filepath))
            {
                return true;
            }

            if (shouldSkip(filepath))
            {
                _logger.Info("Export of file " + filepath + " was skipped.");
                return false;
            }

            if (filepath.IsFileReadOnly())
            {
                _logger.Warn("Can't overwrite file " + filepath + " because it is readonly.");
                error.Add(filepath);
                return false;
            }

            if (!filepath.HasCurrentUserPermissionToWriteOnFile())
            {
                _logger.Warn("User has no rights, to overwrite file " + filepath);
                error.Add(filepath);
                return false;
            }

            File.Delete(filepath);
            return true;
        }
    }
}
