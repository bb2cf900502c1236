/*
 * Converts a client provisioning model to and from its restart DTO, and fills it from three
 * sources: built-in defaults, detected installation environment info, or a server provisioning
 * model. Each method changes and returns the same model instance, so calls can be chained, for
 * example InitWithDefaultValues followed by PopulateBy. The DTO round trip through
 * ToClientProvisioningRestartDto and CopyTo carries the same 27 fields in both directions. Media
 * shares and the version descriptor go through their own converters. Later calls overwrite fields
 * set by earlier ones, so the call order decides which source wins for each field.
 */
namespace Evvovik.Business.Provisioning.Extensions {
  using VelnoLin.Business.Provisioning.Extensions;
  using VelnoLin.Business.Provisioning.Model;
  using VelnoLin.Business.Provisioning.Services;
  using VelnoLin.Infrastructure.Advanced.SqlServerManagement;
  using VelnoLin.Infrastructure.Core;
  using VelnoLin.Infrastructure.Core.IO;
  using VelnoLin.Tools.Assertions;
using VelnoLin.Tools.IntegrationTesting;
  using Evvovik.Business.Provisioning.Configuration.Provider;
  using Evvovik.Business.Provisioning.Configuration.Settings;
  using Evvovik.Business.Provisioning.Contracts;
  using Evvovik.Business.Provisioning.Model;
  using System;
  using System.IO;

  public static class ClientProvisioningModelExtensions {
    /// <summary>
    /// Overwrites each field the restart DTO carries on the existing target rather than creating a
    /// new model, so anything else on the model keeps its current value. Both arguments must be
    /// non-null, and the result is the same targetModel instance.
    /// </summary>
    public static ClientProvisioningModel CopyTo(
      this ClientProvisioningRestartDto sourceDto,
      ClientProvisioningModel targetModel) {
      Assert.AssertNotNull(sourceDto, nameof (sourceDto));
      Assert.AssertNotNull(targetModel, nameof (targetModel));
      targetModel.AppServiceUriSslPort = sourceDto.AppServiceUriSslPort;
      targetModel.ClientJobId = sourceDto.ClientJobId;
      targetModel.DataServicesRootUrl = sourceDto.DataServicesRootUrl;
      targetModel.HighSecuredAppServicesPort = sourceDto.HighSecuredAppServicesPort;
      targetModel.InstallLocation = sourceDto.InstallLocation;
      targetModel.LegacyDatabaseName = sourceDto.LegacyDatabaseName;
      targetModel.NetBiosHostName = sourceDto.NetBiosHostName;
      // ToMediaShare asserts that its source is non-null, so a DTO with a null PublicMediaShare or
      // SecureMediaShare fails here instead of copying a null share.
      targetModel.PublicMediaShare = sourceDto.PublicMediaShare.ToMediaShare();
      targetModel.ProvisioningMode = sourceDto.ProvisioningMode;
      targetModel.RabbitMqServerName = sourceDto.RabbitMqServerName;
      targetModel.RabbitMqServicePort = sourceDto.RabbitMqServicePort;
      targetModel.SecuredDataServicesPort = sourceDto.SecuredDataServicesPort;
      targetModel.SecureMediaShare = sourceDto.SecureMediaShare.ToMediaShare();
      targetModel.ServiceUriHostName = sourceDto.ServiceUriHostName;
      targetModel.ServiceUriPort = sourceDto.ServiceUriPort;
      targetModel.ServiceUriSslPort = sourceDto.ServiceUriSslPort;
      targetModel.SqlServer = sourceDto.SqlServer;
      targetModel.SqlServerInstanceFullName = sourceDto.SqlServerInstanceFullName;
      targetModel.SqlServerInstanceName = sourceDto.SqlServerInstanceName;
      targetModel.SqlServerInstancePort = sourceDto.SqlServerInstancePort;
      targetModel.SqlServerInstanceS4DBUserLogin = sourceDto.SqlServerInstanceS4DBUserLogin;
      targetModel.SqlServerInstanceS4DBUserPassword = sourceDto.SqlServerInstanceS4DBUserPassword;
      targetModel.VersionDescriptor = sourceDto.VersionDescriptor.ToVersionDescriptor();
      targetModel.WizardStartTimeStamp = sourceDto.WizardStartTimeStamp;
      targetModel.WrapAndGoPath = sourceDto.WrapAndGoPath;
      targetModel.XgInstallLocation = sourceDto.XgInstallLocation;
      targetModel.ShareCheckTimeOutInSec = sourceDto.ShareCheckTimeOutInSec;
      return targetModel;
    }

