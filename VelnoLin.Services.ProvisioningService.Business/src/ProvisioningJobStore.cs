using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Newtonsoft.Json;
using VelnoLin.Services.ProvisioningService.Contracts;

namespace VelnoLin.Services.ProvisioningService.Business
{
    /// <summary>
    /// The provisioning records in a database: the jobs (table ProvisioningJob, the descriptor kept as JSON beside the
    /// columns it is looked up by) and the classic stations registered (table LegacyStation). The tables are created
    /// on first use; the SQL runs on SQL Server (the SIDEXIS database) and on the server's SQLite file alike.
    /// </summary>
    public class ProvisioningJobStore
    {
        private readonly IDbConnection _connection;

        public ProvisioningJobStore(IDbConnection connection)
        {
            _connection = connection ?? throw new ArgumentNullException(nameof(connection));
            EnsureTables();
        }

        /// <summary>
        /// Inserts the job, or replaces the record of the job with its id.
        /// </summary>
        public void Save(ProvisioningJobDescriptor job)
        {
            if (job == null) throw new ArgumentNullException(nameof(job));
            if (job.Id == Guid.Empty)
            {
                job.Id = Guid.NewGuid();
            }

            Execute("DELETE FROM ProvisioningJob WHERE Id = @id", ("@id", job.Id.ToString()));
            Execute("INSERT INTO ProvisioningJob (Id, PackageId, VersionId, Target, TargetType, JobStatus, StartedAt, Descriptor) " +
                    "VALUES (@id, @packageId, @versionId, @target, @targetType, @jobStatus, @startedAt, @descriptor)",
                ("@id", job.Id.ToString()),
                ("@packageId", job.PackageId.ToString()),
                ("@versionId", job.VersionId.ToString()),
                ("@target", (job.Target ?? string.Empty).ToUpperInvariant()),
                ("@targetType", (int)job.TargetType),
                ("@jobStatus", (int)job.JobStatus),
                ("@startedAt", (job.StartedAt ?? DateTime.MinValue).ToUniversalTime().ToString("o", CultureInfo.InvariantCulture)),
                ("@descriptor", JsonConvert.SerializeObject(job)));
        }

        /// <summary>
        /// Deletes the job with the id of <paramref name="request"/> when it belongs to the request's package and
        /// version; false when there is none.
        /// </summary>
        public bool Delete(DeleteProvisioningJobRequest request)
        {
            if (request == null) throw new ArgumentNullException(nameof(request));
            return Execute("DELETE FROM ProvisioningJob WHERE Id = @id AND PackageId = @packageId AND VersionId = @versionId",
                ("@id", request.ProvisioningJobId.ToString()),
                ("@packageId", request.PackageId.ToString()),
                ("@versionId", request.VersionId.ToString())) > 0;
        }

        /// <summary>
        /// The initial job of a target: the first succeeded job (by start time) of the package and version for the
        /// target type and, when given, the target's name; null when there is none.
        /// </summary>
        public ProvisioningJobDescriptor GetInitialJob(Guid packageId, Guid versionId, TargetType targetType, string target)
        {
            var sql = "SELECT Descriptor FROM ProvisioningJob WHERE PackageId = @packageId AND VersionId = @versionId " +
                      "AND TargetType = @targetType AND JobStatus = @jobStatus" +
                      (target == null ? string.Empty : " AND Target = @target") +
                      " ORDER BY StartedAt";
            var parameters = new List<(string, object)>
            {
                ("@packageId", packageId.ToString()),
                ("@versionId", versionId.ToString()),
                ("@targetType", (int)targetType),
                ("@jobStatus", (int)JobStatus.Succeeded)
            };
            if (target != null)
            {
                parameters.Add(("@target", target.ToUpperInvariant()));
            }

            using (var command = CreateCommand(sql, parameters.ToArray()))
            using (var reader = command.ExecuteReader())
            {
                return reader.Read() ? JsonConvert.DeserializeObject<ProvisioningJobDescriptor>(reader.GetString(0)) : null;
            }
        }

