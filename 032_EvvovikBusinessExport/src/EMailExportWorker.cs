/*
 * Exports the items of a mail payload as encoded image files into a per-user temporary folder and
 * hands the written files to the MAPI mail service as attachments. SendMail resolves the exporter
 * for the payload's format, then builds a task that encodes each item through
 * ExportTools.GetEncodedStream while publishing progress. The task reports failed items through
 * the confirm message controller and creates the mail only when every item succeeded. Depending on
 * the payload's wait flag, the task runs on the calling thread or is started in the background. At
 * construction, an optional configuration section sets the mail service's detection override flag.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.IO;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Messaging.Email.Contracts;
using Evvovik.Export.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Business.Common.Contracts.Export;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Business.Export
{
    public class EMailExportWorker : IEMailExportWorker
    {
        private readonly ILogger _logger;
        private readonly Func<IProgressSequence> _progressSequenceFactory;
        private readonly IConfirmMessageController _confirmMessageController;
        private readonly IImporterExporterLocator _importerExporterLocator;
        private readonly IMapiEmailService _mapiEmailService;
        /// <summary>
        /// Set once in the constructor and shared by every SendMail call; each item's file name is
        /// combined with it to form the attachment path.
        /// </summary>
        private readonly string _tempFolderForAttachments;

        public EMailExportWorker(
            ILoggerService loggerService,
            Func<IProgressSequence> progressSequenceFactory,
            IConfirmMessageController confirmMessageController,
            IImporterExporterLocator importerExporterLocator,
            IMapiEmailService mapiEmailService)
        {
            _logger = loggerService.GetLogger(GetType());

            this._progressSequenceFactory = progressSequenceFactory;
            _confirmMessageController = confirmMessageController;
            _importerExporterLocator = importerExporterLocator;
            this._mapiEmailService = mapiEmailService;

            _tempFolderForAttachments = FolderManager.ProvideUserTempFolder("MapiEmailService");
            // Runs at construction, so the configured flag is already on the shared mail service
            // before any mail is created.
            CheckOverruleFlag();
        }

        public bool CanSendMail()
        {
            // Only reports the service's profile check; SendMail does not call this itself, so
            // callers must check it first.
            return _mapiEmailService.IsOutlookProfileConfigured();
        }

        public void SendMail(EMailExportPayload exportPayload)
        {
            // Resolved once from the format's extension on the calling thread, and shared by every
            // item inside the task.
            var rasterImageExporter = _importerExporterLocator.GetExporter(exportPayload.CodecFileFormat.SupportedFormatExtension) as IRasterImageFileExporter;

            // Created without starting; the wait flag at the end of the method decides how it
            // runs.
            var exportTask = new Task(() =>
            {
                using (var progressSequence = _progressSequenceFactory.Invoke())
                {
                    // The progress range is 0 to the item count, and it advances one step per item
                    // whether that item succeeds or fails.
                    progressSequence.PublishStart(Resources.ExportProgressShortDescription,
                        string.Format(Resources.ExportProgressStartDescription, exportPayload.ExportItems.Count()),
                        minimumValue: 0,
                        currentValue: 0,
                        maximumValue: exportPayload.ExportItems.Count());

                    var progressValue = 0;

                    var errorExportItems = new List<string>();
                    var attachments = new List<string>();
                    var errorOccurredDuringExport = false;
                    foreach (var exportItem in exportPayload.ExportItems)
                    {
                        var tempFile = Path.Combine(_tempFolderForAttachments, exportItem.FileName);

                        progressSequence.LongDescription =
                            string.Format(Resources.ExportProgressDescription, tempFile);
                        try
                        {
                            // Removes a file left by an earlier send under the same name before
                            // the new encoding is written.
                            CheckExistsAndDeleteFile(tempFile);

                            using (var encodedStream = ExportTools.GetEncodedStream(exportPayload.Anonymize, exportPayload.CodecFileFormat, exportItem, rasterImageExporter))
                            using (var fileStream = new FileStream(tempFile, FileMode.Create))
                            {
                                encodedStream.CopyTo(fileStream);
                                // Added only after the copy has finished, so an item whose
                                // encoding or copy throws is never attached.
                                attachments.Add(tempFile);
                            }
                        }
                        catch (Exception exception)
                        {
                            // Catching per item lets the remaining items still be exported; the
                            // flag set below later blocks the mail as a whole.
                            _logger.Error($"MAIL - Error exporting {exportItem.FileName}", exception);
                            errorExportItems.Add(exportItem.FileName);
                            errorOccurredDuringExport = true;
                        }

                        // Pre-increment publishes 1 for the first item, so with 3 items the
                        // sequence is 1, 2, 3.
                        progressSequence.PublishProgress(++progressValue);
                    }

                    // Export failures are shown to the user also when sending directly, as no mail is sent.
                    if (errorExportItems.Any())
                    {
                        // Aggregate joins the failed names one per line, e.g. a.png and b.png give
                        // "...\na.png\nb.png"; the Any check above keeps Aggregate from running on
                        // an empty list.
                        var failedExportsString = $"{Resources.MAIL_ErrorMessage_ExportFailed}\n{Resources.ExportItemErrorText}\n{errorExportItems.Aggregate((string1, string2) => { return string1 + "\n" + string2; })}";

                        _confirmMessageController.Show(new VelnoLin.Business.Model.Contracts.Events.ConfirmMessage(failedExportsString, null, false));
                    }

                    // A single failed item means no mail at all, even when sending directly. An
                    // empty payload produces no attachments, so no mail is created, but the
                    // progress is still ended.
                    if (!errorOccurredDuringExport && attachments.Any())
                    {
                        try
                        {
                            // SendDirectly is passed through, so the service decides whether to
                            // send the mail at once or only create it.
                            _mapiEmailService.WriteMail(attachments, exportPayload.Subject, exportPayload.Body,
                                exportPayload.RecipientAddress, exportPayload.SendDirectly);
                        }
                        catch (OwsCreateException exception)
                        {
                            // The user text is picked from a marker in the exception message; if
                            // both markers appear, the MAIL02 text wins because it is assigned
                            // last.
                            var errorMessage = string.Empty;
                            if (exception.Message.Contains("MAIL01"))
                            {
                                errorMessage = Resources.MAIL01_ErrorMessage;
                                _logger.Error($"MAIL - Outlook error - Could not create mail item.", exception);
                            }

                            if (exception.Message.Contains("MAIL02"))
                            {
                                errorMessage = Resources.MAIL02_ErrorMessage;
                                _logger.Error(
                                    $"MAIL - Attachment error - The following files couldn't be attached:\n{attachments.Aggregate((string1, string2) => { return string1 + "\n" + string2; })}"
                                    , exception);
                            }

                            _confirmMessageController.Show(
                                new VelnoLin.Business.Model.Contracts.Events.ConfirmMessage(errorMessage, null, false));
                        }
                        catch (Exception exception)
                        {
                            // Any other failure while creating the mail is logged and shown with
                            // the common error text instead of a specific one.
                            _logger.Error("MAIL - Error creating mail in outlook", exception);
                            _confirmMessageController.Show(
                                new VelnoLin.Business.Model.Contracts.Events.ConfirmMessage(
                                    Resources.MAIL_CommonErrorMessage, null, false));
                        }
                    }

                    // Reached after both export and mail errors, because each of them is caught
                    // above.
                    progressSequence.PublishEnd();
                }
            });

            // RunSynchronously executes the task on the calling thread, so SendMail returns only
            // after the mail step; Start queues it and returns at once.
            if (exportPayload.WaitforCompletion)
            {
                exportTask.RunSynchronously();
            }
            else
            {
                exportTask.Start();
            }
        }


        private static void CheckExistsAndDeleteFile(string filepath)
        {
            if (File.Exists(filepath))
            {
                File.Delete(filepath);
            }
        }

        private void CheckOverruleFlag()
        {
            // If the section is missing or is not a NameValueCollection, the cast yields null and
            // the service flag is left as it was.
            var mailSettings = ConfigurationManager.GetSection("eMail-Settings") as System.Collections.Specialized.NameValueCollection;
            if (mailSettings != null)
            {
                // Reads the key with false passed as the default value.
                _mapiEmailService.ForceDetectionOverrule = mailSettings.GetConfigurationValue("forceOutlookIsConfigured", false);
            }
        }
    }
}