    /// <summary>
    /// Install location and both media shares are always taken from the detection info. Job-related
    /// fields are taken only when the matching descriptor was found; otherwise earlier values, such
    /// as those from InitWithDefaultValues, are kept.
    /// </summary>
    public static ClientProvisioningModel PopulateBy(
      this ClientProvisioningModel clientModel,
      InstallationEnvironmentDetectionInfo environmentDetectionInfo) {
      Assert.AssertNotNull(clientModel, nameof (clientModel));
      Assert.AssertNotNull(environmentDetectionInfo, nameof (environmentDetectionInfo));
      clientModel.InstallLocation = environmentDetectionInfo.InstallLocation;
      clientModel.PublicMediaShare = environmentDetectionInfo.MediaShare;
      clientModel.SecureMediaShare = environmentDetectionInfo.SecureMediaShare;
      // Without a client job descriptor the model keeps its current ClientJobId, which
      // InitWithDefaultValues sets to a fresh Guid.
      if (environmentDetectionInfo.ClientJobDescriptorFound) {
        clientModel.ClientJobId = environmentDetectionInfo.ClientJobId;
        clientModel.ProvisioningMode = environmentDetectionInfo.ClientProvisioningMode;
      }
      // With a server job descriptor, DataServicesRootUrl is rebuilt from the host name and SSL
      // port rather than copied. This keeps it in step with the two values assigned just above.
      if (environmentDetectionInfo.ServerJobDescriptorFound) {
        clientModel.ServiceUriHostName = environmentDetectionInfo.ServiceUriHostName;
        clientModel.ServiceUriPort = environmentDetectionInfo.ServiceUriPort;
        clientModel.ServiceUriSslPort = environmentDetectionInfo.ServiceUriSslPort;
        clientModel.DataServicesRootUrl = ProvisioningServiceUriBuilder.BuildBaseUri(environmentDetectionInfo.ServiceUriHostName, environmentDetectionInfo.ServiceUriSslPort);
        clientModel.AppServiceUriSslPort = environmentDetectionInfo.AppServiceUriSslPort;
        clientModel.SecuredDataServicesPort = environmentDetectionInfo.SecuredDataServicesPort;
        clientModel.HighSecuredAppServicesPort = environmentDetectionInfo.HighSecuredAppServicesPort;
        clientModel.RabbitMqServicePort = environmentDetectionInfo.RabbitMqServicePort;
        clientModel.RabbitMqServerName = environmentDetectionInfo.RabbitMqServerName;
        clientModel.SqlServer = environmentDetectionInfo.SqlServer;
        clientModel.SqlServerInstanceName = environmentDetectionInfo.SqlServerInstanceName;
        clientModel.SqlServerInstanceFullName = environmentDetectionInfo.SqlServerInstanceFullName;
        // The detected int port is wrapped into the nullable model port. SqlServerInstanceFullName
        // is copied as it was detected, not regenerated from the server, name and port.
        clientModel.SqlServerInstancePort = new int?(environmentDetectionInfo.SqlServerInstancePort);
        clientModel.SqlServerInstanceS4DBUserLogin = environmentDetectionInfo.SqlServerInstanceStandardLogin;
        clientModel.SqlServerInstanceS4DBUserPassword = environmentDetectionInfo.SqlServerInstanceStandardPassword;
      }
      return clientModel;
    }

