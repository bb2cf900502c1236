/*
 * Immutable query for validation info about a SQL Server backup file. Unlike the plain variant, it
 * carries a DatabaseDescriptor instead of a maximum version number, alongside the file path and
 * default database name. Read-only properties expose the constructor's values and satisfy
 * IIsValidSqlServerBackupFileDeep.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Fundamentals.Contracts.QueryProcessing;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace Evvovik.Business.Provisioning.Queries
{
    public class IsValidSqlServerBackupFileQueryDeep : IQuery<ISqlServerBackupFileValidationInfo>,
        IIsValidSqlServerBackupFileDeep
    {
        private readonly string _absoluteFilePath;
        private readonly DatabaseDescriptor _databaseDescriptor;
        private readonly string _defaultDatabaseName;

        /// <summary>
        /// Arguments are stored exactly as passed, and nulls are not rejected here.
        /// </summary>
        public IsValidSqlServerBackupFileQueryDeep(string absoluteFilePath, DatabaseDescriptor databaseDescriptor,
            string defaultDatabaseName)
        {
            _absoluteFilePath = absoluteFilePath;
            _databaseDescriptor = databaseDescriptor;
            _defaultDatabaseName = defaultDatabaseName;
        }

        public string AbsoluteFilePath => _absoluteFilePath;
        public DatabaseDescriptor DatabaseDescriptor => _databaseDescriptor;
        public string DefaultDatabaseName => _defaultDatabaseName;
    }
}
