/*
 * Checks the backup file named by the context before it is used, stopping at the first failing
 * check and returning that check's localized message, or an empty string when all pass. The order
 * is: the file exists, the analyzer recognises it as a SQL Server backup with an internal version,
 * that version is compatible with the target server's version, and the backup holds the
 * PDATA_SQLEXPRESS database. The file is only analysed once it exists, and the target server is
 * only queried once the file is known to be a backup with a readable version.
 */
namespace Evvovik.Business.Provisioning.Validators
{
    using System;
    using System.IO;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using VelnoLin.Fundamentals.Logging.Contracts;
    using VelnoLin.Infrastructure.DatabaseManagement.SqlBackupFiles;

    using Contracts.Validation;
    using Evvovik.Provisioning.Common.Resources.Properties;

    public class SqlServerBackupFileValidator : IAsyncValidator
    {
        private readonly SqlServerBackupFileValidationContext _context;
        private readonly ILogger _logger;

        public SqlServerBackupFileValidator(ILogger logger, SqlServerBackupFileValidationContext context)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _context = context ?? throw new ArgumentNullException(nameof(context));
        }

        public async Task<string> ValidateAsync(CancellationToken cancellationToken)
        {
            var analyzer = new SqlServerBackupFileAnalyzer();
            // Every read of the location property reopens model access, so the path is fetched
            // anew for each use below.
            if (!File.Exists(_context.XGSqlDatabaseBackupFileLocation))
            {
                return string.Format(Resources.Txt_ErrorFileDoesNotExist, _context.XGSqlDatabaseBackupFileLocation);
            }

            var xgBackupFileInfo =
                await analyzer.AnalyzeSqlServerBackupFileAsync(_context.XGSqlDatabaseBackupFileLocation,
                    cancellationToken).ConfigureAwait(false);

            if (!xgBackupFileInfo.IsSqlServerBackupFile())
            {
                return string.Format(Resources.Txt_ErrorWrongSqlBackupFileType,
                    _context.XGSqlDatabaseBackupFileLocation);
            }

            // A backup whose version cannot be read gets the same wrong-type message as a
            // non-backup file; only the log tells the two cases apart.
            if (!xgBackupFileInfo.InternalSqlServerVersion.HasValue)
            {
                _logger.Error("Unable to obtain internal SQL Server version of the backup file " +
                              $"'{_context.XGSqlDatabaseBackupFileLocation}'.");
                return string.Format(Resources.Txt_ErrorWrongSqlBackupFileType,
                    _context.XGSqlDatabaseBackupFileLocation);
            }

            var targetVersion = await _context.GetTargetInternalSqlServerVersionAsync(cancellationToken)
                .ConfigureAwait(false);

            var compatibilityCheck = SqlServerBackupFileCompatibility.CheckForSqlBackupFileCompatibility(
                xgBackupFileInfo.InternalSqlServerVersion.Value,
                targetVersion);

            if (!compatibilityCheck.IsCompatible)
            {
                _logger.Error(compatibilityCheck.ReasonMessage);
                return string.Format(Resources.Txt_ErrorWrongXGSqlBackupVersion,
                    xgBackupFileInfo.SqlServerVersionString,
                    _context.XGSqlDatabaseBackupFileLocation);
            }

            // The compatibility reason is logged either way: as an error when incompatible, as
            // info here.
            _logger.Info(compatibilityCheck.ReasonMessage);

            // The comparison ignores case, so a database named pdata_sqlexpress passes.
            if (!string.Equals(xgBackupFileInfo.DatabaseName, "PDATA_SQLEXPRESS",
                StringComparison.CurrentCultureIgnoreCase))
            {
                // The detailed hint about renaming and re-exporting goes only to the log; the user
                // gets the shorter resource message.
                var msg = new StringBuilder()
                    .Append($"The backup file '{_context.XGSqlDatabaseBackupFileLocation}' contains " +
                            $"an unexpected database ")
                    .Append($"'{xgBackupFileInfo.DatabaseName}'. ")
                    .Append($"Expected 'PDATA_SQLEXPRESS'. ")
                    .Append($"If the name of your XG database is different from the expected one, ")
                    .Append($"please rename your XG database to PDATA_SQLEXPRESS and ")
                    .Append($"please re-export the renamed database. ")
                    .ToString();
                _logger.Error(msg);

                return string.Format(Resources.Txt_ErrorUnexpectedSqlBackupXgDatabase,
                    _context.XGSqlDatabaseBackupFileLocation, "PDATA_SQLEXPRESS");
            }

            return string.Empty;
        }
    }
}