    /// <summary>
    /// Copies the server-side settings a client needs, with no conditions. Unlike the detection
    /// overload, it leaves ClientJobId, ProvisioningMode and InstallLocation untouched.
    /// S4DbUserCredentials must be non-null, or reading the login and password throws.
    /// </summary>
    public static ClientProvisioningModel PopulateBy(
      this ClientProvisioningModel clientModel,
      ServerProvisioningModel serverModel) {
      Assert.AssertNotNull(clientModel, nameof (clientModel));
      Assert.AssertNotNull(serverModel, nameof (serverModel));
      clientModel.PublicMediaShare = serverModel.MediaShare;
      clientModel.SecureMediaShare = serverModel.SecureMediaShare;
      clientModel.ServiceUriHostName = serverModel.ServiceUriHostName;
      clientModel.ServiceUriPort = serverModel.ServiceUriPort;
      clientModel.ServiceUriSslPort = serverModel.ServiceUriSslPort;
      clientModel.DataServicesRootUrl = ProvisioningServiceUriBuilder.BuildBaseUri(serverModel.ServiceUriHostName, serverModel.ServiceUriSslPort);
      clientModel.AppServiceUriSslPort = serverModel.AppServiceUriSslPort;
      clientModel.SecuredDataServicesPort = serverModel.SecuredDataServicesPort;
      clientModel.HighSecuredAppServicesPort = serverModel.HighSecuredAppServicesPort;
      clientModel.RabbitMqServicePort = serverModel.RabbitMqServicePort;
      clientModel.RabbitMqServerName = serverModel.RabbitMqServerName;
      clientModel.SqlServer = serverModel.SqlServer;
      clientModel.SqlServerInstanceName = serverModel.SqlServerInstanceName;
      // The data source name leaves out the port when the SQL server is the local host, yet the
      // model's port field below still receives the port. For example, a remote server with port
      // 1433 gets a full name built with 1433, while a local server gets one built with a null
      // port.
      int? port = NetworkHostHandler.IsOnLocalHost(serverModel.SqlServer) ? new int?() : new int?(serverModel.SqlServerInstancePort);
      clientModel.SqlServerInstanceFullName = SqlServerDataSourceGenerator.GenerateDataSource(serverModel.SqlServer, serverModel.SqlServerInstanceName, port);
      clientModel.SqlServerInstancePort = new int?(serverModel.SqlServerInstancePort);
      clientModel.SqlServerInstanceS4DBUserLogin = serverModel.S4DbUserCredentials.UserName;
      clientModel.SqlServerInstanceS4DBUserPassword = serverModel.S4DbUserCredentials.Password;
      return clientModel;
    }

