/*
 * Builds SQL Server connection descriptors for the master database, using three sysadmin
 * credential sources. These are the entered seed credentials, the historical seed credentials, and
 * integrated security. When the historical name or password is blank, the historical source falls
 * back to a fixed "sa" login. Public methods delegate to private Do builders. The candidates
 * method yields all three in a fixed order and returns them as an array. Each result is wrapped in
 * a DatabaseDescriptorInfo that records a readable comment and a DatabaseDescriptorSource value,
 * so callers can tell which credentials a descriptor holds.
 */
namespace Evvovik.Business.Provisioning.Extensions
{
	using System.Collections.Generic;
	using System.Linq;
	using Contracts.SaLoginAdjustment;

	using VelnoLin.Infrastructure.Core;
	using VelnoLin.Infrastructure.DatabaseManagement;
	using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
	using VelnoLin.Infrastructure.DatabaseManagement.SqlServer;

	public static class SqlServerInfoExtensions
	{
		public static IReadOnlyCollection<DatabaseDescriptorInfo> CreateSeedSysAdminMasterDatabaseDescriptorCandidates

			(	this SqlServerInstanceInfo				sqlServerInstanceInfo
			,	SqlServerInstanceCredentialsInfo		serverInstanceCredentialsInfo)
		{
			// ToArray runs the iterator once, so all three descriptors are built immediately, and
			// the returned collection can be enumerated repeatedly without rebuilding them.
			return
					DoCreateSeedSysAdminMasterDatabaseDescriptorCandidates(sqlServerInstanceInfo, serverInstanceCredentialsInfo)
					.ToArray();
		}

		public static DatabaseDescriptorInfo CreateEnteredSeedSysAdminMasterDatabaseDescriptor

			(	this SqlServerInstanceInfo			sqlServerInstanceInfo
			,	SqlServerInstanceCredentialsInfo	serverInstanceCredentialsInfo)
		{
			return
					DoCreateEnteredSeedSysAdminMasterDatabaseDescriptor(sqlServerInstanceInfo, serverInstanceCredentialsInfo);
		}

		public static DatabaseDescriptorInfo CreateHistoricalSysAdminMasterDatabaseDescriptor

			(	this SqlServerInstanceInfo				sqlServerInstanceInfo
			,	SqlServerInstanceCredentialsInfo		serverInstanceCredentialsInfo)
		{
			return
					DoCreateHistoricalSysAdminMasterDatabaseDescriptor(sqlServerInstanceInfo, serverInstanceCredentialsInfo);
		}

		public static DatabaseDescriptorInfo GetIntegratedSecuritySysAdminCredentialsMasterDatabaseDescriptor

			(this SqlServerInstanceInfo sqlServerInstanceInfo)
		{
			return DoCreateIntegratedSecuritySysAdminCredentialsMasterDatabaseDescriptor(sqlServerInstanceInfo);
		}

		private static IEnumerable<DatabaseDescriptorInfo> DoCreateSeedSysAdminMasterDatabaseDescriptorCandidates

			(	SqlServerInstanceInfo					sqlServerInstanceInfo
			,	SqlServerInstanceCredentialsInfo		serverInstanceCredentialsInfo)
		{
			// The yield order fixes the collection order: entered credentials, then historical,
			// then integrated security.
			yield return
					DoCreateEnteredSeedSysAdminMasterDatabaseDescriptor(sqlServerInstanceInfo, serverInstanceCredentialsInfo);
			yield return
					DoCreateHistoricalSysAdminMasterDatabaseDescriptor(sqlServerInstanceInfo, serverInstanceCredentialsInfo);
			yield return
					DoCreateIntegratedSecuritySysAdminCredentialsMasterDatabaseDescriptor(sqlServerInstanceInfo);
		}

		private static DatabaseDescriptorInfo DoCreateEnteredSeedSysAdminMasterDatabaseDescriptor

