/*
 * Sets the S4Admin user's password in the database described by the command. HandleAsync returns
 * the task of SetPasswordOfS4AdminUserAsync directly. That method checks the descriptor and the
 * password, checks the token once, and then awaits SidexisDatabaseHandler.SetS4AdminPasswordAsync.
 * Any failure there is logged with context and rethrown to the caller.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Exceptions;
using Evvovik.Installation.Common.Extensions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Tools.Assertions;
using VelnoLin.Tools.IntegrationTesting;
using Evvovik.Business.Provisioning.Commands.ServerProvisioning;
using Evvovik.Business.Provisioning.Helpers;

namespace Evvovik.Business.Provisioning.CommandHandlers.ServerProvisioning
{
    public class S4AdminUserConfigurationCommandHandler : IAsyncCommandHandler<S4AdminUserConfigurationCommand>
    {
        private readonly ILogger _logger;

        /// <summary>
        /// This constructor has no InjectLogger attribute, unlike the console-logger handlers; a
        /// null logger still throws ArgumentNullException.
        /// </summary>
        public S4AdminUserConfigurationCommandHandler(ILogger logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public Task HandleAsync(S4AdminUserConfigurationCommand command, CancellationToken cancellationToken)
        {
            return SetPasswordOfS4AdminUserAsync(command.SidexisDatabaseDescriptor, command.S4AdminPassword, cancellationToken);
        }

        private async Task SetPasswordOfS4AdminUserAsync(DatabaseDescriptor sidexisDatabaseDescriptor, string s4AdminPassword, CancellationToken cancellationToken)
        {
            Assert.AssertNotNull(sidexisDatabaseDescriptor, "The sidexisDatabaseDescriptor must not be null.");
            // A null, empty or whitespace-only password is rejected. nameof is passed as the
            // message argument, so the exception's message is the text "s4AdminPassword".
            if (string.IsNullOrWhiteSpace(s4AdminPassword))
            {
                throw new ArgumentException(nameof(s4AdminPassword));
            }

            cancellationToken.ThrowIfCancellationRequested();
            try
            {
                // ConfigureAwait(false) lets the continuation run without the caller's
                // synchronization context.
                await SidexisDatabaseHandler.SetS4AdminPasswordAsync(sidexisDatabaseDescriptor, s4AdminPassword, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                _logger.Error(exception.ToLogMessage("Cannot update S4Admin user's password."));
                // throw; keeps the original exception and stack trace, so the caller sees the
                // database error itself and the log line only adds context.
                throw;
            }
        }
    }
}