    /// <summary>
    /// Assigns defaults to most fields and reads the version settings through a new settings
    /// provider on every call. Each call also produces a new ClientJobId and stamps
    /// WizardStartTimeStamp with the current local time.
    /// </summary>
    public static ClientProvisioningModel InitWithDefaultValues(
      this ClientProvisioningModel targetModel) {
      Assert.AssertNotNull(targetModel, nameof (targetModel));
      ClientProvisioningModelSettings settings = new ClientProvisioningModelSettingsProvider().GetSettings();
      VersionInfo versionInfo = new VersionInfo();
      versionInfo.Configure(settings.VersionInfoSettings);
      targetModel.ClientJobId = Guid.NewGuid();
      // The full instance name is generated from whatever SqlServer, instance name and port the
      // model holds at this point. This method does not set those three fields, so they must be
      // assigned beforehand for the name to reflect them.
      targetModel.SqlServerInstanceFullName = SqlServerDataSourceGenerator.GenerateDataSource(targetModel.SqlServer, targetModel.SqlServerInstanceName, targetModel.SqlServerInstancePort);
      targetModel.WrapAndGoPath = "Evvovik\\WrapAndGo\\Viewer";
      targetModel.ServiceUriPort = 42927;
      targetModel.ServiceUriSslPort = 42928;
      targetModel.AppServiceUriSslPort = 42929;
      targetModel.SecuredDataServicesPort = 42930;
      targetModel.HighSecuredAppServicesPort = 42931;
      targetModel.NetBiosHostName = Environment.MachineName;
      targetModel.RabbitMqServerName = string.Empty;
      targetModel.RabbitMqServicePort = 42932;
      targetModel.WizardStartTimeStamp = DateTime.Now;
      // Resolves to the application base directory two levels up before normalization; for
      // example, a base of C:\App\bin\x64\ gives C:\App through Path.GetFullPath.
      targetModel.InstallLocation = FolderHandler.NormalizeFolderName(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + "\\..\\.."));
      targetModel.LegacyDatabaseName = "PDATA_SQLEXPRESS";
      targetModel.VersionDescriptor = versionInfo.TargetVersionDescriptor;
      // Both shares start as MediaShare.Empty rather than null. Either PopulateBy overload
      // replaces them later.
      targetModel.PublicMediaShare = MediaShare.Empty;
      targetModel.SecureMediaShare = MediaShare.Empty;
      targetModel.ShareCheckTimeOutInSec = 90;
      return targetModel;
    }

    /// <summary>
    /// Builds a new restart DTO that mirrors CopyTo. The shares and version descriptor are
    /// converted to their DTO forms, and every other field, including the SQL login and password,
    /// is copied as is.
    /// </summary>
    public static ClientProvisioningRestartDto ToClientProvisioningRestartDto(
      this ClientProvisioningModel sourceModel) {
      Assert.AssertNotNull(sourceModel, nameof (sourceModel));
      return new ClientProvisioningRestartDto() {
        AppServiceUriSslPort = sourceModel.AppServiceUriSslPort,
        ClientJobId = sourceModel.ClientJobId,
        DataServicesRootUrl = sourceModel.DataServicesRootUrl,
        HighSecuredAppServicesPort = sourceModel.HighSecuredAppServicesPort,
        InstallLocation = sourceModel.InstallLocation,
        LegacyDatabaseName = sourceModel.LegacyDatabaseName,
        NetBiosHostName = sourceModel.NetBiosHostName,
        PublicMediaShare = sourceModel.PublicMediaShare.ToMediaShareDto(),
        ProvisioningMode = sourceModel.ProvisioningMode,
        RabbitMqServerName = sourceModel.RabbitMqServerName,
        RabbitMqServicePort = sourceModel.RabbitMqServicePort,
        SecuredDataServicesPort = sourceModel.SecuredDataServicesPort,
        SecureMediaShare = sourceModel.SecureMediaShare.ToMediaShareDto(),
        ServiceUriHostName = sourceModel.ServiceUriHostName,
        ServiceUriPort = sourceModel.ServiceUriPort,
        ServiceUriSslPort = sourceModel.ServiceUriSslPort,
        SqlServer = sourceModel.SqlServer,
        SqlServerInstanceFullName = sourceModel.SqlServerInstanceFullName,
        SqlServerInstanceName = sourceModel.SqlServerInstanceName,
        SqlServerInstancePort = sourceModel.SqlServerInstancePort,
        SqlServerInstanceS4DBUserLogin = sourceModel.SqlServerInstanceS4DBUserLogin,
        SqlServerInstanceS4DBUserPassword = sourceModel.SqlServerInstanceS4DBUserPassword,
        VersionDescriptor = sourceModel.VersionDescriptor.ToVersionDescriptorDto(),
        WizardStartTimeStamp = sourceModel.WizardStartTimeStamp,
        WrapAndGoPath = sourceModel.WrapAndGoPath,
        XgInstallLocation = sourceModel.XgInstallLocation,
        ShareCheckTimeOutInSec = sourceModel.ShareCheckTimeOutInSec
      };
    }
  }
}
