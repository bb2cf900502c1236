/*
 * Checks asynchronously that every share and mandatory file named by the validation context is
 * reachable. It returns an empty string on success, or a user-facing message on the first failure.
 * All share checks run at once and must finish before the file checks start, which also run at
 * once. Each check runs a blocking existence probe on a task, treats any error other than
 * cancellation as a miss, and signals a miss by throwing ShareValidationException.
 * ValidateClientSharesAsync turns that exception into its return value, while cancellation is
 * logged and rethrown.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core.IO;

using Evvovik.Business.Provisioning.Contracts.Validation;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.Validators
{
    public class ClientOnlySharesValidator : IAsyncValidator
    {
        private readonly ILogger _logger;
        private readonly IClientOnlySharesValidationContext _validationContext;

        public ClientOnlySharesValidator(ILogger logger, IClientOnlySharesValidationContext validationContext)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _validationContext = validationContext ?? throw new ArgumentNullException(nameof(validationContext));
        }

        public Task<string> ValidateAsync(CancellationToken cancellationToken)
        {
            return ValidateClientSharesAsync(cancellationToken);
        }

        private async Task<string> ValidateClientSharesAsync(CancellationToken cancellationToken)
        {
            // Cancellation before the start throws at once, outside the try, so nothing is logged.
            cancellationToken.ThrowIfCancellationRequested();
            try
            {
                // ShareCheckTimeOutInMs is read once per share, and each read takes model access
                // anew. Awaiting WhenAll rethrows only the first faulted task's exception, so one
                // message is returned even if several shares are missing.
                await Task.WhenAll(_validationContext.InvolvedShares.Select(shareInfo => CheckShareAsync(shareInfo.LocalizedShareName, shareInfo.SharePath, _validationContext.ShareCheckTimeOutInMs, cancellationToken))).ConfigureAwait(false);
                await Task.WhenAll(_validationContext.InvolvedMandatoryFiles.Select(file => CheckInvolvedMandatoryFileAsync(file, _validationContext.ShareCheckTimeOutInMs, cancellationToken))).ConfigureAwait(false);
            }
            catch (ShareValidationException validationException)
            {
                // The exception's message is already user-facing text and is returned as it is.
                _logger.Error(validationException);
                return validationException.Message;
            }
            catch (OperationCanceledException)
            {
                _logger.Info(@"ValidateRemoteShares check was cancelled.");
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure, such as one while reading the context, yields a generic
                // message instead of the exception text.
                _logger.Error(ex);
                return Resources.Txt_ErrorDuringRemoteShareValidation;
            }

            return string.Empty;
        }

        private async Task CheckShareAsync(string localizedShareName, string remoteShareUncPath, int remoteShareCheckTimeOutInMs, CancellationToken cancellationToken)
        {
            bool shareExists;
            try
            {
                _logger.Info($@"Starting check of share existence {remoteShareUncPath} - timeout '{remoteShareCheckTimeOutInMs}' [ms].");
                var sw = Stopwatch.StartNew();
                // The probe gets the timeout and token itself; the token passed to StartNew only
                // keeps the task from starting once cancellation is requested.
                shareExists = await Task.Factory.StartNew(() => ShareHandler.Exists(remoteShareUncPath, remoteShareCheckTimeOutInMs, cancellationToken), cancellationToken).ConfigureAwait(false);
                var resultState = shareExists ? @"succeeded" : @"failed";
                _logger.Info($@"Check of share existence '{remoteShareUncPath}' - {resultState} - in {sw.ElapsedMilliseconds}[ms].");
            }
            catch (OperationCanceledException)
            {
                _logger.Info($@"The share '{localizedShareName}' check was cancelled.");
                throw;
            }
            catch (Exception ex)
            {
                // Probe errors are logged and counted as a missing share, so they surface as the
                // not-found message.
                _logger.Error(ex);
                shareExists = false;
            }

            if (!shareExists)
            {
                // The message names the localized share name, not the path.
                throw new ShareValidationException(string.Format(Resources.Txt_ShareDoesNotExist, localizedShareName));
            }
        }

        private async Task CheckInvolvedMandatoryFileAsync(string involvedMandatoryFile, int remoteShareCheckTimeOutInMs, CancellationToken cancellationToken)
        {
            bool fileExists;
            try
            {
                _logger.Info($@"Starting check of mandatory file existence {involvedMandatoryFile} - timeout '{remoteShareCheckTimeOutInMs}' [ms].");
                var sw = Stopwatch.StartNew();
                // Same pattern as the share probe, with the full file path in the failure message.
                fileExists = await Task.Factory.StartNew(() => FileHandler.ExistsAsync(involvedMandatoryFile, remoteShareCheckTimeOutInMs, cancellationToken), cancellationToken).ConfigureAwait(false);
                var resultState = fileExists ? @"succeeded" : @"failed";
                _logger.Info($@"Check of file existence '{involvedMandatoryFile}' - {resultState} - in {sw.ElapsedMilliseconds}[ms].");
            }
            catch (OperationCanceledException)
            {
                _logger.Info($@"The check for file existence '{involvedMandatoryFile}' check was cancelled.");
                throw;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                fileExists = false;
            }

            if (!fileExists)
            {
                throw new ShareValidationException(string.Format(Resources.Txt_MandatoryFileDoesNotExist, involvedMandatoryFile));
            }
        }
    }
}
