/*
 * Resets the SQL Server sa login password only when the entered credentials lack sysadmin rights.
 * AdjustSqlServerSaLoginIfRequired first checks whether the user of the entered master database
 * descriptor holds the sysadmin role, and if so nothing changes. Otherwise DoSetLoginPasswordAsync
 * walks the command's descriptor candidates in order, and TrySetNewSaPassword checks each one for
 * sysadmin before it sets the sa password, stopping at the first success. If no candidate works, a
 * ProvisioningException is thrown. The logger is the only state the methods share.
 */
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Fundamentals.Logging.Contracts;
using System.Threading.Tasks;
using System.Threading;
using Evvovik.Business.Provisioning.Contracts.SaLoginAdjustment;
using VelnoLin.Infrastructure.DatabaseManagement.SqlServer;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace Evvovik.Business.Provisioning.Managers
{
    public class SqlServerSaLoginAdjustmentManager
    {
        private readonly ILogger _logger;

        public SqlServerSaLoginAdjustmentManager(ILogger logger)
        {
            _logger = logger ?? throw new System.ArgumentNullException(nameof(logger));
        }

        /// <summary>
        /// Checks whether the entered credentials belong to a member of the sys admin role.
        /// If not, each database descriptor candidate is tried in turn to set the new password
        /// for the Sql Server sa login, stopping at the first candidate that succeeds.
        /// </summary>
        public async Task AdjustSqlServerSaLoginIfRequired(ISqlServerSaLoginAdjustment command, CancellationToken cancellationToken)
        {
            // The command's Assert runs before any connection is attempted.
            command.Assert();
            // Short-circuit: if the entered descriptor has sysadmin rights, no candidate is ever
            // tried and no password changes.
            if (await EnteredDatabaseDescriptorIsValid(command.GetEnteredDatabaseDescriptorInfo()
                                                        .DatabaseDescriptor, cancellationToken).ConfigureAwait(false)) {
                _logger.Info("The entered credentials are valid, no sa password readjustment required.");
                return;
            }

            await DoSetLoginPasswordAsync(command, cancellationToken).ConfigureAwait(false);
        }

        private async Task<bool> EnteredDatabaseDescriptorIsValid(DatabaseDescriptor masterDatabaseDescriptor, CancellationToken cancellationToken)
        {
            try {
                return await AsyncSqlServerDatabaseManagement.DoesDescriptorUserHaveSqlServerRoleAsync(masterDatabaseDescriptor,SqlServerRoleDescriptor.SysAdmin, cancellationToken).ConfigureAwait(false);
            } catch (System.Exception) {
                return false;
            }
        }

        private async Task DoSetLoginPasswordAsync(
            ISqlServerSaLoginAdjustment command,
            CancellationToken cancellationToken)
        {
            // Candidates are tried in enumeration order, and the first one that both has sysadmin
            // and sets the password ends the loop.
            foreach (var candidate in command.DatabaseDescriptorCandidates) {
                _logger.Info($"Trying to set new SA password with database descriptor '{candidate.DescriptorComment}'.");
                if (await TrySetNewSaPassword(candidate.DatabaseDescriptor, command.NewSysAdminPassword, cancellationToken).ConfigureAwait(false)) {
                    _logger.Info($"SA password was successfully set with: {candidate.DatabaseDescriptor.ToLogMessage()}");
                    return;
                }
            }

            // Reached when the candidate list is empty, or when every candidate lacked sysadmin or
            // failed the role check.
            _logger.Info("Unable to set the new SA password with any of the used master database descriptor candidates.");
            throw new ProvisioningException("Unable to set the new SA password with any of the used master database descriptor candidates.");
        }

        private async Task<bool> TrySetNewSaPassword(DatabaseDescriptor masterDatabaseDescriptor, string saPassword, CancellationToken cancellationToken)
        {
            var isSysAdmin = false;
            try {
                _logger.Info($"Checking for Sql Server role 'SysAdmin' with:'{masterDatabaseDescriptor.ToLogMessage()}'.");
                isSysAdmin = await AsyncSqlServerDatabaseManagement.DoesDescriptorUserHaveSqlServerRoleAsync(masterDatabaseDescriptor, SqlServerRoleDescriptor.SysAdmin, cancellationToken).ConfigureAwait(false);
            } catch (System.Exception ex) {
                _logger.Warn("Error checking for Sql Server role 'SysAdmin'.", ex);
            }

            if (!isSysAdmin) {
                _logger.Info("Sql Server role is NOT 'SysAdmin', unable to set new SA password.");
                return false;
            }

            _logger.Info("Sql Server role is 'SysAdmin', setting new SA password.");
            // This call is not wrapped in a try, so an error while setting the password leaves the
            // loop at once and later candidates are never tried.
            await AsyncSqlServerDatabaseManagement.SetLoginPasswordAsync(masterDatabaseDescriptor, "sa", saPassword, cancellationToken).ConfigureAwait(false);
            _logger.Info("New SA password was successfully set.");
            return true;
        }
    }
}
