/*
 * Immutable query asking for validation info about a SQL Server backup file, given its absolute
 * path, a maximum SQL Server version number and a default database name. Read-only properties
 * expose these values and satisfy IIsValidSqlServerBackupFile.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Fundamentals.Contracts.QueryProcessing;

namespace Evvovik.Business.Provisioning.Queries
{
    public class IsValidSqlServerBackupFileQuery : IQuery<ISqlServerBackupFileValidationInfo>,
        IIsValidSqlServerBackupFile
    {
        private readonly string _absoluteFilePath;
        private readonly int _maxSqlServerVersion;
        private readonly string _defaultDatabaseName;

        /// <summary>
        /// Arguments are stored exactly as passed, and nulls are not rejected here.
        /// </summary>
        public IsValidSqlServerBackupFileQuery(string absoluteFilePath, int maxSqlServerVersion,
            string defaultDatabaseName)
        {
            _absoluteFilePath = absoluteFilePath;
            _maxSqlServerVersion = maxSqlServerVersion;
            _defaultDatabaseName = defaultDatabaseName;
        }

        public string AbsoluteFilePath => _absoluteFilePath;
        public int MaxSqlServerVersion => _maxSqlServerVersion;
        public string DefaultDatabaseName => _defaultDatabaseName;
    }
}