        /// <summary>
        /// Registers a classic station (replacing an earlier record of the same name).
        /// </summary>
        public void RegisterLegacyStation(RegisterLegacyStationRequest request)
        {
            if (request == null) throw new ArgumentNullException(nameof(request));
            if (string.IsNullOrWhiteSpace(request.StationName)) throw new ArgumentException("The station name is empty.", nameof(request));

            Execute("DELETE FROM LegacyStation WHERE StationName = @name", ("@name", request.StationName.ToUpperInvariant()));
            Execute("INSERT INTO LegacyStation (StationName, DataPath, MasterDataPath) VALUES (@name, @dataPath, @masterDataPath)",
                ("@name", request.StationName.ToUpperInvariant()),
                ("@dataPath", request.DataPath ?? string.Empty),
                ("@masterDataPath", request.MasterDataPath ?? string.Empty));
        }

        /// <summary>
        /// Removes a classic station; false when it was not registered.
        /// </summary>
        public bool UnregisterLegacyStation(UnregisterLegacyStationRequest request)
        {
            if (request == null) throw new ArgumentNullException(nameof(request));
            return Execute("DELETE FROM LegacyStation WHERE StationName = @name", ("@name", (request.StationName ?? string.Empty).ToUpperInvariant())) > 0;
        }

        /// <summary>
        /// The classic installation: its master station is the registered station whose data path is the master
        /// data path.
        /// </summary>
        public LegacyDataDescriptor GetLegacyData()
        {
            using (var command = CreateCommand("SELECT StationName, DataPath, MasterDataPath FROM LegacyStation"))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    if (string.Equals(reader.GetString(1).TrimEnd('\\', '/'), reader.GetString(2).TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase))
                    {
                        return new LegacyDataDescriptor { MasterStation = reader.GetString(0) };
                    }
                }
            }

            return new LegacyDataDescriptor();
        }

        private void EnsureTables()
        {
            if (!TableExists("ProvisioningJob"))
            {
                Execute("CREATE TABLE ProvisioningJob (Id NVARCHAR(36) NOT NULL PRIMARY KEY, PackageId NVARCHAR(36) NOT NULL, " +
                        "VersionId NVARCHAR(36) NOT NULL, Target NVARCHAR(256) NOT NULL, TargetType INT NOT NULL, JobStatus INT NOT NULL, " +
                        "StartedAt NVARCHAR(40) NOT NULL, Descriptor NTEXT NOT NULL)");
            }

            if (!TableExists("LegacyStation"))
            {
                Execute("CREATE TABLE LegacyStation (StationName NVARCHAR(256) NOT NULL PRIMARY KEY, DataPath NVARCHAR(1024) NOT NULL, " +
                        "MasterDataPath NVARCHAR(1024) NOT NULL)");
            }
        }

        private bool TableExists(string table)
        {
            try
            {
                using (var command = CreateCommand("SELECT COUNT(*) FROM " + table + " WHERE 1 = 0"))
                {
                    command.ExecuteScalar();
                    return true;
                }
            }
            catch (Exception ex) when (ex is System.Data.Common.DbException || ex is InvalidOperationException)
            {
                return false;
            }
        }

        private int Execute(string sql, params (string Name, object Value)[] parameters)
        {
            using (var command = CreateCommand(sql, parameters))
            {
                return command.ExecuteNonQuery();
            }
        }

        private IDbCommand CreateCommand(string sql, params (string Name, object Value)[] parameters)
        {
            if (_connection.State != ConnectionState.Open)
            {
                _connection.Open();
            }

            var command = _connection.CreateCommand();
            command.CommandText = sql;
            foreach (var (name, value) in parameters)
            {
                var parameter = command.CreateParameter();
                parameter.ParameterName = name;
                parameter.Value = value ?? DBNull.Value;
                command.Parameters.Add(parameter);
            }

            return command;
        }
    }
}
