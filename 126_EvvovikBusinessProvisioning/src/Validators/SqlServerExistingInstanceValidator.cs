/*
 * Decides whether the SQL Server instance to be used can be taken over, returning an empty string
 * when it can and a localized error otherwise. For a local server it first makes sure the
 * configured port is free or held by SIDEXIS_SQL itself, then, only if SIDEXIS_SQL is installed
 * locally, looks for seed credentials with sysadmin rights; a local machine without that instance
 * passes at once. For a remote server only the credential check runs. The credential check tries
 * the context's candidates in order, keeps the first sysadmin one and then asks that connection
 * whether it reaches the expected instance. Failures surface as
 * SqlServerInstanceValidationException, whose message becomes the result.
 */
namespace Evvovik.Business.Provisioning.Validators
{
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using VelnoLin.Fundamentals.Logging.Contracts;
    using VelnoLin.Infrastructure.Advanced.IpManagement;
    using VelnoLin.Infrastructure.DatabaseManagement;
    using VelnoLin.Infrastructure.DatabaseManagement.SqlServer;

    using Contracts.Validation;
    using Contracts.SaLoginAdjustment;
    using VelnoLin.Business.Provisioning.Extensions;
    using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
    using Evvovik.Provisioning.Common.Resources.Properties;

    public class SqlServerExistingInstanceValidator : IAsyncValidator
    {
        private readonly ILogger _logger;
        private readonly ISqlServerInstanceValidatorContext _validatorContext;

        public SqlServerExistingInstanceValidator(ILogger logger,
            ISqlServerInstanceValidatorContext validatorContext)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _validatorContext = validatorContext ?? throw new ArgumentNullException(nameof(validatorContext));
        }

        public Task<string> ValidateAsync(CancellationToken cancellationToken)
            => ValidateExistingSqlServerInstanceAsync(cancellationToken);

        private async Task<string> ValidateExistingSqlServerInstanceAsync(CancellationToken cancellationToken)
        {
            // A token that is already cancelled throws here, before any port or SQL work starts,
            // and is not caught by the handlers below.
            cancellationToken.ThrowIfCancellationRequested();
            try
            {
                if (_validatorContext.IsSqlServerLocal)
                {
                    // The port check runs whether or not SIDEXIS_SQL is installed, so a foreign
                    // process on the port fails validation in either case.
                    CheckPortIsNotInAlreadyInUse(_validatorContext.SqlServerInstancePort, cancellationToken);

                    if (_validatorContext.IsSidexisSqlInstanceInstalledLocally)
                    {
                        await ValidateSeedSqlCredentialsValidityAsync(_validatorContext.IsSqlServerLocal,
                            _validatorContext.SeedSysAdminMasterDatabaseDescriptorCandidates, cancellationToken).ConfigureAwait(false);
                    }
                    else
                    {
                        _logger.Info("Local SQL Server SIDEXIS_SQL instance not found.");
                        return string.Empty;
                    }
                }
                else
                {
                    await ValidateSeedSqlCredentialsValidityAsync(_validatorContext.IsSqlServerLocal,
                        _validatorContext.SeedSysAdminMasterDatabaseDescriptorCandidates, cancellationToken).ConfigureAwait(false);
                }
            }
            catch (SqlServerInstanceValidationException ex)
            {
                _logger.Error(ex);
                return ex.Message;
            }
            catch (OperationCanceledException)
            {
                _logger.Info("ValidateSqlServerInstanceAsync was cancelled.");
                throw;
            }
            catch (Exception ex)
            {
                // Unexpected errors are logged in full but reported with a generic text.
                _logger.Error(ex);
                return Resources.Txt_ErrorDuringExistingSqlInstanceValidation;
            }

            return string.Empty;
        }

        private void CheckPortIsNotInAlreadyInUse(int sqlServerInstancePort, CancellationToken cancellationToken)
        {
            _logger.Info("Starting tcp port is in use check.");
            cancellationToken.ThrowIfCancellationRequested();
            // Only instances registered on the configured port matter; for example with port 1433
            // used by both SIDEXIS_SQL and OTHER, OTHER makes the check fail even though
            // SIDEXIS_SQL is present.
            var candidates = SqlServerLocalInstanceHandler.GetLocalSqlServerInstancesPorts()
                .Where(instance => instance.Port == sqlServerInstancePort)
                .ToArray();

            var sharedPortSqlInstances = candidates.Where(instance =>
                !string.Equals(instance.InstanceName, "SIDEXIS_SQL",
                    StringComparison.InvariantCultureIgnoreCase)).ToArray();
            if (sharedPortSqlInstances.Any())
            {
                throw new SqlServerInstanceValidationException(string.Format(
                    Resources.Txt_SqlInstancePortUsedByOtherInstance,
                    $"SIDEXIS_SQL\\{sharedPortSqlInstances.First()}"));
            }

            // A port held only by SIDEXIS_SQL is the expected state, so no process lookup is
            // needed.
            if (candidates.Any(instance =>
                string.Equals(instance.InstanceName, "SIDEXIS_SQL",
                    StringComparison.InvariantCultureIgnoreCase)))
            {
                return;
            }

            // No SQL instance claims the port, so any process using it is a conflict and only the
            // first one found is named; no process means the port is free.
            var targetProcessName = ManagedIpHandler
                .GetLocalProcessFullNamesUsingPort(sqlServerInstancePort).FirstOrDefault();
            if (targetProcessName == null)
            {
                return;
            }
            
            throw new SqlServerInstanceValidationException(
                string.Format(Resources.Txt_SqlInstancePortUsedByOtherProcess, targetProcessName));
        }

