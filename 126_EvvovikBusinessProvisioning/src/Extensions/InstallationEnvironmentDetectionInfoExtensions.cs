/*
 * Fills detected installation environment info from a server provisioning job descriptor. Fixed
 * default ports replace descriptor ports that are missing or zero, and the machine name replaces
 * missing host names. It resolves the SQL server name, derives the data source name from the
 * server, instance and port, and marks SQL instance detection as succeeded. A private helper maps
 * a local-host server name to the machine name and an empty one to an empty string.
 */
#nullable disable
namespace Evvovik.Business.Provisioning.Extensions {
  using VelnoLin.Infrastructure.Advanced.SqlServerManagement;
  using VelnoLin.Infrastructure.Core;
  using VelnoLin.Services.ProvisioningService.Contracts;
  using VelnoLin.Tools.Assertions;
using VelnoLin.Tools.IntegrationTesting;
  using Evvovik.Business.Provisioning.Contracts;
  using System;
  public static class InstallationEnvironmentDetectionInfoExtensions {
    /// <summary>
    /// Both arguments must be non-null. Nullable ports fall back to a default when null or zero,
    /// while plain int ports fall back only when zero. For example, an AppServiceUriSslPort of null
    /// or 0 becomes 42929, and 443 stays 443.
    /// </summary>
    public static InstallationEnvironmentDetectionInfo PopulateByServerJob(
      this InstallationEnvironmentDetectionInfo environmentDetectionInfo,
      ProvisioningJobDescriptor serverJobDescriptor) {
      Assert.AssertNotNull(environmentDetectionInfo, nameof (environmentDetectionInfo));
      Assert.AssertNotNull(serverJobDescriptor, nameof (serverJobDescriptor));
      environmentDetectionInfo.AppServiceUriSslPort = serverJobDescriptor.AppServiceUriSslPort.HasValue && serverJobDescriptor.AppServiceUriSslPort.Value != 0 ? serverJobDescriptor.AppServiceUriSslPort.Value : 42929;
      environmentDetectionInfo.DatabaseServerSeedPassword = serverJobDescriptor.DbSqlServerSeedPassword;
      environmentDetectionInfo.DatabaseServerSeedUserName = serverJobDescriptor.DbSqlServerSeedUser;
      environmentDetectionInfo.DbBackupIntervalHours = serverJobDescriptor.DbBackupIntervallHours;
      environmentDetectionInfo.DbBackupRetentionDays = serverJobDescriptor.DbBackupRetentionDays;
      environmentDetectionInfo.DbBackupShare = serverJobDescriptor.DbBackupShare;
      environmentDetectionInfo.DbBackupTime = serverJobDescriptor.DbBackupTime;
      environmentDetectionInfo.HighSecuredAppServicesPort = serverJobDescriptor.HighSecuredAppServicesPort == 0 ? 42931 : serverJobDescriptor.HighSecuredAppServicesPort;
      // The RabbitMQ host falls back to the machine name on null, empty or whitespace. The service
      // host name below falls back only on null, so an empty string passes through unchanged.
      environmentDetectionInfo.RabbitMqServerName = string.IsNullOrWhiteSpace(serverJobDescriptor.RabbitMqServerName) ? Environment.MachineName : serverJobDescriptor.RabbitMqServerName;
      environmentDetectionInfo.RabbitMqServerServiceName = "RabbitMq";
      environmentDetectionInfo.RabbitMqServicePort = serverJobDescriptor.RabbitMqServicePort == 0 ? 42932 : serverJobDescriptor.RabbitMqServicePort;
      // The restart timeout, the service name and both multicast ports are fixed here rather than
      // read from the descriptor.
      environmentDetectionInfo.RestartSqlServerInstanceTimeoutInSeconds = 60;
      environmentDetectionInfo.SecuredDataServicesPort = serverJobDescriptor.SecuredDataServicesPort == 0 ? 42930 : serverJobDescriptor.SecuredDataServicesPort;
      environmentDetectionInfo.ServerJobId = serverJobDescriptor.Id;
      environmentDetectionInfo.ServiceDiscoveryMulticastPort = 9050;
      environmentDetectionInfo.ServiceRegistrationMulticastPort = 2222;
      environmentDetectionInfo.ServiceUriHostName = serverJobDescriptor.ServiceUriHostName ?? Environment.MachineName;
      environmentDetectionInfo.ServiceUriPort = serverJobDescriptor.ServiceUriPort.HasValue && serverJobDescriptor.ServiceUriPort.Value != 0 ? serverJobDescriptor.ServiceUriPort.Value : 42927;
      environmentDetectionInfo.ServiceUriSslPort = serverJobDescriptor.ServiceUriSslPort.HasValue && serverJobDescriptor.ServiceUriSslPort.Value != 0 ? serverJobDescriptor.ServiceUriSslPort.Value : 42928;
      // An empty or whitespace DbServer gives an empty SqlServer, and a name recognised as local
      // host is replaced by the machine name.
      environmentDetectionInfo.SqlServer = GetNetBiosServerName(serverJobDescriptor.DbServer);
      environmentDetectionInfo.SqlServerInstanceAdminLogin = serverJobDescriptor.DbSqlServerAdminUser;
      environmentDetectionInfo.SqlServerInstanceAdminPassword = serverJobDescriptor.DbSqlServerAdminPassword;
      // Detection is marked as succeeded regardless of what the descriptor contains.
      environmentDetectionInfo.SqlServerInstanceDetectionSucceeded = true;
      environmentDetectionInfo.SqlServerInstanceName = serverJobDescriptor.DbSqlServerInstance ?? "SIDEXIS_SQL";
      environmentDetectionInfo.SqlServerInstancePort = serverJobDescriptor.DbPort.HasValue && serverJobDescriptor.DbPort.Value != 0 ? serverJobDescriptor.DbPort.Value : 42916;
      // Only a non-local server puts the port into the data source name. SqlServerInstancePort
      // keeps the port either way, for example 42916 when DbPort is null or 0.
      int? port = NetworkHostHandler.IsOnLocalHost(environmentDetectionInfo.SqlServer) ? new int?() : new int?(environmentDetectionInfo.SqlServerInstancePort);
      environmentDetectionInfo.SqlServerInstanceFullName = SqlServerDataSourceGenerator.GenerateDataSource(environmentDetectionInfo.SqlServer, environmentDetectionInfo.SqlServerInstanceName, port);
      environmentDetectionInfo.SqlServerInstanceStandardLogin = serverJobDescriptor.DbSqlServerStandardUser;
      environmentDetectionInfo.SqlServerInstanceStandardPassword = serverJobDescriptor.DbSqlServerStandardPassword;
      return environmentDetectionInfo;
    }

    /// <summary>
    /// Returns an empty string for null, empty or whitespace input, and Environment.MachineName for
    /// a name recognised as local host. Any other name is returned unchanged.
    /// </summary>
    private static string GetNetBiosServerName(string serverName) {
      if (string.IsNullOrWhiteSpace(serverName))
        return string.Empty;
      return NetworkHostHandler.IsOnLocalHost(serverName) ? Environment.MachineName : serverName;
    }
  }
}
