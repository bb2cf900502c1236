using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Credentials;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    /// <summary>
    /// Repairs duplicate patients by running the repair scripts (*.sql of the script folder, in name order) on the
    /// database; the rows the scripts select are the repair's report.
    /// </summary>
    public class DuplicatePatientsAutoRepair
    {
        private readonly ILogger _logger;
        private readonly string _scriptFolder;
        private readonly UserCredentials _credentials;

        public DuplicatePatientsAutoRepair(ILogger logger, string scriptFolder, UserCredentials credentials)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _scriptFolder = scriptFolder ?? throw new ArgumentNullException(nameof(scriptFolder));
            // May be null. It is only used for the report header.
            _credentials = credentials;
        }

        public async Task<IEnumerable<string>> FixDuplicatePatientsAsync(DatabaseDescriptor databaseDescriptor, CancellationToken cancellationToken)
        {
            if (databaseDescriptor == null) throw new ArgumentNullException(nameof(databaseDescriptor));
            if (!Directory.Exists(_scriptFolder)) throw new DirectoryNotFoundException($"The repair script folder '{_scriptFolder}' does not exist.");

            // The first line is the header, which the count in the log leaves out. Each "Script"
            // line is counted.
            var report = new List<string> { $"Duplicate patients repair on '{databaseDescriptor.ToLogMessage()}' started {DateTime.Now:s} (share account {_credentials?.QualifiedUserName})." };
            // All scripts share one session, so temp tables and SET options from an earlier batch
            // or script are visible to later ones.
            using (var connection = new SqlConnection(databaseDescriptor.BuildConnectionString()))
            {
                await connection.OpenAsync(cancellationToken).ConfigureAwait(false);
                // Names sort as text, so "10_x.sql" runs before "2_y.sql". Pad numeric prefixes
                // with zeros.
                foreach (var script in Directory.GetFiles(_scriptFolder, "*.sql").OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
                {
                    report.Add($"Script '{Path.GetFileName(script)}':");
                    foreach (var batch in AsyncSqlServerDatabaseManagement.SplitBatches(File.ReadAllText(script)))
                    {
                        // A CommandTimeout of 0 means no time limit. Only the cancellation token
                        // can stop a long batch.
                        using (var command = new SqlCommand(batch, connection) { CommandTimeout = 0 })
                        using (var reader = await command.ExecuteReaderAsync(cancellationToken).ConfigureAwait(false))
                        {
                            // Every result set of the batch is read, so every script SELECT
                            // reaches the report as a row like "Id=42; Merged=True".
                            do
                            {
                                while (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
                                {
                                    report.Add(string.Join("; ", Enumerable.Range(0, reader.FieldCount).Select(i => $"{reader.GetName(i)}={reader.GetValue(i)}")));
                                }
                            }
                            while (await reader.NextResultAsync(cancellationToken).ConfigureAwait(false));
                        }
                    }
                }
            }

            // A failing batch throws before this line. The report is then lost, and batches
            // already run are not undone here.
            _logger.Info($"Duplicate patients repair finished with {report.Count - 1} report line(s).");
            return report;
        }
    }
}