        private async Task ValidateSeedSqlCredentialsValidityAsync(bool isSqlServerLocal, 
            System.Collections.Generic.IEnumerable<DatabaseDescriptorInfo> masterDatabaseDescriptorCandidates,
            CancellationToken cancellationToken)
        {
            _logger.Info("Starting SQL-Instance validation.");

            // Stays null when the candidate list is empty or every candidate fails, which leads to
            // the credentials error below.
            DatabaseDescriptor validSeedDatabaseDescriptor = null;
            foreach (var masterDatabaseDescriptorCandidate in masterDatabaseDescriptorCandidates)
            {
                validSeedDatabaseDescriptor = await TryValidateSeedDatabaseDescriptorAsync(
                    masterDatabaseDescriptorCandidate.DescriptorComment, 
                    masterDatabaseDescriptorCandidate.DatabaseDescriptor, 
                    cancellationToken).ConfigureAwait(false);
                // The first sysadmin candidate wins; later candidates are not tried.
                if (validSeedDatabaseDescriptor != null)
                {
                    break;
                }
            }

            if (validSeedDatabaseDescriptor == null)
            {
                // The message differs only by whether the server is local or remote.
                var eMsg = isSqlServerLocal
                    ? Resources.Txt_InvalidLocalSeedCredentials
                    : Resources.Txt_InvalidRemoteSeedCredentials;
                throw new SqlServerInstanceValidationException(eMsg);
            }

            // Valid credentials alone are not enough: the descriptor that passed must also reach
            // the expected instance.
            await CheckForIsExpectedInstanceAsync(validSeedDatabaseDescriptor, cancellationToken)
                .ConfigureAwait(false);
        }

        private async Task<DatabaseDescriptor> TryValidateSeedDatabaseDescriptorAsync(string operationDescription,
            DatabaseDescriptor masterDatabaseDescriptor,
            CancellationToken cancellationToken)
        {
            _logger.Info($"Checking '{operationDescription}'.");

            bool isSa;
            try
            {
                isSa = await AsyncSqlServerDatabaseManagement.DoesDescriptorUserHaveSqlServerRoleAsync(
                    masterDatabaseDescriptor,
                    SqlServerRoleDescriptor.SysAdmin, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex) when (!(ex is OperationCanceledException && cancellationToken.IsCancellationRequested))
            {
                // The filter lets a cancellation of this token propagate; every other exception,
                // including an OperationCanceledException not caused by this token, only
                // disqualifies this candidate.
                _logger.Error(ex);
                return null;
            }

            if (!isSa)
            {
                // A non-sysadmin login is an expected outcome, so it is logged as info and the
                // next candidate is tried.
                _logger.Info(string.Format(Resources.Txt_ErrorSqlDbUserIsNotSysAdmin,
                    masterDatabaseDescriptor.User));
                return null;
            }

            return masterDatabaseDescriptor;
        }

        private static async Task CheckForIsExpectedInstanceAsync(DatabaseDescriptor masterDatabaseDescriptor,
            CancellationToken cancellationToken)
        {
            // Only the result flag and the machine and instance names of the tuple are used; the
            // two middle elements are discarded.
            var (isExpectedInstance,
                    _,
                    _,
                    machineName,
                    instanceName) = await masterDatabaseDescriptor.CheckForIsExpectedInstanceAsync(cancellationToken)
                    .ConfigureAwait(false);

            if (!isExpectedInstance)
            {
                // The port-conflict text is reused, naming the machine and instance actually
                // reached in machine\instance form.
                var eMsg = string.Format(Resources.Txt_SqlInstancePortUsedByOtherInstance,
                    $@"{machineName}\{instanceName}");
                throw new SqlServerInstanceValidationException(eMsg);
            }
        }
    }
}
