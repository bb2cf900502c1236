/*
 * Checks concurrently that every remote share from the context can be reached with the
 * impersonation credentials, and turns the outcome into a message string: empty on success,
 * otherwise an error followed by the access hint. Each share check runs as its own task; a thrown
 * error or an unreachable share becomes a ShareValidationException carrying the localized share
 * name, which the outer method catches and reports. Cancellation is logged and rethrown at both
 * levels instead of being turned into a message.
 */
namespace Evvovik.Business.Provisioning.Validators
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using VelnoLin.Fundamentals.Logging.Contracts;
    using VelnoLin.Infrastructure.Advanced.ShareManagement;
    using VelnoLin.Infrastructure.Core.Credentials;

    using Contracts.Validation;
    using Evvovik.Provisioning.Common.Resources.Properties;

    public class ServerRemoteSharesValidator : IAsyncValidator
    {
        private readonly IServerRemoteSharesValidationContext _context;
        private readonly ILogger _logger;

        public ServerRemoteSharesValidator(ILogger logger, IServerRemoteSharesValidationContext context)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _context = context ?? throw new ArgumentNullException(nameof(context));
        }

        public Task<string> ValidateAsync(CancellationToken cancellationToken)
            => ValidateRemoteSharesAsync(cancellationToken);

        private async Task<string> ValidateRemoteSharesAsync(CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            try
            {
                // The lambda reads credentials and timeout from the context once per share, and
                // each read reopens model access; awaiting WhenAll rethrows only one exception, so
                // with several failing shares only one message is returned. An empty share list
                // completes at once and yields success.
                await Task.WhenAll(_context.InvolvedRemoteShares.Select(shareInfo =>
                        CheckRemoteShareAsync(_context.ImpersonationCredentials, shareInfo.LocalizedShareName,
                        shareInfo.SharePath, _context.RemoteShareCheckTimeOutInMs, cancellationToken)).ToArray())
                    .ConfigureAwait(false);
            }
            catch (ShareValidationException ex)
            {
                _logger.Error(ex);
                return AddRemoteShareAdditionalMessage(ex.Message);
            }
            catch (OperationCanceledException)
            {
                _logger.Info("ValidateRemoteShares check was cancelled.");
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure gets a generic text rather than its own message.
                _logger.Error(ex);
                return AddRemoteShareAdditionalMessage(Resources.Txt_ErrorDuringRemoteShareValidation);
            }

            return string.Empty;
        }

        private static string AddRemoteShareAdditionalMessage(string message)
            => message + Environment.NewLine + Resources.Txt_PleaseEnsureS4SHasAccess;

        private async Task CheckRemoteShareAsync(UserCredentials credentials, string localizedShareName,
            string remoteShareUncPath, int remoteShareCheckTimeOutInMs, CancellationToken cancellationToken)
        {
            bool exists;

            try
            {
                _logger.Info($"Starting check of share existence {remoteShareUncPath} " +
                             $"with credentials '{credentials}', " +
                             $"timeout '{remoteShareCheckTimeOutInMs}' [ms].");
                var sw = Stopwatch.StartNew();
                exists = await ShareExistenceChecker.ExistsImpersonatedAsync(credentials, remoteShareUncPath,
                    remoteShareCheckTimeOutInMs,
                    cancellationToken).ConfigureAwait(false);
                var result = exists ? "succeeded" : "failed";
                _logger.Info($"Check of share existence '{remoteShareUncPath}' " +
                             $"with credentials '{credentials}' {result} in {sw.ElapsedMilliseconds}[ms].");
            }
            catch (OperationCanceledException)
            {
                _logger.Info($"The share '{localizedShareName}' check was cancelled.");
                throw;
            }
            catch (Exception ex)
            {
                // Errors from the existence check are treated as a missing share, so the caller
                // sees the localized share name rather than the raw exception.
                _logger.Error(ex);
                exists = false;
            }

            if (!exists)
            {
                // Reached both when the share was not found and when the check threw.
                throw new ShareValidationException(string.Format(Resources.Txt_ShareDoesNotExist, localizedShareName));
            }
        }
    }
}
