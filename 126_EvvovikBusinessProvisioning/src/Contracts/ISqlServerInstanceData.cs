/*
 * Connection data for the SQL Server instance, including seed credentials, port and whether a
 * remote instance is expected.
 */
namespace Evvovik.Business.Provisioning.Contracts
{
    public interface ISqlServerInstanceData
    {
        string ServerName { get; }

        string SeedUserName { get; }

        string SeedPassword { get; }

        int ServerPort { get; }

        bool RemoteSqlServerInstanceExpected { get; }
    }
}