			(	SqlServerInstanceInfo					sqlServerInstanceInfo
			,	SqlServerInstanceCredentialsInfo		serverInstanceCredentialsInfo)
		{
			// Only this builder tests locality itself with NetworkHostHandler.IsOnLocalHostFast on
			// the host name; the other two rely on the instance info's IsOnLocalHost flag.
			bool isOnLocalHost = NetworkHostHandler.IsOnLocalHostFast(sqlServerInstanceInfo.SqlServerHostName);
			DatabaseDescriptor databaseDescriptor =
					new SqlServerDatabaseDescriptorBuilder()
							.WithServerHostName(sqlServerInstanceInfo.SqlServerHostName)
							.WithServerInstanceName(sqlServerInstanceInfo.SqlServerInstanceName)
							.WithServerPort(isOnLocalHost ? null : sqlServerInstanceInfo.SqlServerInstancePort)
							.WithMasterDatabaseName()
							.WithUseIntegratedSecurity(false)
							.WithUserName(serverInstanceCredentialsInfo.EnteredSeedUserName)
							.WithPassword(serverInstanceCredentialsInfo.EnteredSeedPassword)
							.Build();

			return
					new DatabaseDescriptorInfo
					{	DatabaseDescriptor	= databaseDescriptor
					,	DescriptorComment	= "Entered SQL SysAdmin credentials"
					// ReSharper disable once ExplicitCallerInfoArgument
					,	SourceInfo			= DatabaseDescriptorSource.EnteredSysAdminCredentials
					};
		}

		private static DatabaseDescriptorInfo DoCreateHistoricalSysAdminMasterDatabaseDescriptor

			(	SqlServerInstanceInfo					sqlServerInstanceInfo
			,	SqlServerInstanceCredentialsInfo		serverInstanceCredentialsInfo)
		{
			string sysAdminUserName =
					serverInstanceCredentialsInfo.HistoricalSeedUserName;
			string sysAdminPassword =
					serverInstanceCredentialsInfo.HistoricalSeedPassword;

			// If either value is null, empty or whitespace, both are replaced together. A
			// historical user name without a password therefore does not survive.
			if (string.IsNullOrWhiteSpace(sysAdminUserName) || string.IsNullOrWhiteSpace(sysAdminPassword))
			{
				sysAdminUserName = "sa";
				sysAdminPassword = "<historical-sysadmin-password>";
			}

			DatabaseDescriptor databaseDescriptor =
					new SqlServerDatabaseDescriptorBuilder()
							.WithServerHostName(sqlServerInstanceInfo.SqlServerHostName)
							.WithServerInstanceName(sqlServerInstanceInfo.SqlServerInstanceName)
							.WithServerPort(sqlServerInstanceInfo.IsOnLocalHost ? null : sqlServerInstanceInfo.SqlServerInstancePort)
							.WithMasterDatabaseName()
							.WithUseIntegratedSecurity(false)
							.WithUserName(sysAdminUserName)
							.WithPassword(sysAdminPassword)
							.Build();

			return
					new DatabaseDescriptorInfo
					{	DatabaseDescriptor	= databaseDescriptor
					,	DescriptorComment	= "Historical SQL SysAdmin credentials"
					// ReSharper disable once ExplicitCallerInfoArgument
					,	SourceInfo			= DatabaseDescriptorSource.HistoricalSysAdminCredentials
					};
		}

		private static DatabaseDescriptorInfo DoCreateIntegratedSecuritySysAdminCredentialsMasterDatabaseDescriptor

			(SqlServerInstanceInfo sqlServerInstanceInfo)
		{
			DatabaseDescriptor databaseDescriptor =
					new SqlServerDatabaseDescriptorBuilder()
							.WithServerHostName(sqlServerInstanceInfo.SqlServerHostName)
							.WithServerInstanceName(sqlServerInstanceInfo.SqlServerInstanceName)
							.WithServerPort(sqlServerInstanceInfo.IsOnLocalHost ? null : sqlServerInstanceInfo.SqlServerInstancePort)
							.WithMasterDatabaseName()
							.WithUseIntegratedSecurity(true)
							.Build();

			return
					new DatabaseDescriptorInfo
					{	DatabaseDescriptor	= databaseDescriptor
					,	DescriptorComment	= "IntegratedSecurity Sql SysAdmin credentials."
					// ReSharper disable once ExplicitCallerInfoArgument
					,	SourceInfo			= DatabaseDescriptorSource.IntegratedSecuritySysAdminCredentials
					};
		}
	}
}
