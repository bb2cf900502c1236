/*
 * Writes each item of an export payload as an encoded image file into the export directory, and
 * asks the user before overwriting an existing file. ExportItems picks the target directory,
 * resolves the exporter for the format, and builds a task that keeps user input locked and the
 * workflow disabled while it loops over the items. For each item, TargetPathIsAvailable clears the
 * path or rejects it, possibly through the ShouldSkip dialog, and then ExportTools encodes the
 * item. Failures are collected and shown together in one message at the end. The task runs
 * synchronously or in the background depending on the payload's wait flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Fundamentals.UI.Controls.Dialog;
using VelnoLin.Shell.Contracts.Dialog;
using Option = VelnoLin.Fundamentals.UI.Controls.Dialog.Option;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using Evvovik.Export.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Business.Common.Contracts.Export;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Business.Export
{
    public class RasterImageExportWorker : IRasterImageExportWorker
    {
        private readonly ILogger _logger;
        private readonly Func<IProgressSequence> _progressSequenceFactory;
        private readonly IConfirmMessageController _confirmMessageController;
        private readonly IImporterExporterLocator _importerExporterLocator;
        private readonly IUserInputController _userInputController;
        private readonly IWorkflowManager _workflowManager;
        private readonly IDialogService _dialogService;

        public RasterImageExportWorker(ILoggerService loggerService, 
            Func<IProgressSequence> progressSequenceFactory, 
            IConfirmMessageController confirmMessageController, 
            IImporterExporterLocator importerExporterLocator, 
            IUserInputController userInputController,
            IWorkflowManager workflowManager, 
            IDialogService dialogService)
        {
            _logger = loggerService.GetLogger(GetType());

            this._progressSequenceFactory = progressSequenceFactory;
            _confirmMessageController = confirmMessageController;
            _importerExporterLocator = importerExporterLocator;
            _userInputController = userInputController;
            _workflowManager = workflowManager;
            _dialogService = dialogService;
        }

        public void ExportItems(RasterImageExportPayload exportPayload)
        {
            // Checked once before the task starts; a null, empty or missing directory makes the
            // export go to the system temp path instead.
            var exportDirectory = Directory.Exists(exportPayload.ExportDirectory) ? exportPayload.ExportDirectory : Path.GetTempPath();

            var rasterImageExporter = _importerExporterLocator.GetExporter(exportPayload.CodecFileFormat.SupportedFormatExtension) as IRasterImageFileExporter;

            var task = new Task(() =>
            {
                // Using blocks dispose in reverse order, so input stays locked until after the
                // progress sequence has ended, including while overwrite dialogs are open.
                using (_userInputController.LockWithProgress())
                using (var progressSequence = _progressSequenceFactory.Invoke())
                {
                    progressSequence.PublishStart(Resources.ExportProgressShortDescription,
                        string.Format(Resources.ExportProgressStartDescription, exportPayload.ExportItems.Count()),
                        minimumValue: 0,
                        currentValue: 0,
                        maximumValue: exportPayload.ExportItems.Count());

                    var progressValue = 0;

                    var errorList = new List<string>();
                    // Disabled for the whole loop and re-enabled after it; because each item's
                    // exceptions are caught inside the loop, item failures do not skip the
                    // re-enable.
                    _workflowManager.DisableWorkflow();
                    foreach (var exportItem in exportPayload.ExportItems)
                    {
                        var exportFilePath = Path.Combine(exportDirectory, exportItem.FileName);

                        progressSequence.LongDescription =
                            string.Format(Resources.ExportProgressDescription, exportFilePath);
                        try
                        {
                            // The continue also jumps past the progress step below, so skipped or
                            // rejected files do not advance the progress value.
                            if (!TargetPathIsAvailable(exportFilePath, errorList))
                            {
                                continue;
                            }

                            using (var encodedStream = ExportTools.GetEncodedStream(exportPayload.Anonymize, exportPayload.CodecFileFormat, exportItem, rasterImageExporter))
                            using (var fileStream = new FileStream(exportFilePath, FileMode.Create))
                            {
                                encodedStream.CopyTo(fileStream);
                            }
                        }
                        catch (Exception exception)
                        {
                            _logger.Error($"Error exporting {exportItem.FileName}", exception);

                            // Names added here are bare file names, while TargetPathIsAvailable
                            // adds full paths to the same list.
                            errorList.Add(exportItem.FileName);
                        }

                        progressSequence.PublishProgress(++progressValue);
                    }

                    _workflowManager.EnableWorkflow();

                    // Message dialog to show every file that failed to export
                    if (errorList.Any())
                    {
                        // Joins the entries one per line below the heading text, e.g. "a.png" and
                        // "b.png" give "...\na.png\nb.png"; the Any check prevents Aggregate from
                        // running on an empty list.
                        var failedExportsStr = $"{Resources.ExportItemErrorText}\n{errorList.Aggregate((left, right) => left + "\n" + right)}";
                        _confirmMessageController.Show(
                           new VelnoLin.Business.Model.Contracts.Events.ConfirmMessage(failedExportsStr, null, false));
                    }
                }
            });

            // RunSynchronously blocks the caller until the files are written and errors are shown;
            // Start returns immediately.
            if (exportPayload.WaitForCompletion)
            {
                task.RunSynchronously();
            }
            else
            {
                task.Start();
            }

        }

        /// <summary>
        /// Returns true when the path is free or the existing file has been deleted. It returns
        /// false when the user chooses to skip, which is not an error, or when the file is
        /// read-only or lacks write permission, which adds the path to the error list. The user is
        /// asked before the permission checks run. An exception from File.Delete reaches the
        /// caller's catch, which then records the file name.
        /// </summary>
        private bool TargetPathIsAvailable(string filepath, ICollection<string> error)
        {
            if (File.Exists(filepath))
            {
                if (ShouldSkip(filepath))
                {
                    _logger.Info($"Export of file {filepath} was skipped.");
                    return false;
                }

                if (filepath.IsFileReadOnly())
                {
                    _logger.Warn($"Can't overwrite file {filepath} because it is readonly.");
                    error.Add(filepath);
                    return false;
                }

                if (!filepath.HasWritePermissionOnFile())
                {
                    _logger.Warn($"User has no rights, to overwrite file {filepath}");
                    error.Add(filepath);
                    return false;
                }

                File.Delete(filepath);
            }

            return true;
        }

        /// <summary>
        /// Shows a two-option dialog and returns true only when the skip option created here comes
        /// back; anything else returned is treated as overwrite.
        /// </summary>
        private bool ShouldSkip(string exportFilePath)
        {
            var overwriteOption = new Option(Resources.RasterImageExportOverwriteDialogOptionOverwrite);
            var skipOption = new Option(Resources.RasterImageExportOverwriteDialogOptionSkip);

            var data = new OptionsDialogData(ApplicationInfo.Product,
                string.Format(Resources.RasterImageExportOverwriteDialogQuestion, exportFilePath),
                new List<Option>() { overwriteOption, skipOption });

            return _dialogService.ShowOptionsDialog(data) == skipOption;
        }
    }
}
