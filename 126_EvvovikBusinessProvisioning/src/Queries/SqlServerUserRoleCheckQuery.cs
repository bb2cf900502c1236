/*
 * Query answering true or false about a named user and an expected SQL Server role, carrying a
 * master database descriptor alongside them.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Fundamentals.Contracts.QueryProcessing;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace Evvovik.Business.Provisioning.Queries
{
    public class SqlServerUserRoleCheckQuery : IQuery<bool>, ISqlServerUserRoleCheck
    {
        public DatabaseDescriptor MasterDatabaseDescriptor { get; set; }
        public string UserName { get; set; }
        public SqlServerRoleDescriptor ExpectedSqlServerRole { get; set; }
    }
}
